/*
 * Turns a parsed angle-sensor advertisement into a typed record and maps each advertisement type
 * to the device object built from it. InitAdvertisementRecords takes the common fields and reads
 * roll, pitch, battery, temperature, angle and vibration either from a decrypted block or straight
 * from the raw bytes. It then derives display strings and an error code and returns the filled
 * record. DeviceBleFromAdvertisement wraps the same IDevice and list-update callback in a
 * DeviceAngle, or in a DeviceMarker for the marker base class.
 */
using System;
using System.Collections.Generic;
using MauiLibrary;
using JalroLio.Devices;
using Plugin.BLE.Abstractions.Contracts;
using PrineraConsts;

namespace JalroLio.ReadAdvertisement
{
    internal class AnglReadAdvertisement : BaseReadAdvertisement
    {
        internal bool IsSupportsLevel = false; // Признак поддержки значения
        internal bool IsValidLevel = false; // true - значение валидно 
        internal int BatteryLevel = 0; // накопленное значение емкости АКБ
        internal string BatteryLevelString; // строка накопленного значения емкости АКБ
        internal sbyte Temperature = 0; // Температура датчика
        internal sbyte RollAngle = 0; // Угол крена
        internal sbyte TangageAngle = 0; // Угол тангажа
        internal byte Angle = 0; // Максимум из углов
        internal string AngleString; // строка угла отклонения
        internal byte Vibration = 0; // Сила вибрации
        internal AdvErrorHardwareFlags ErrorHardwareFlags;
        
        internal AnglReadAdvertisement(IDevice device, byte[] advertisementData) : base(device, advertisementData) { }


        /// <summary>
        /// Precondition: on the unencrypted path AdvertisementData must hold at least 12 bytes,
        /// since offsets 5 to 11 are read; on the encrypted path the decoded block must hold at
        /// least 7.
        /// </summary>
        internal static AnglReadAdvertisement InitAdvertisementRecords(CommonReadAdvertisement common, Dictionary<string, GOSTAlgorithm> dNamePin)
        {
            byte[] devBuff = common.AdvertisementData;
            string nameLLS = common.NameLLS;
            AdvErrorHardwareFlags errorHardwareFlags = common.Info.GetErrorHardwareFlags();
            bool isValid = false;
            // Locals start at zero, so a failed decode leaves every reading at 0 with isValid
            // false.
            sbyte RollAngle = 0;
            sbyte TangageAngle = 0;
            byte Angle = 0;
            sbyte Temperature = 0;
            sbyte error = 0;
            int BatteryLevel = 0;
            byte Vibration = 0;
            if (common.IsEncryption)
            {
                // A null result means decoding failed; the record is still built, but with lock
                // strings in place of values.
                byte[] decodedAdvertisement = DecodingAdvertisement8byte(common, dNamePin);

                if (decodedAdvertisement != null)
                {
                    // Signed casts read the tilt and temperature bytes as two's complement, so
                    // 0xF6 becomes -10; Angle and Vibration stay unsigned, 0 to 255.
                    RollAngle = (sbyte)(decodedAdvertisement[0]);
                    TangageAngle = (sbyte)decodedAdvertisement[1];
                    // Battery level is little-endian on both paths: bytes 0x94 then 0x11 give
                    // 0x1194 = 4500.
                    BatteryLevel = decodedAdvertisement[2] + (decodedAdvertisement[3] << 8);
                    Temperature = (sbyte)decodedAdvertisement[4];
                    Angle = decodedAdvertisement[5];
                    Vibration = decodedAdvertisement[6];
                    isValid = true;
                }
            }
            else
            {
                RollAngle = (sbyte)devBuff[5];
                TangageAngle = (sbyte)devBuff[6];
                BatteryLevel = devBuff[7] + (devBuff[8] << 8);
                Temperature = (sbyte)devBuff[9];
                Angle = devBuff[10];
                Vibration = devBuff[11];
                isValid = true;
            }

            string BatteryLevelString;
            string AngleString;
            if (isValid)
            {
                BatteryLevelString = BatteryLevel.ToString();
                AngleString = Angle.ToString();
                // Only a value above 4500 flags an error: 4500 passes, and 4501 sets error to 1.
                if (BatteryLevel > 4500)
                {
                    error = 1;
                }
            }
            else
            {
                BatteryLevelString = Resources.Strings.AGResources.StringLock;
                AngleString = Resources.Strings.AGResources.StringLock;
            }

            if (error != 0)
            {
                // Adding 128 sets the high bit: 1 + 128 = 129, which narrows to sbyte -127, bit
                // pattern 0x81.
                error = (sbyte)(error + 128);
            }

            // IsSupportsLevel is set true on every record this method builds, and
            // ErrorHardwareFlags comes from common.Info even when decoding failed.
            return new AnglReadAdvertisement(common.Device, devBuff)
            {
                IsSupportsLevel = true,
                StrVehicleNumber = common.StrVehicleNumber,
                SerialNumberLLS = common.SerialNumberLLS,
                NameLLS = nameLLS,
                IsValidLevel = isValid,
                BatteryLevel = BatteryLevel,
                BatteryLevelString = BatteryLevelString,
                Temperature = Temperature,
                RollAngle = RollAngle,
                TangageAngle = TangageAngle,
                Angle = Angle,
                AngleString = AngleString,
                Vibration = Vibration,
                Error = error,
                ErrorHardwareFlags = errorHardwareFlags
            };
        }

        internal override BaseDeviceBle DeviceBleFromAdvertisement(Action<BaseDeviceBle> actionUpList)
        {
            return new DeviceAngle(Device, actionUpList);
        }
    }

    internal class BaseMarkerReadAdvertisement : BaseReadAdvertisement
    {
        internal int BatteryLevel = 0; // накопленное значение емкости АКБ
        internal string BatteryLevelString; // строка накопленного значения емкости АКБ

        internal BaseMarkerReadAdvertisement(IDevice device, byte[] advertisementData) : base(device, advertisementData)
        {
        }

        internal override BaseDeviceBle DeviceBleFromAdvertisement(Action<BaseDeviceBle> actionUpList)
        {
            return new DeviceMarker(Device, actionUpList);
        }
    }
}
