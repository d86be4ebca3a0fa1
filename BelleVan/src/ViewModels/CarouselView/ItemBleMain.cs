/*
 * Main carousel page, index 0, for a connected sensor. Display updates (signal strength, version,
 * measurements, info) go to an optional view interface, and password and saving actions go to the
 * page actions. Two virtual methods build the parameter objects that write or check a password.
 * Sensor-type subclasses can override them, and the static factory picks the subclass from the
 * firmware type.
 */
using BelleVan.ViewModels.Classes;
using JalroLio;
using JalroLio.Devices;
using PrineraConsts;

namespace BelleVan.ViewModels.CarouselView
{
    /// <summary>
    /// Главный класс для показа, конфигурации датчика 
    /// </summary>
    internal class ItemBleMain : ItemBleBase
    {
        /// <summary>
        /// Действия с главным видом
        /// </summary>
        private IIBDActionsViewMain _actionsView;

        /// <summary>
        /// Подключенный датчик к которому относится класс ItemBleBase
        /// </summary>
		internal BaseDeviceBle DeviceBle;

        /// <summary>
        /// The sensor type comes from the subclass constructors, which pass a fixed prefix.
        /// </summary>
        internal ItemBleMain(IIBDActionsPage actions, TypePrefixFw prefixFw, IndividualSensorSettings individualSettings, BaseDeviceBle deviceBle)
            : base(actions, prefixFw, individualSettings, 0)
        {
            DeviceBle = deviceBle;
        }

        internal void SetActionsView(IIBDActionsViewMain actions)
        {
            _actionsView = actions;
        }

        internal void SavingIndicatorVisible()
        {
            _actionsPage.SavingIndicatorVisible();
        }

        /// <summary>
        /// Ignored until SetActionsView has attached a view.
        /// </summary>
        internal void UpdateRssi(int rssi)
        {
            _actionsView?.UpdateRssi(rssi);
        }

        /// <summary>
        /// Skipped when IndividualSettings is null, even if a view is attached.
        /// </summary>
        internal void SetDeviceVersion()
        {
            if (IndividualSettings != null)
            {
                _actionsView?.SetDeviceVersion(IndividualSettings);
            }
        }

        internal void CallCheckPassword()
        {
            _actionsPage.CheckPassword();
        }

        /// <summary>
        /// Returns 0 when no view is attached.
        /// </summary>
        internal sbyte GetDeviceError(DeviceBaseParam deviceBaseParam)
        {
            return _actionsView?.GetDeviceError(deviceBaseParam) ?? 0;
        }

        /// <summary>
        /// Needs both IndividualSettings and a view. If either is missing, nothing is shown.
        /// </summary>
        internal void SetMeasuringParam(DeviceBaseParam deviceBaseParam)
        {
            if (IndividualSettings != null)
            {
                _actionsView?.SetMeasuringParam(IndividualSettings, deviceBaseParam);
            }
        }

        internal void SetInfo(DeviceBaseParam deviceBaseParam, sbyte error)
        {
            _actionsView?.SetInfo(deviceBaseParam, error);
        }

        /// <summary>
        /// Default path: builds a write-without-check request from the new password and ignores the
        /// old parameters. Subclasses that override it can inspect them.
        /// </summary>
        internal virtual DeviceBaseParam ResetNullPassword(string newPassword, DeviceBaseParam oldDeviceBaseParam)
        {
            return DeviceBaseParam.WritePasswordWithoutCheck(newPassword);
        }

        /// <summary>
        /// Default path: builds a check-only request. The old parameters are ignored here.
        /// </summary>
        internal virtual DeviceBaseParam CheckPass(string passToWrite, DeviceBaseParam oldDeviceBaseParam)
        {
            return DeviceBaseParam.OnlyCheckPass(passToWrite);
        }

        /// <summary>
        /// Метод для создания главного представления по типу датчика
        /// </summary>
        /// <param name="prefixFw">Тип датчика</param>
        /// <returns>Главный представление для датчика</returns>
        internal static ItemBleMain FromPrefixFw(IIBDActionsPage actions, TypePrefixFw prefixFw, IndividualSensorSettings individualSettings, BaseDeviceBle deviceBle)
        {
            // Unknown prefixes fall through to the PRINERA main page.
            switch (prefixFw)
            {
                default:
                case TypePrefixFw.PRINERA:
                    return new ItemBleMainPRINERA(actions, individualSettings, deviceBle);
                case TypePrefixFw.RDWL:
                    return new ItemBleMainRDWL(actions, individualSettings, deviceBle);
                case TypePrefixFw.MKWL:
                    return new ItemBleMainMKWL(actions, individualSettings, deviceBle);
                case TypePrefixFw.LSWL:
                    return new ItemBleMainLSWL(actions, individualSettings, deviceBle);
                case TypePrefixFw.AMWL:
                    return new ItemBleMainAMWL(actions, individualSettings, deviceBle);
                case TypePrefixFw.AGLS:
                    return new ItemBleMainAGLS(actions, individualSettings, deviceBle);

            }
        }
    }
}
