/*
 * Contract for a view that shows one BLE sensor. Control is the visual element a page hosts, and
 * the methods push device info, measuring settings, signal strength and firmware version into it.
 */
using Microsoft.Maui.Controls;
using JalroLio.Devices;
using PrineraConsts;
using JalroLio;

namespace BelleVan.MyElements.ItemBleDevices
{
    internal interface IItemBleLsView
    {
        View Control { get; }

        void SetInfo(DeviceBaseParam deviceBaseParam, sbyte deviceError);

        void SetMeasuringParam(IndividualSensorSettings individualSensorSettings, DeviceBaseParam deviceBaseParam);

        void UpdateRssi(int rssi);

        /// <summary>
        /// The view receives an Action callback that it can invoke to update an indicator's
        /// visibility.
        /// </summary>
        void Init(TypePrefixFw prefixFw, Action updateIndicatorVisible, BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings);

        void SetDeviceVersion(IndividualSensorSettings individualSensorSettings);


        /// <summary>
        /// Returns a signed error code worked out from the device parameters, the same type that
        /// SetInfo accepts.
        /// </summary>
        sbyte GetDeviceError(DeviceBaseParam deviceBaseParam);
    }
}
