/*
 * Extracts the fields that every CRC-checked packet shares, so that the type-specific readers can
 * reuse them instead of parsing the header again.
 */
using JalroLio.Devices;
using Plugin.BLE.Abstractions.Contracts;

namespace JalroLio.ReadAdvertisement
{
    internal class CommonReadAdvertisement
    {
        internal IDevice Device;
        internal string StrVehicleNumber;
        internal int SerialNumberLLS;
        internal string NameLLS;
        internal PrineraConsts.TypePrefixFw TypePrefixFw;
        internal byte Info;
        internal bool IsEncryption;
        internal byte[] AdvertisementData;

        internal static CommonReadAdvertisement InitAdvertisementRecords(IDevice device, byte[] advertisementData,
            string deviceName, bool isAddFirstOne)
        {
            // Drops the first character of the device name, the letter used for dispatch: "t123"
            // gives "123". An empty or one-character name gives the placeholder.
            string strVehicleNumber = !string.IsNullOrEmpty(deviceName) && deviceName.Length > 1 ? deviceName.Remove(0, 1) : "-------";
            // The serial is a 24-bit little-endian number in bytes 2..4: bytes 01 02 03 give 1 +
            // 512 + 196608 = 197121.
            int serialNumberLLS = advertisementData[2] + (advertisementData[3] << 8) + (advertisementData[4] << 16);

            // Applied before NameLLS and TypePrefixFw are derived, so both see the adjusted
            // serial.
            if (isAddFirstOne)
                serialNumberLLS += PrineraConsts.PRINERAConfigConst.SerialSensorBase;

            // Byte 14 is the source of the encryption flag here, and of the subtype, stabilisation
            // and hardware-flag getters that the readers call on Info.
            byte info = advertisementData[14];

            return new CommonReadAdvertisement
            {
                Device = device,
                StrVehicleNumber = strVehicleNumber,
                SerialNumberLLS = serialNumberLLS,
                NameLLS = PrineraConsts.PRINERAConfigConst.NameDeviceFromSerial(serialNumberLLS),
                TypePrefixFw = PrineraConsts.PRINERAConfigConst.TypePrefixFromSerial(serialNumberLLS),
                Info = info,
                IsEncryption = info.CheckingEncryption(),
                AdvertisementData = advertisementData
            };
        }
    }
}
