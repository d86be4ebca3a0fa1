/*
 * Keeps one BLE marker record filled from whichever of four advertisement formats arrives: old,
 * new, new2 or coordinates. FromParamReadAdvertisement dispatches by runtime type, and each From*
 * method stores that advertisement and copies its values onto this object and the shared base
 * fields. The old, new and new2 formats always mark the record valid, while the coordinates format
 * takes validity from the advertisement itself. EditAdvertisementPin rebuilds only the coordinates
 * form, using a name-to-GOSTAlgorithm map.
 */
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using JalroLio.ReadAdvertisement;

namespace JalroLio.Devices
{
    public class DeviceMarker : BaseDeviceBle
    {
        /// <summary>
        /// Fixed timeout in milliseconds returned by IntervalSinceDeviceFoundMs for every marker.
        /// </summary>
        private const int INTERVAL_SINCE_DEVICE_FOUND_MKWL = 30000;

        /// <summary>
        /// Last advertisement received in each format; only the coordinates one is read back, by
        /// EditAdvertisementPin.
        /// </summary>
        private OldMarkerReadAdvertisement _oldAdvertisement;
        private NewMarkerReadAdvertisement _newAdvertisement;
        private New2MarkerReadAdvertisement _new2Advertisement;
        private CoordinatesMarkerReadAdvertisement _coordinatesAdvertisement;

        internal DeviceMarker(IDevice device, Action<BaseDeviceBle> actionUpList) : this(device, actionUpList,
            Stopwatch.StartNew())
        {
        }

        /// <summary>
        /// Takes an existing stopwatch so a rebuilt marker keeps its time since it was first found.
        /// </summary>
        internal DeviceMarker(IDevice device, Action<BaseDeviceBle> actionUpList, Stopwatch intervalSinceDeviceFound) :
            base(device, actionUpList, intervalSinceDeviceFound)
        {
            Temperature = 0;
            BatteryLevel = 0;
            StrBatteryLevel = "0";
            Group = 0;
            IsValidLevel = false;
        }

        public int BatteryLevel { get; private set; }
        public string StrBatteryLevel { get; private set; }
        public sbyte Temperature { get; private set; }
        /// <summary>
        /// Keeps the last seven decimal digits of the serial number, e.g. 123456789 % 10000000 =
        /// 3456789; a negative serial gives a negative result because C# remainder takes the
        /// dividend's sign.
        /// </summary>
        public int MarkerID => SerialNumberLLS % 10000000;
        public byte Group { get; private set; }
        public bool IsValidLevel { get; private set; }

        public override int IntervalSinceDeviceFoundMs => INTERVAL_SINCE_DEVICE_FOUND_MKWL;

        /// <summary>
        /// Re-parses only the stored coordinates advertisement, under the device's current name.
        /// The returned marker carries that data alone, with none of this object's old, new or new2
        /// state. It returns null when there is no coordinates advertisement or the re-parse is not
        /// valid.
        /// </summary>
        internal override BaseDeviceBle EditAdvertisementPin(Dictionary<string, GOSTAlgorithm> dNamePin)
        {
            string nameBle = Device.Name;
            var coordinatesRead = _coordinatesAdvertisement != null
                ? CoordinatesMarkerReadAdvertisement.InitAdvertisementRecords(
                    CommonReadAdvertisement.InitAdvertisementRecords(_coordinatesAdvertisement.Device,
                        _coordinatesAdvertisement.AdvertisementData, nameBle, false), dNamePin)
                : null;
            if (coordinatesRead != null && coordinatesRead.IsValidLevel)
            {
                DeviceMarker deviceMarker = new DeviceMarker(Device, _actionUpList, IntervalSinceDeviceFound);
                deviceMarker.FromCoordinatesMarkerReadAdvertisement(coordinatesRead);
                return deviceMarker;
            }

            return null;
        }

        /// <summary>
        /// Advertisement types other than these four are ignored.
        /// </summary>
        internal override void FromParamReadAdvertisement(BaseReadAdvertisement advertisement)
        {
            if (advertisement is OldMarkerReadAdvertisement oldMarkerReadAdvertisement)
            {
                FromOldMarkerReadAdvertisement(oldMarkerReadAdvertisement);
                return;
            }

            if (advertisement is NewMarkerReadAdvertisement newMarkerReadAdvertisement)
            {
                FromNewMarkerReadAdvertisement(newMarkerReadAdvertisement);
                return;
            }

            if (advertisement is New2MarkerReadAdvertisement new2MarkerReadAdvertisement)
            {
                FromNew2MarkerReadAdvertisement(new2MarkerReadAdvertisement);
                return;
            }

            if (advertisement is CoordinatesMarkerReadAdvertisement coordinatesMarkerReadAdvertisement)
            {
                FromCoordinatesMarkerReadAdvertisement(coordinatesMarkerReadAdvertisement);
            }
        }

        /// <summary>
        /// Validity is forced to true for this format rather than read from the advertisement.
        /// </summary>
        private void FromOldMarkerReadAdvertisement(OldMarkerReadAdvertisement oldMarkerAdvertisement)
        {
            _oldAdvertisement = oldMarkerAdvertisement;
            _advertisementDataReaded = oldMarkerAdvertisement.AdvertisementData;
            _strVehicleNumber = oldMarkerAdvertisement.StrVehicleNumber;
            SerialNumberLLS = oldMarkerAdvertisement.SerialNumberLLS;
            NameLLS = oldMarkerAdvertisement.NameLLS;
            BatteryLevel = oldMarkerAdvertisement.BatteryLevel;
            StrBatteryLevel = oldMarkerAdvertisement.BatteryLevelString;
            Temperature = oldMarkerAdvertisement.Temperature;
            Group = oldMarkerAdvertisement.Group;
            _error = oldMarkerAdvertisement.Error;
            IsValidLevel = true;
        }

        private void FromNewMarkerReadAdvertisement(NewMarkerReadAdvertisement newMarkerAdvertisement)
        {
            _newAdvertisement = newMarkerAdvertisement;
            _advertisementDataReaded = newMarkerAdvertisement.AdvertisementData;
            _strVehicleNumber = newMarkerAdvertisement.StrVehicleNumber;
            SerialNumberLLS = newMarkerAdvertisement.SerialNumberLLS;
            NameLLS = newMarkerAdvertisement.NameLLS;
            BatteryLevel = newMarkerAdvertisement.BatteryLevel;
            StrBatteryLevel = newMarkerAdvertisement.BatteryLevelString;
            Temperature = newMarkerAdvertisement.Temperature;
            Group = newMarkerAdvertisement.Group;
            _error = newMarkerAdvertisement.Error;
            IsValidLevel = true;
        }

        /// <summary>
        /// Same field set as the new format, but kept in its own slot.
        /// </summary>
        private void FromNew2MarkerReadAdvertisement(New2MarkerReadAdvertisement newMarkerAdvertisement)
        {
            _new2Advertisement = newMarkerAdvertisement;
            _advertisementDataReaded = newMarkerAdvertisement.AdvertisementData;
            _strVehicleNumber = newMarkerAdvertisement.StrVehicleNumber;
            SerialNumberLLS = newMarkerAdvertisement.SerialNumberLLS;
            NameLLS = newMarkerAdvertisement.NameLLS;
            BatteryLevel = newMarkerAdvertisement.BatteryLevel;
            StrBatteryLevel = newMarkerAdvertisement.BatteryLevelString;
            Temperature = newMarkerAdvertisement.Temperature;
            Group = newMarkerAdvertisement.Group;
            _error = newMarkerAdvertisement.Error;
            IsValidLevel = true;
        }

        /// <summary>
        /// Sets neither temperature nor group, so those keep whatever an earlier advertisement
        /// left.
        /// </summary>
        private void FromCoordinatesMarkerReadAdvertisement(
            CoordinatesMarkerReadAdvertisement coordinatesMarkerAdvertisement)
        {
            _coordinatesAdvertisement = coordinatesMarkerAdvertisement;
            _advertisementDataReaded = coordinatesMarkerAdvertisement.AdvertisementData;
            _strVehicleNumber = coordinatesMarkerAdvertisement.StrVehicleNumber;
            SerialNumberLLS = coordinatesMarkerAdvertisement.SerialNumberLLS;
            NameLLS = coordinatesMarkerAdvertisement.NameLLS;
            BatteryLevel = coordinatesMarkerAdvertisement.BatteryLevel;
            StrBatteryLevel = coordinatesMarkerAdvertisement.BatteryLevelString;
            IsValidLevel = coordinatesMarkerAdvertisement.IsValidLevel;
            _error = coordinatesMarkerAdvertisement.Error;
        }
    }
}
