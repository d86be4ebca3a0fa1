/*
 * Keeps one BLE receiver record filled from receiver advertisements: FromParamReadAdvertisement
 * accepts only ReceiverReadAdvertisement and copies its temperature, sensor and marker counts,
 * identity and error onto this object and the shared base fields.
 */
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Diagnostics;
using JalroLio.ReadAdvertisement;

namespace JalroLio.Devices
{
    public class DeviceReceiver : BaseDeviceBle
    {
        private ReceiverReadAdvertisement _receiverAdvertisement;

        internal DeviceReceiver(IDevice device, Action<BaseDeviceBle> actionUpList) : this(device, actionUpList,
            Stopwatch.StartNew())
        {
        }

        /// <summary>
        /// Takes an existing stopwatch so a caller can carry over time since the device was found;
        /// all counters start at zero.
        /// </summary>
        internal DeviceReceiver(IDevice device, Action<BaseDeviceBle> actionUpList, Stopwatch intervalSinceDeviceFound)
            : base(device, actionUpList, intervalSinceDeviceFound)
        {
            Temperature = 0;
            CurrentSensors = 0;
            CurrentMarkers = 0;
        }

        public sbyte Temperature { get; private set; }
        public int CurrentSensors { get; private set; }
        public int CurrentMarkers { get; private set; }

        /// <summary>
        /// Any other advertisement type is ignored and leaves the state unchanged.
        /// </summary>
        internal override void FromParamReadAdvertisement(BaseReadAdvertisement advertisement)
        {
            if (advertisement is ReceiverReadAdvertisement receiverReadAdvertisement)
            {
                FromReceiverReadAdvertisement(receiverReadAdvertisement);
            }
        }

        /// <summary>
        /// Every receiver advertisement overwrites all values; there is no timestamp check as in
        /// the level sensor.
        /// </summary>
        private void FromReceiverReadAdvertisement(ReceiverReadAdvertisement receiverReadAdvertisement)
        {
            _receiverAdvertisement = receiverReadAdvertisement;
            _advertisementDataReaded = receiverReadAdvertisement.AdvertisementData;
            _strVehicleNumber = receiverReadAdvertisement.StrVehicleNumber;
            SerialNumberLLS = receiverReadAdvertisement.SerialNumberLLS;
            NameLLS = receiverReadAdvertisement.NameLLS;
            Temperature = receiverReadAdvertisement.Temperature;
            CurrentSensors = receiverReadAdvertisement.CurrentSensors;
            CurrentMarkers = receiverReadAdvertisement.CurrentMarkers;
            _error = receiverReadAdvertisement.Error;
        }
    }
}
