/*
 * Reads a coordinates tag packet and takes only the battery level from it. The level is one byte
 * scaled by 16, taken from open byte 5 or, when the packet is encrypted, from the first byte of
 * the decoded block.
 */
using Plugin.BLE.Abstractions.Contracts;

namespace JalroLio.ReadAdvertisement
{
	/// <summary>
	/// Опрос устройства с подтвержденном прошивком не ранее 22.07.2023.
	/// </summary>
	internal class CoordinatesMarkerReadAdvertisement : BaseMarkerReadAdvertisement
    {
        /// <summary>
        /// False only when an encrypted packet could not be decoded. In that case the battery reads
        /// 0 and its text is the lock string.
        /// </summary>
        internal bool IsValidLevel;

        internal CoordinatesMarkerReadAdvertisement(IDevice device, byte[] advertisementData) : base(device, advertisementData)
        {
        }

        internal static CoordinatesMarkerReadAdvertisement InitAdvertisementRecords(CommonReadAdvertisement common, Dictionary<string, GOSTAlgorithm> dNamePin)
        {
            byte[] advertisementData = common.AdvertisementData;
            string nameLLS = common.NameLLS;

			bool isValidLevel = false;
            ushort batteryLevel = 0;
			string batteryLevelString;
			if (common.IsEncryption)
			{
				//На значениях длинной 8 байт
				byte[] data = DecodingAdvertisement8byte(common, dNamePin);

				if (data != null)
				{
					// One byte scaled by 16, so values run from 0 to 4080 in steps of 16: a byte
					// of 200 gives 3200.
					batteryLevel = (ushort)(data[0] * 16);
					isValidLevel = true;
				}
			}
			else
			{
				batteryLevel = (ushort)(advertisementData[5] * 16);
				isValidLevel = true;
			}

			if (isValidLevel)
				batteryLevelString = batteryLevel.ToString(); 
			else
				batteryLevelString = JalroLio.Resources.Strings.AGResources.StringLock;

			return new CoordinatesMarkerReadAdvertisement(common.Device, advertisementData)
            {
                StrVehicleNumber = common.StrVehicleNumber,
                SerialNumberLLS = common.SerialNumberLLS,
                NameLLS = nameLLS,
                BatteryLevel = batteryLevel,
                BatteryLevelString = batteryLevelString,
				IsValidLevel = isValidLevel
			};
		}
	}
}
