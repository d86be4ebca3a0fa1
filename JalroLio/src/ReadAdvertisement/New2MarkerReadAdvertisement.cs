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
        /// Tag packet with values in plain text: battery in bytes 5..6 (little endian), temperature
        /// in byte 7, group in byte 8; encrypted packets are never decoded.
        /// </summary>
        internal static New2MarkerReadAdvertisement InitAdvertisementRecords(CommonReadAdvertisement common, Dictionary<string, GOSTAlgorithm> dNamePin)
        {
            byte[] advertisementData = common.AdvertisementData;
            string nameLLS = common.NameLLS;

			// На открытых значениях
			ushort batteryLevel = (ushort)(advertisementData[5] + (advertisementData[6] << 8));
            sbyte temperature = (sbyte)advertisementData[7];
            byte group = advertisementData[8];

            // The battery string is always the number, never the lock string.
            return new New2MarkerReadAdvertisement(common.Device, advertisementData)
            {
                StrVehicleNumber = common.StrVehicleNumber,
                SerialNumberLLS = common.SerialNumberLLS,
                NameLLS = nameLLS,
                BatteryLevel = batteryLevel,
                BatteryLevelString = batteryLevel.ToString(),
                Temperature = temperature,
                Group = group,
            };
        }
    }
}
