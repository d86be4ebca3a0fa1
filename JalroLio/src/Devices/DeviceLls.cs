/*
 * Keeps one BLE level-sensor record up to date from three kinds of parsed advertisement (old, new
 * and extended) and merges them into a single set of level, battery, temperature and angle
 * readings. FromParamReadAdvertisement picks a From* method by the advertisement's runtime type,
 * and each From* method stores the advertisement and copies its values onto this object and the
 * shared base fields. New and extended advertisements carry different parts of the data, so
 * AddReadAdvertisement fills in the missing kind from an earlier instance of the same device.
 * Battery and temperature change only when an advertisement is newer by CreateDt.
 * EditAdvertisementPin re-parses the stored raw bytes with a name-to-GOSTAlgorithm map and returns
 * a fresh instance built from them.
 */
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PrineraConsts;
using JalroLio.ReadAdvertisement;

namespace JalroLio.Devices
{
    public class DeviceLls : BaseDeviceBle
    {
        /// <summary>
        /// Timeouts in milliseconds chosen by IntervalSinceDeviceFoundMs: 40000 for the LSWL
        /// firmware type, 15000 for every other type.
        /// </summary>
        private const int INTERVAL_SINCE_DEVICE_FOUND_PRINERA = 15000;
        private const int INTERVAL_SINCE_DEVICE_FOUND_LSWL = 40000;

        /// <summary>
        /// CreateDt of the advertisement whose battery and temperature are shown now; starting at
        /// MinValue lets the first new or extended advertisement with a later CreateDt set them.
        /// </summary>
        private DateTime _timeStampBattery = DateTime.MinValue;

        /// <summary>
        /// Raw bytes of the extended advertisement, kept apart from the base
        /// _advertisementDataReaded that old and new advertisements fill, so both kinds can be held
        /// at once.
        /// </summary>
        private byte[] _advertisementDataReadedExt;
        /// <summary>
        /// Last advertisement of each kind; each stays null until one arrives, and
        /// AddReadAdvertisement and EditAdvertisementPin branch on which are set.
        /// </summary>
        private NewReadAdvertisement _newAdvertisement;
        private OldReadAdvertisement _oldAdvertisement;
        private ExtReadAdvertisement _extAdvertisement;


        internal DeviceLls(IDevice device, Action<BaseDeviceBle> actionUpList) : this(device, actionUpList, Stopwatch.StartNew())
        {
        }

        /// <summary>
        /// Takes an existing stopwatch so a rebuilt instance keeps counting from when the device
        /// was first found; level stabilization starts as NOT_SUPPORT until a new advertisement
        /// supplies it.
        /// </summary>
        internal DeviceLls(IDevice device, Action<BaseDeviceBle> actionUpList, Stopwatch intervalSinceDeviceFound) : base(device, actionUpList, intervalSinceDeviceFound)
        {
            StrLevelFirst = "0";
            Frequency = 0;
            BatteryLevel = 0;
            StrBatteryLevel = "0";
            LevelPercent = 0;
            Temperature = 0;
            Level = 0;
            StrLevel = "0";
            LevelLiter = 0;
            TankMax = 0;
            RollAngle = 0;
            TangageAngle = 0;
            VerticalAngle = 0;
            IsValidLevel = false;
            IsSupportsLevel = false;
            LevelStabilization = StatusStabilization.NOT_SUPPORT;
            IsVeryOldFirmware = false;
        }


        public bool IsVeryOldFirmware { get; private set; }
        public float LevelPercent { get; private set; }
        public sbyte Temperature { get; private set; }
        public int Level { get; private set; }
        public string StrLevel { get; private set; }
        public int LevelLiter { get; private set; }
        public int TankMax { get; private set; }
        public bool IsValidLevel { get; private set; }
        public bool IsSupportsLevel { get; private set; }
        public string StrLevelFirst { get; private set; }
        public int Frequency { get; private set; }
        public int BatteryLevel { get; private set; }
        public string StrBatteryLevel { get; private set; }
        public sbyte RollAngle { get; private set; }
        public sbyte TangageAngle { get; private set; }
        public byte VerticalAngle { get; private set; }
        public StatusStabilization LevelStabilization { get; private set; }
        public override int IntervalSinceDeviceFoundMs
        {
            get
            {
                if (TypeDeviceBle == TypePrefixFw.LSWL)
                {
                    return INTERVAL_SINCE_DEVICE_FOUND_LSWL;
                }

                return INTERVAL_SINCE_DEVICE_FOUND_PRINERA;
            }
        }

        /// <summary>
        /// Needs the base comparison to pass and the extended bytes to match: both null, or both
        /// present and equal element by element. A deviceBle that is not a DeviceLls has no
        /// extended bytes, so it matches only when this object has none either.
        /// </summary>
        internal override bool EqualsAdvertisementRecords(BaseDeviceBle deviceBle)
        {
            if (!base.EqualsAdvertisementRecords(deviceBle))
            {
                return false;
            }

            var obj = deviceBle as DeviceLls;
            var dataExt = obj?._advertisementDataReadedExt;
            if (_advertisementDataReadedExt == null && dataExt != null)
            {
                return false;
            }

            if (_advertisementDataReadedExt != null && dataExt == null)
            {
                return false;
            }


            if ((_advertisementDataReadedExt != null && dataExt != null) &&
                (!_advertisementDataReadedExt.SequenceEqual(dataExt)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Advertisement types other than these three are ignored and leave the state unchanged.
        /// </summary>
        internal override void FromParamReadAdvertisement(BaseReadAdvertisement advertisement)
        {
            if (advertisement is OldReadAdvertisement old)
            {
                FromOldReadAdvertisement(old);
                return;
            }

            if (advertisement is NewReadAdvertisement newAdv)
            {
                FromNewReadAdvertisement(newAdv);
                return;
            }

            if (advertisement is ExtReadAdvertisement extAdv)
            {
                FromExtReadAdvertisement(extAdv);
            }
        }

        /// <summary>
        /// Merges the complementary advertisement kind from oldDeviceBle and returns true when it
        /// did. Example: this holds a new advertisement, and the old instance holds an extended
        /// one, so the extended values are applied on top; its battery replaces the current one
        /// only if its CreateDt is later. If this holds neither kind, or the other object is not a
        /// DeviceLls or lacks the needed kind, the method returns false.
        /// </summary>
        internal override bool AddReadAdvertisement(BaseDeviceBle oldDeviceBle)
        {
            var obj = oldDeviceBle as DeviceLls;
            if (_newAdvertisement != null)
            {
                if ((obj?._extAdvertisement) != null)
                {
                    FromExtReadAdvertisement(obj._extAdvertisement);
                    return true;
                }
            }
            else if (_extAdvertisement != null)
            {
                if ((obj?._newAdvertisement) != null)
                {
                    FromNewReadAdvertisement(obj._newAdvertisement);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Re-parses each stored new and extended advertisement under the device's current name. It
        /// returns null unless at least one result has a valid level. New is applied before
        /// extended, so the extended values for serial number, name, vehicle number and validity
        /// win.
        /// </summary>
        internal override BaseDeviceBle EditAdvertisementPin(Dictionary<string, GOSTAlgorithm> dNamePin)
        {
            string nameBle = Device.Name;
            var newReadAdvertisement = _newAdvertisement != null
                ? NewReadAdvertisement.InitAdvertisementRecords(CommonReadAdvertisement.InitAdvertisementRecords(
                        _newAdvertisement.Device, _newAdvertisement.AdvertisementData, nameBle, true), dNamePin)
                : null;

            var extReadAdvertisement = _extAdvertisement != null
                ? ExtReadAdvertisement.InitAdvertisementRecords(CommonReadAdvertisement.InitAdvertisementRecords(
                    _extAdvertisement.Device, _extAdvertisement.AdvertisementData, nameBle, true), dNamePin)
                : null;

            if ((newReadAdvertisement != null && newReadAdvertisement.IsValidLevel) ||
                (extReadAdvertisement != null && extReadAdvertisement.IsValidLevel))
            {
                // Reuses this instance's stopwatch so the device's age carries over to the
                // replacement.
                DeviceLls deviceLls = new DeviceLls(Device, _actionUpList, IntervalSinceDeviceFound);
                if (newReadAdvertisement != null)
                {
                    deviceLls.FromNewReadAdvertisement(newReadAdvertisement);
                }

                if (extReadAdvertisement != null)
                {
                    deviceLls.FromExtReadAdvertisement(extReadAdvertisement);
                }

                return deviceLls;
            }

            return null;
        }

        /// <summary>
        /// Old advertisements do not touch validity, battery, frequency or angles, and bypass the
        /// battery timestamp.
        /// </summary>
        private void FromOldReadAdvertisement(OldReadAdvertisement oldAdvertisement)
        {
            _oldAdvertisement = oldAdvertisement;
            _advertisementDataReaded = oldAdvertisement.AdvertisementData;
            IsVeryOldFirmware = oldAdvertisement.IsVeryOldFirmware;
            SerialNumberLLS = oldAdvertisement.SerialNumberLLS;
            NameLLS = oldAdvertisement.NameLLS;
            Level = oldAdvertisement.Level;
            StrLevel = oldAdvertisement.LevelString;
            _error = oldAdvertisement.Error;
            Temperature = oldAdvertisement.Temperature;
            StrLevelFirst = oldAdvertisement.StrLevelFirst;
        }

        private void FromNewReadAdvertisement(NewReadAdvertisement newAdvertisement)
        {
            _newAdvertisement = newAdvertisement;
            _advertisementDataReaded = newAdvertisement.AdvertisementData;
            IsSupportsLevel = newAdvertisement.IsSupportsLevel;
            _strVehicleNumber = newAdvertisement.StrVehicleNumber;
            SerialNumberLLS = newAdvertisement.SerialNumberLLS;
            NameLLS = newAdvertisement.NameLLS;
            IsValidLevel = newAdvertisement.IsValidLevel;
            TankMax = newAdvertisement.TankMax;
            LevelPercent = newAdvertisement.LevelPercent;
            LevelStabilization = newAdvertisement.LevelStabilization;
            Level = newAdvertisement.Level;
            StrLevel = newAdvertisement.LevelString;
            _error = newAdvertisement.Error;
            // A strictly later CreateDt is required; an advertisement with an equal or older
            // timestamp keeps the current battery and temperature.
            if (_timeStampBattery < newAdvertisement.CreateDt)
            {
                _timeStampBattery = newAdvertisement.CreateDt;
                BatteryLevel = newAdvertisement.BatteryLevel;
                StrBatteryLevel = newAdvertisement.BatteryLevelString;
                Temperature = newAdvertisement.Temperature;
            }

            // Frequency and liters are overwritten on every new advertisement, whatever its
            // timestamp.
            Frequency = newAdvertisement.Frequency;
            LevelLiter = newAdvertisement.LevelLiter;
        }

        /// <summary>
        /// Extended advertisements leave the level values alone apart from the validity flags, and
        /// supply the three tilt angles.
        /// </summary>
        private void FromExtReadAdvertisement(ExtReadAdvertisement extAdvertisement)
        {
            _extAdvertisement = extAdvertisement;
            _advertisementDataReadedExt = extAdvertisement.AdvertisementData;
            IsSupportsLevel = extAdvertisement.IsSupportsLevel;
            _strVehicleNumber = extAdvertisement.StrVehicleNumber;
            SerialNumberLLS = extAdvertisement.SerialNumberLLS;
            NameLLS = extAdvertisement.NameLLS;
            IsValidLevel = extAdvertisement.IsValidLevel;
            if (_timeStampBattery < extAdvertisement.CreateDt)
            {
                _timeStampBattery = extAdvertisement.CreateDt;
                BatteryLevel = extAdvertisement.BatteryLevel;
                StrBatteryLevel = extAdvertisement.BatteryLevelString;
                Temperature = extAdvertisement.Temperature;
            }

            RollAngle = extAdvertisement.RollAngle;
            TangageAngle = extAdvertisement.TangageAngle;
            VerticalAngle = extAdvertisement.VerticalAngle;
        }
    }
}
