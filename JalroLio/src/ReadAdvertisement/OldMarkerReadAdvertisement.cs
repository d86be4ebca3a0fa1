/*
 * Parses the legacy tag packet used for names starting with the tklb prefix, with no CRC check and
 * no encryption. The serial is read from the name. The packet is accepted only when it is longer
 * than 10 bytes, its byte 6 equals the expected value and the serial maps to the MKWL firmware
 * prefix; otherwise null is returned.
 */
using JalroLio.Devices;
using Plugin.BLE.Abstractions.Contracts;
using System.Text;

namespace JalroLio.ReadAdvertisement
{
	/// <summary>
	/// Опрос устройства (Метки) без защиты от потери 13.06.2021.
	/// </summary>
	internal class OldMarkerReadAdvertisement : BaseMarkerReadAdvertisement
    {
        internal sbyte Temperature;
        internal byte Group;

        internal OldMarkerReadAdvertisement(IDevice device, byte[] advertisementData) : base(device, advertisementData)
        {
        }

        internal static BaseReadAdvertisement InitAdvertisementRecords(IDevice device, byte[] advertisementData, string deviceName)
        {
            // Replace strips every occurrence of the prefix, not only a leading one. A remainder
            // that is not a plain integer gives serial 0.
            if (!int.TryParse(deviceName.ToLower().Replace("tklb", String.Empty).Trim(), out int serialNumberLLS))
                serialNumberLLS = 0;

            if (advertisementData.Length > 10 && advertisementData[6] == 0x74 && PrineraConsts.PRINERAConfigConst.TypePrefixFromSerial(serialNumberLLS) == PrineraConsts.TypePrefixFw.MKWL)
            {
                sbyte temperature = (sbyte)advertisementData[2];
                byte group = advertisementData[3];

                // The battery is four UTF-8 characters in bytes 7..10, parsed as an integer and
                // scaled by 10: text "0365" gives 3650. Text that does not parse rejects the
                // packet.
                if (int.TryParse(Encoding.UTF8.GetString(advertisementData, 7, 4), out int batteryLevel))
                {
                    batteryLevel *= 10;
                    return new OldMarkerReadAdvertisement(device, advertisementData)
                    {
                        NameLLS = PrineraConsts.PRINERAConfigConst.NameDeviceFromSerial(serialNumberLLS),
                        SerialNumberLLS = serialNumberLLS,
                        Temperature = temperature,
                        Group = group,
                        BatteryLevel = batteryLevel,
                        BatteryLevelString = batteryLevel.ToString()
                    };
                }
            }
            return null;
        }
    }
}
