/*
 * Reads a tag packet from open bytes only: battery as a little-endian 16-bit value in bytes 5..6,
 * signed temperature in byte 7 and group in byte 8. IsEncryption and dNamePin are not consulted,
 * so the bytes are taken as they stand.
 */
using Plugin.BLE.Abstractions.Contracts;

namespace JalroLio.ReadAdvertisement
{
	/// <summary>
	/// Опрос устройства (Метки).
	/// </summary>
	internal class NewMarkerReadAdvertisement : BaseMarkerReadAdvertisement
    {
        internal sbyte Temperature;
        internal byte Group;

        internal NewMarkerReadAdvertisement(IDevice device, byte[] advertisementData) : base(device, advertisementData)
        {
        }

        internal static NewMarkerReadAdvertisement InitAdvertisementRecords(CommonReadAdvertisement common, Dictionary<string, GOSTAlgorithm> dNamePin)
        {
            byte[] advertisementData = common.AdvertisementData;
            string nameLLS = common.NameLLS;

			// На открытых значениях
			ushort batteryLevel = (ushort)(advertisementData[5] + (advertisementData[6] << 8));
            // The raw byte is reinterpreted as signed: 0xF6 reads as -10.
            sbyte temperature = (sbyte)advertisementData[7];
            byte group = advertisementData[8];

            // The battery text is always the number, never the lock string, since no decoding step
            // can fail here.
            return new NewMarkerReadAdvertisement(common.Device, advertisementData)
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
