/*
 * Configuration page, carousel index 1, for a connected sensor. The constructor picks the content
 * object for the firmware type. That object then fills itself from received device parameters, and
 * it decides whether a password reset is allowed. Both steps depend on the individual settings
 * being present.
 */
using BelleVan.ViewModels.Classes;
using BelleVan.ViewModels.ItemBleDevices;
using JalroLio;
using PrineraConsts;

namespace BelleVan.ViewModels.CarouselView
{
    /// <summary>
    /// Класс для конфигурации датчика
    /// </summary>
    internal class ItemBleConfiguration : ItemBleBase
    {
        /// <summary>
        /// Контект с конфигурацией
        /// </summary>
        internal LsItemBleBase LsItemBle;

        /// <summary>
        /// Configuration is the second carousel page (index 1). The content type follows the
        /// firmware prefix, and unknown prefixes fall back to PRINERA.
        /// </summary>
        internal ItemBleConfiguration(IIBDActionsPage actions, TypePrefixFw prefixFw, IndividualSensorSettings individualSettings)
            : base(actions, prefixFw, individualSettings, 1)
        {
            switch (prefixFw)
            {
                case TypePrefixFw.AGLS:
                    LsItemBle = new AGLSItemBle();
                    break;
                case TypePrefixFw.LSWL:
                    LsItemBle = new LSWLItemBle();
                    break;
                case TypePrefixFw.AMWL:
                    LsItemBle = new AMWLItemBle();
                    break;
                case TypePrefixFw.MKWL:
                    LsItemBle = new MKWLItemBle();
                    break;
                case TypePrefixFw.RDWL:
                    LsItemBle = new RDWLItemBle();
                    break;
                default:
                    LsItemBle = new PRINERAItemBle();
                    break;
            }
        }

        /// <summary>
        /// Does nothing when IndividualSettings is null. Otherwise it runs the general Init first
        /// and the type-specific settings step after it.
        /// </summary>
        internal void CallConfigurationReceived(DeviceBaseParam deviceBaseParam)
        {
            if (IndividualSettings != null)
            {
                LsItemBle.Init(IndividualSettings, deviceBaseParam);
                LsItemBle.InitIndividualSensorSettingsForTypeSensor(IndividualSettings, deviceBaseParam);
            }
        }

        /// <summary>
        /// Passes false without asking LsItemBle when IndividualSettings is null, because
        /// &amp;&amp; short-circuits. The page actions are called directly, without a null check.
        /// </summary>
        internal void CallResetPassword()
        {
            _actionsPage.ResetPassword(IndividualSettings != null && LsItemBle.CheckEnableResetPassword(IndividualSettings));
        }
    }
}
