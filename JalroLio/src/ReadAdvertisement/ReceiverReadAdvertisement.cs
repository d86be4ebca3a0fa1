/*
 * Parses a receiver packet that carries counts of sensors and markers in open bytes, and connects
 * it through a DeviceReceiver.
 */
using JalroLio.Devices;
using Plugin.BLE.Abstractions.Contracts;

namespace JalroLio.ReadAdvertisement
{
    internal class ReceiverReadAdvertisement : BaseReadAdvertisement
    {
        internal sbyte Temperature;
        internal int CurrentSensors;
        internal int CurrentMarkers;

        internal ReceiverReadAdvertisement(IDevice device, byte[] advertisementData) : base(device, advertisementData)
        {
        }

        internal static ReceiverReadAdvertisement InitAdvertisementRecords(CommonReadAdvertisement common, Dictionary<string, GOSTAlgorithm> dNamePin)
        {
            // The serial must map to the RDWL firmware prefix. Otherwise null is returned and
            // InitAdvertisementRecords moves on to the next record.
            if (PrineraConsts.PRINERAConfigConst.TypePrefixFromSerial(common.SerialNumberLLS) == PrineraConsts.TypePrefixFw.RDWL)
            {
                byte[] advertisementData = common.AdvertisementData;
                string nameLLS = common.NameLLS;

                // Temperature and Error are not read from this packet and are always 0.
                sbyte temperature = 0;
                sbyte error = 0;
                // The sensor count is a single byte, so it is at most 255. The marker count is
                // read by ToUInt16 starting at offset 6.
                int currentSensors = advertisementData[5];
                int currentMarkers = PrineraConsts.DeviceBaseParam.ToUInt16(advertisementData, 6);

                return new ReceiverReadAdvertisement(common.Device, advertisementData)
                {
					StrVehicleNumber = common.StrVehicleNumber,
					SerialNumberLLS = common.SerialNumberLLS,
                    NameLLS = nameLLS,
                    Temperature = temperature,
                    CurrentSensors = currentSensors,
                    CurrentMarkers = currentMarkers,
                    Error = error,
                };
            }
            return null;
        }

        internal override BaseDeviceBle DeviceBleFromAdvertisement(Action<BaseDeviceBle> actionUpList)
        {
            return new DeviceReceiver(Device, actionUpList);
        }
    }
}
