/*
 * Main page for the AMWL sensor type. It changes how password requests are built when the device's
 * last parameters are angle parameters with the LEVEL_ZERO password flagged as needing an update.
 * In every other case it behaves like the base page.
 */
using BelleVan.ViewModels.Classes;
using JalroLio;
using JalroLio.Devices;
using JalroLio.DevicesParam;
using PrineraConsts;

namespace BelleVan.ViewModels.CarouselView
{
    /// <summary>
    /// Главный класс для показа, конфигурации датчика серии PRINERA (AM)
    /// </summary>
    internal class ItemBleMainAMWL : ItemBleMain
    {
        internal ItemBleMainAMWL(IIBDActionsPage actions, IndividualSensorSettings individualSettings, BaseDeviceBle deviceBle)
            : base(actions, TypePrefixFw.AMWL, individualSettings, deviceBle)
        {
        }

        internal override DeviceBaseParam ResetNullPassword(string newPassword, DeviceBaseParam oldDeviceBaseParam)
        {
            // A level-zero write is tried only for angle parameters whose update set contains
            // LEVEL_ZERO. Any other parameter type, or a null one, goes straight to the base
            // method.
            if (oldDeviceBaseParam is DeviceAngleBaseParam deviceAngleParam && deviceAngleParam.NeedUpdateContains((byte)ETypeGosPassword.LEVEL_ZERO))
            {
                DeviceBaseParam writePasswordLevelZeroWithoutCheck = DeviceAngleBaseParam.WritePasswordLevelZeroWithoutCheck(newPassword);
                if (writePasswordLevelZeroWithoutCheck != null)
                {
                    return writePasswordLevelZeroWithoutCheck;
                }
            }
            // Also reached when the level-zero builder returns null, so a plain write without
            // check is still produced.
            return base.ResetNullPassword(newPassword, oldDeviceBaseParam);
        }

        internal override DeviceBaseParam CheckPass(string passToWrite, DeviceBaseParam oldDeviceBaseParam)
        {
            // Unlike ResetNullPassword, this branch has no fallback, and the level-zero result is
            // returned as it is.
            if (oldDeviceBaseParam is DeviceAngleBaseParam deviceAngleParam && deviceAngleParam.NeedUpdateContains((byte)ETypeGosPassword.LEVEL_ZERO))
            {
                return DeviceAngleBaseParam.OnlyWriteLevelZero(passToWrite);
            }
            // Same result as the base CheckPass.
            return DeviceBaseParam.OnlyCheckPass(passToWrite);
        }
    }
}
