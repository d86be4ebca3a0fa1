/*
 * Parses the oldest sensor packet from the first service-data record, with no encryption, and
 * connects it through a DeviceLls.
 */
using JalroLio.Devices;
using Plugin.BLE.Abstractions.Contracts;

namespace JalroLio.ReadAdvertisement
{
	/// <summary>
	/// Опрос устройства без защиты от потери 29.11.2019.
	/// </summary>
	internal class OldReadAdvertisement : BaseReadAdvertisement
    {
        /// <summary>
        /// Set when the raw device name contains a hyphen.
        /// </summary>
        internal bool IsVeryOldFirmware;
        internal int Level;
        internal string LevelString;
        internal string StrLevelFirst;
        internal sbyte Temperature;

        internal OldReadAdvertisement(IDevice device, byte[] advertisementData) : base(device, advertisementData)
        {
        }

        /// <summary>
        /// Oldest sensor format: the serial comes from the name after "prinera" and is 0 if that
        /// fails. The packet CRC is not checked.
        /// </summary>
        internal static BaseReadAdvertisement InitAdvertisementRecords(IDevice device, byte[] advertisementData, string deviceName)
        {
            string nameLLS = deviceName;

            if (!int.TryParse(nameLLS.ToLower().Replace("prinera", String.Empty).Trim(), out int serialNumberLLS))
                serialNumberLLS = 0;

            sbyte temperature = 0;
            int level = 0;
            string strLevelFirst = "0";
            sbyte error = 1;

            // The fields run from byte 2 to byte 8, so shorter packets keep the defaults:
            // temperature 0, level 0, first-level text "0" and Error 1.
            if (advertisementData.Length > 8)
            {
                temperature = (sbyte)advertisementData[2];
                // The level is a little-endian 16-bit value in bytes 3..4.
                level = (ushort)(advertisementData[3] + (advertisementData[4] << 8));
                // Bytes 5..7 form a 24-bit little-endian number that is kept as text: bytes 10 27
                // 00 give "10000".
                strLevelFirst = ((int)(advertisementData[5] + (advertisementData[6] << 8) + (advertisementData[7] << 16))).ToString();
                error = (sbyte)advertisementData[8];
            }

            return new OldReadAdvertisement(device, advertisementData)
            {
                NameLLS = PrineraConsts.PRINERAConfigConst.NameDeviceFromSerial(serialNumberLLS),
                SerialNumberLLS = serialNumberLLS,
                IsVeryOldFirmware = nameLLS.Contains("-"),
                Temperature = temperature,
                Level = level,
                LevelString = level.ToString(),
                StrLevelFirst = strLevelFirst,
                Error = error
            };
        }

        internal override BaseDeviceBle DeviceBleFromAdvertisement(Action<BaseDeviceBle> actionUpList)
        {
            return new DeviceLls(Device, actionUpList);
        }
    }
}
