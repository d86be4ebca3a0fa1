/*
 * Contract with the same five update members as IItemBleLsView, minus Init and Control: signal
 * strength, firmware version, error lookup, measuring settings and device info.
 */
using SkiaSharp;
using PrineraConsts;
using static System.Net.WebRequestMethods;

namespace BelleVan.ViewModels.Classes
{
    internal interface IIBDActionsViewMain
    {
        public void UpdateRssi(int rssi);

        public void SetDeviceVersion(JalroLio.IndividualSensorSettings individualSensorSettings);

        public sbyte GetDeviceError(DeviceBaseParam deviceBaseParam);

        public void SetMeasuringParam(JalroLio.IndividualSensorSettings individualSensorSettings, DeviceBaseParam deviceBaseParam);

        /// <summary>
        /// The error argument has the same sbyte type that GetDeviceError returns.
        /// </summary>
        public void SetInfo(DeviceBaseParam deviceBaseParam,sbyte error);
    }
}
