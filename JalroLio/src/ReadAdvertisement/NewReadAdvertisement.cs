/*
 * Parses a level-sensor packet in one of two layouts, chosen by the firmware prefix derived from
 * the serial. Both layouts yield the level, tank capacity, fill percent, temperature and error.
 * LevelLiter is then computed from capacity and percent unless an error is reported. The newer
 * layout carries everything in bytes 5..12 or in the decoded 8-byte block. The older one encrypts
 * only capacity and percent and packs error and frequency into one word.
 */
using JalroLio.Devices;
using Plugin.BLE.Abstractions.Contracts;

namespace JalroLio.ReadAdvertisement
{
	/// <summary>
	/// Опрос устройства с подтвержденном прошивком не ранее 07.12.2022.
	/// </summary>
	internal class NewReadAdvertisement : BaseReadAdvertisement
    {
        internal bool IsSupportsLevel;
        internal bool IsValidLevel;
        /// <summary>
        /// Read from Info in both layouts.
        /// </summary>
        internal StatusStabilization LevelStabilization;
        internal int TankMax;
        /// <summary>
        /// Percent in steps of 0.4: a raw byte of 250 gives 100.
        /// </summary>
        internal float LevelPercent;
        internal int Level;
        internal string LevelString;
        internal int BatteryLevel;
        internal string BatteryLevelString;
        internal int Frequency;
        internal sbyte Temperature;
        /// <summary>
        /// Fill volume derived from capacity and percent; it is 0 whenever an error code is
        /// present.
        /// </summary>
        internal int LevelLiter;
        internal AdvErrorHardwareFlags ErrorHardwareFlags;

        internal NewReadAdvertisement(IDevice device, byte[] advertisementData) : base(device, advertisementData)
        {
        }

        internal static NewReadAdvertisement InitAdvertisementRecords(CommonReadAdvertisement common, Dictionary<string, GOSTAlgorithm> dNamePin)
        {
            byte[] advertisementData = common.AdvertisementData;
            string nameLLS = common.NameLLS;

            bool isValidLevel = false;
            int tankMax = 0;
            float levelF = 0.0F;
            StatusStabilization levelStabilization = common.Info.GetStatusStabilization();

            int batteryLevel = 0;
            int frequency = 0;
            int level = 0;
            int pseudoLevel = 0;
            AdvErrorHardwareFlags errorHardwareFlags = AdvErrorHardwareFlags.None;

            sbyte error = 0;
            sbyte temperature = 0;
            string batteryLevelString;
            string levelString;

            // только новые версии прошивок
            if (common.TypePrefixFw == PrineraConsts.TypePrefixFw.PRINERA)
            {
                // Hardware flags are read only in the newer layout; the older one leaves them at
                // None.
                errorHardwareFlags = common.Info.GetErrorHardwareFlags();

                if (common.IsEncryption)
                {
                    //На значениях длинной 8 байт
                    byte[] data = DecodingAdvertisement8byte(common, dNamePin);

                    if (data != null)
                    {
                        // The decoded block follows the same order as open bytes 5..12: level,
                        // battery, temperature, capacity, percent.
                        level = data[0] + (data[1] << 8);
                        batteryLevel = (ushort)(data[2] + (data[3] << 8));
                        temperature = (sbyte)data[4];
                        tankMax = data[5] + (data[6] << 8);
                        levelF = data[7] * 0.4F;
                        isValidLevel = true;
                    }
                }
                else
                {
                    level = advertisementData[5] + (advertisementData[6] << 8);
                    batteryLevel = (ushort)(advertisementData[7] + (advertisementData[8] << 8));
                    temperature = (sbyte)advertisementData[9];
                    tankMax = advertisementData[10] + (advertisementData[11] << 8);
                    levelF = advertisementData[12] * 0.4F;
                    isValidLevel = true;
                }

                // If an encrypted packet fails to decode, both texts show the lock string while
                // the numeric fields stay 0.
                if (isValidLevel)
                {
                    levelString = level.ToString();
                    batteryLevelString = batteryLevel.ToString();
                }
                else
                {
                    levelString = JalroLio.Resources.Strings.AGResources.StringLock;
                    batteryLevelString = JalroLio.Resources.Strings.AGResources.StringLock;
                }

                // Temperature values from -128 to -124 are error codes. Any other value lets the
                // volume be computed: percent 50 (byte 125) of capacity 800 gives 400.
                // Convert.ToInt32 rounds to the nearest integer, ties to even.
                if (temperature < -123)
                {
                    error = temperature;
                    pseudoLevel = 0;
                }
                else
                {
                    pseudoLevel = Convert.ToInt32(levelF * tankMax / 100.0);
                }
            }
            else
            {
                // только старые версии прошивок
                batteryLevelString = "0";
                // In the older layout no battery value is read, so BatteryLevel stays 0 and its
                // text is "0".
                if (common.IsEncryption)
                {
                    if (dNamePin.ContainsKey(nameLLS))
                    {
                        GOSTAlgorithm gostAlgorithm = dNamePin[nameLLS];

                        if (gostAlgorithm != null)
                        {
                            byte[] data1 = new byte[8];
                            // Only the four encrypted bytes 10..13 are copied. The rest of the
                            // eight-byte buffer stays zero but still passes through gostofb.
                            Array.Copy(advertisementData, 10, data1, 0, 4);

                            gostAlgorithm.gostofb(data1, 0, data1, 0, data1.Length);

                            // The first three decoded bytes hold capacity and percent, and they
                            // are checked against the CRC_1wire held in the fourth.
                            if (PrineraConsts.PRINERAConfigConst.CRC_1wire(0x54, data1, 0, 3) == data1[3])
                            {
                                tankMax = data1[0] + (data1[1] << 8);
                                levelF = data1[2] * 0.4F;
                                isValidLevel = true;
                            }
                        }
                    }
                }
                else
                {
                    tankMax = advertisementData[10] + (advertisementData[11] << 8);
                    levelF = advertisementData[12] * 0.4F;
                    isValidLevel = true;
                }

                // Level and the error/frequency word are sent open, so they are read even when
                // decoding failed; LevelString therefore never shows the lock text in this layout.
                level = advertisementData[5] + (advertisementData[6] << 8);
                ushort data2 = (ushort)(advertisementData[7] + (advertisementData[8] << 8));
                // The top 4 bits of the word are the error and the low 12 bits the frequency: word
                // 0x3123 gives error 3 and frequency 291.
                error = (sbyte)(data2 >> 12 & 15);
                frequency = data2 & 4095;
                levelString = level.ToString();
                temperature = (sbyte)advertisementData[9];
                if (error != 0)
                {
                    // Adding 0x80 moves codes 1..15 into the negative sbyte range: 3 becomes 131,
                    // which is stored as -125.
                    error = (sbyte)(error + 0x80);
                    pseudoLevel = 0;
                }
                else
                {
                    pseudoLevel = Convert.ToInt32(levelF * tankMax / 100.0);
                }
            }

            return new NewReadAdvertisement(common.Device, advertisementData)
            {
                IsSupportsLevel = true,
                StrVehicleNumber = common.StrVehicleNumber,
                SerialNumberLLS = common.SerialNumberLLS,
                NameLLS = nameLLS,
                IsValidLevel = isValidLevel,
                TankMax = tankMax,
                LevelPercent = levelF,
                LevelStabilization = levelStabilization,
                Level = level,
                LevelString = levelString,
                Error = error,
                BatteryLevel = batteryLevel,
                BatteryLevelString = batteryLevelString,
                Frequency = frequency,
                Temperature = temperature,
                LevelLiter = pseudoLevel,
                ErrorHardwareFlags = errorHardwareFlags
            };
        }

        internal override BaseDeviceBle DeviceBleFromAdvertisement(Action<BaseDeviceBle> actionUpList)
        {
            return new DeviceLls(Device, actionUpList);
        }
    }
}
