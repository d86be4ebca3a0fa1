using Plugin.BLE.Abstractions.Contracts;

namespace JalroLio.ReadAdvertisement
{
	/// <summary>
	/// Опрос устройства (Метки) с защитой от потери 07.12.2022.
	/// </summary>
	internal class New2MarkerReadAdvertisement : BaseMarkerReadAdvertisement
    {
        internal sbyte Temperature;
        internal byte Group;

        internal New2MarkerReadAdvertisement(IDevice device, byte[] advertisementData) : base(device, advertisementData)
        {
        }

        /// <summary>
        /// Tag packet: battery in bytes 5..6 (little endian), temperature in byte 7, group in byte
        /// 8; an encrypted packet holds them in the same order in its decoded 8-byte block, and
        /// one that cannot be decoded shows the lock string with zero values.
        /// </summary>
        internal static New2MarkerReadAdvertisement InitAdvertisementRecords(CommonReadAdvertisement common, Dictionary<string, GOSTAlgorithm> dNamePin)
        {
            byte[] advertisementData = common.AdvertisementData;
            string nameLLS = common.NameLLS;

            ushort batteryLevel = 0;
            sbyte temperature = 0;
            byte group = 0;
            string batteryLevelString = JalroLio.Resources.Strings.AGResources.StringLock;
            if (common.IsEncryption)
            {
                //На значениях длинной 8 байт
                byte[] data = DecodingAdvertisement8byte(common, dNamePin);

                if (data != null)
                {
                    batteryLevel = (ushort)(data[0] + (data[1] << 8));
                    temperature = (sbyte)data[2];
                    group = data[3];
                    batteryLevelString = batteryLevel.ToString();
                }
            }
            else
            {
                // На открытых значениях
                batteryLevel = (ushort)(advertisementData[5] + (advertisementData[6] << 8));
                temperature = (sbyte)advertisementData[7];
                group = advertisementData[8];
                batteryLevelString = batteryLevel.ToString();
            }

            return new New2MarkerReadAdvertisement(common.Device, advertisementData)
            {
                StrVehicleNumber = common.StrVehicleNumber,
                SerialNumberLLS = common.SerialNumberLLS,
                NameLLS = nameLLS,
                BatteryLevel = batteryLevel,
                BatteryLevelString = batteryLevelString,
                Temperature = temperature,
                Group = group,
            };
        }
    }
}
