/*
 * Parses an angle-sensor packet into roll and tangage as signed bytes, a 16-bit battery level, a
 * byte that serves as both temperature and error code, a vertical angle and a hardware byte. The
 * values come from open bytes 5..11, or from the same order in the decoded 8-byte block. The
 * resulting object connects through a DeviceLls.
 */
using JalroLio.Devices;
using Plugin.BLE.Abstractions.Contracts;

namespace JalroLio.ReadAdvertisement
{
    /// <summary>
    /// Опрос устройства с подтвержденном прошивком не ранее 22.07.2023.
    /// </summary>
    internal class ExtReadAdvertisement : BaseReadAdvertisement
    {
        internal bool IsSupportsLevel;
        internal bool IsValidLevel;
        internal int BatteryLevel;
        internal string BatteryLevelString;
        /// <summary>
        /// Receives the raw byte 9 (or decoded byte 4) as it is, including values that are also
        /// copied to Error as error codes.
        /// </summary>
        internal sbyte Temperature;
        internal sbyte RollAngle;
        internal sbyte TangageAngle;
        internal byte VerticalAngle;
        internal byte HardwareInfo;
        internal AdvErrorHardwareFlags ErrorHardwareFlags;

        internal ExtReadAdvertisement(IDevice device, byte[] advertisementData) : base(device, advertisementData)
        {
        }

        internal static ExtReadAdvertisement InitAdvertisementRecords(CommonReadAdvertisement common, Dictionary<string, GOSTAlgorithm> dNamePin)
        {
            byte[] advertisementData = common.AdvertisementData;
            string nameLLS = common.NameLLS;
            // Taken from the Info byte, so the flags are filled even when the encrypted payload
            // cannot be decoded.
            AdvErrorHardwareFlags errorHardwareFlags = common.Info.GetErrorHardwareFlags();

            bool isValidLevel = false;
            sbyte rollAngle = 0;
            sbyte tangageAngle = 0;
            byte verticalAngle = 0;
            sbyte error = 0;
            sbyte errorSensor = 0;
            byte hardwareInfo = 0;
            int batteryLevel = 0;
            string batteryLevelString;

            if (common.IsEncryption)
            {
                //На значениях длинной 8 байт
                byte[] data = DecodingAdvertisement8byte(common, dNamePin);

                if (data != null)
                {
                    rollAngle = (sbyte)data[0];
                    tangageAngle = (sbyte)data[1];
                    // Little-endian 16-bit value: bytes 10 0E give 16 + 3584 = 3600.
                    batteryLevel = (ushort)(data[2] + (data[3] << 8));
                    errorSensor = (sbyte)data[4];
                    verticalAngle = data[5];
                    hardwareInfo = data[6];
                    isValidLevel = true;
                }
            }
            else
            {
                rollAngle = (sbyte)advertisementData[5];
                tangageAngle = (sbyte)advertisementData[6];
                batteryLevel = (ushort)(advertisementData[7] + (advertisementData[8] << 8));
                errorSensor = (sbyte)advertisementData[9];
                verticalAngle = advertisementData[10];
                hardwareInfo = advertisementData[11];
                isValidLevel = true;
            }

            // Without a decoded block every reading stays 0 and the battery text shows the lock
            // string.
            if (isValidLevel)
                batteryLevelString = batteryLevel.ToString();
            else
                batteryLevelString = JalroLio.Resources.Strings.AGResources.StringLock;



            // Values from -128 to -124 of that byte are treated as error codes and copied to
            // Error. Anything higher is a temperature and leaves Error at 0.
            if (errorSensor < -123)
                error = errorSensor;

            return new ExtReadAdvertisement(common.Device, advertisementData)
            {
                IsSupportsLevel = true,
                StrVehicleNumber = common.StrVehicleNumber,
                SerialNumberLLS = common.SerialNumberLLS,
                NameLLS = nameLLS,
                IsValidLevel = isValidLevel,
                BatteryLevel = batteryLevel,
                BatteryLevelString = batteryLevelString,
                Temperature = errorSensor,
                RollAngle = rollAngle,
                TangageAngle = tangageAngle,
                VerticalAngle = verticalAngle,
                HardwareInfo = hardwareInfo,
                Error = error,
                ErrorHardwareFlags = errorHardwareFlags
            };
        }

        /// <summary>
        /// Creates a DeviceLls, the same device type that the level-sensor readers create.
        /// </summary>
        internal override BaseDeviceBle DeviceBleFromAdvertisement(Action<BaseDeviceBle> actionUpList)
        {
            return new DeviceLls(Device, actionUpList);
        }
    }
}
