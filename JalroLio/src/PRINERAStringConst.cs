/*
 * Defines shared option lists as static NameCheck arrays, each entry pairing a display name with a
 * flag and an integer code, plus SearchByTag, which maps a code back to its name. In every array
 * exactly one entry is passed true. Localized names are read from AGResources once, when the class
 * is initialized. They use AGResources.Culture or, when that is null, the UI culture current at
 * that moment, so a later culture change does not rename entries. The arrays are public and
 * writable, so a change to one is seen by every reader.
 */
using System;
using System.Text.Json;
using PrineraConsts;

namespace JalroLio
{
    public class PRINERAStringConst
    {
        /// <summary>
        /// Maps false to 0 and true to 1 via Convert.ToInt32, so a yes/no style array can be
        /// queried with a flag; for example, true finds the entry coded 1.
        /// </summary>
        public static string SearchByTag(NameCheck[] array, bool searchTag)
        {
            return SearchByTag(array, Convert.ToInt32(searchTag)); 
        }
        /// <summary>
        /// Linear scan that returns the Name of the first entry whose Tag equals searchTag, so with
        /// duplicate codes only the earliest entry is found. A null array, an empty array or no
        /// match all yield "-", never null.
        /// </summary>
        public static string SearchByTag(NameCheck[] array, int searchTag)
        {
            if (array != null)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    NameCheck dataItem = array[i];
                    if (dataItem.Tag == searchTag)
                    {
                        return dataItem.Name;
                    }
                }
            }
            // Placeholder for unknown codes; for example, SearchByTag(ArrayWorkModeGaltevio, 0)
            // gives "-" because that array's codes start at 1.
            return "-";
        }

        /// <summary>
        /// Codes here are not in list order: the first entry carries 1, the second 2 and the third
        /// 0, so an index and a code must not be mixed up.
        /// </summary>
        public static NameCheck[] ArrayMkwlAdvertisingBroadcastMode = new NameCheck[3] { //Широкополосная рассылка рекламы
                new NameCheck(Resources.Strings.AGResources.StringMarkerWorkModeMain, true, 1),
                new NameCheck(Resources.Strings.AGResources.StringMarkerWorkModeCoordinates, false,2),
                new NameCheck(Resources.Strings.AGResources.StringMarkerWorkModeGsm, false,0) };

        /// <summary>
        /// Codes run downward, 2, 1, 0, so the first entry shown carries the highest value.
        /// </summary>
        public static NameCheck[] ArrayModeMkwlSettings = new NameCheck[3] {
                new NameCheck(Resources.Strings.AGResources.StringAny, true, 2),
                new NameCheck(Resources.Strings.AGResources.StringFromList, false,1),
                new NameCheck(Resources.Strings.AGResources.StringDontWork, false,0)
            };

        /// <summary>
        /// The second entry is the markers, tagged with the receiver's logic-input device type.
        /// </summary>
        public static NameCheck[] ArrayTypeDeviceLogicInRd = new NameCheck[2] {
            new NameCheck(Resources.Strings.AGResources.StringNo, true,0),
            new NameCheck(DeviceBaseParam.TypeDeviceFromPrefix(TypePrefixFw.MKWL), false, (int)TypeDeviceReceiverLogicIn.MKWL)
        };

        /// <summary>
        /// Same shape as the logic-input list above: a no-device entry with code 0 and one entry
        /// named from the MKWL firmware prefix, carrying the enum value cast to int.
        /// </summary>
        public static NameCheck[] ArrayTypeDeviceLogicOutRd = new NameCheck[2] {
            new NameCheck(Resources.Strings.AGResources.StringNo, true,0),
            new NameCheck(DeviceBaseParam.TypeDeviceFromPrefix(TypePrefixFw.MKWL), false, (int)TypeDeviceReceiverLogicIn.MKWL)
        };

        public static NameCheck[] ArrayActiveStateOutput = new NameCheck[2] { // Active state of the output signal
                new NameCheck(Resources.Strings.AGResources.StringLevel0, true,0),
                new NameCheck(Resources.Strings.AGResources.StringLevel1, false,1)
            };

        public static NameCheck[] ArrayOutputsModeMkwl = new NameCheck[2] {
                new NameCheck(Resources.Strings.AGResources.StringNotUsed, true,0),
                new NameCheck(Resources.Strings.AGResources.StringOutRange, false,1)
            };

        /// <summary>
        /// Entries are listed with codes 0, 1, 2, 3, 5, 4, 6, 7, 8, 9: the dipper entry carries 5
        /// and the blade entry 4, so position and code differ at the fifth and sixth entries; look
        /// up by code through SearchByTag, not by index.
        /// </summary>
        public static NameCheck[] ArrayOutputsModeAmwl = new NameCheck[10] {
                new NameCheck(Resources.Strings.AGResources.StringNotUsed, true,0), //NOT USED
                new NameCheck(Resources.Strings.AGResources.StringOutRange, false,1), // Режим выхода за выставленный порог
                new NameCheck(Resources.Strings.AGResources.StringHysteresis1, false,2), // Gist1
                new NameCheck(Resources.Strings.AGResources.StringHysteresis2, false,3), // Gist2
                new NameCheck(Resources.Strings.AGResources.StringDipper, false,5), // Ковш
                new NameCheck(Resources.Strings.AGResources.StringBlade, false,4), // Ведро
                new NameCheck(Resources.Strings.AGResources.StringVibration, false,6), // Вибрация
                new NameCheck(Resources.Strings.AGResources.StringTemperature, false,7), // Температура
                new NameCheck(Resources.Strings.AGResources.StringRoll, false,8), // Крен
                new NameCheck(Resources.Strings.AGResources.StringPitch, false,9) // Тангаж
            };

        /// <summary>
        /// Codes start at 1, not 0, so code 0 has no entry here.
        /// </summary>
        public static NameCheck[] ArrayWorkModeGaltevio = new NameCheck[4] {
        new NameCheck(Resources.Strings.AGResources.StringStorage,true,1),
            new NameCheck(Resources.Strings.AGResources.StringSettingGaltevio,false,2),
            new NameCheck(Resources.Strings.AGResources.StringCalibrationGaltevio,false,3),
        new NameCheck(Resources.Strings.AGResources.StringWorkModeGaltevio,false,4)
        };

        /// <summary>
        /// The second entry, the old format with code 1, is the one passed true.
        /// </summary>
        public static NameCheck[] ArrayFormatAdvertising = new NameCheck[2] {
                new NameCheck(Resources.Strings.AGResources.StringNew, false,0),
                new NameCheck(Resources.Strings.AGResources.StringOld, true,1)
            };

        public static NameCheck[] ArrayShowThreshold = new NameCheck[3] {
                new NameCheck(Resources.Strings.AGResources.StringNo, true,0),
                new NameCheck(Resources.Strings.AGResources.StringFuelConsumption, false,1),
                new NameCheck(Resources.Strings.AGResources.StringFuelFilling, false,2)
            };

        public static NameCheck[] ArrayMonitorDesignTheme = new NameCheck[3] {
                new NameCheck(Resources.Strings.AGResources.StringTheme1, true,0),
                new NameCheck(Resources.Strings.AGResources.StringTheme2, false,1),
                new NameCheck(Resources.Strings.AGResources.StringTheme3, false,2)
            };

        /// <summary>
        /// Each name is its code written out, so SearchByTag(ArrayBaudRate, 19200) returns "19200",
        /// and an unlisted rate such as 14400 returns "-".
        /// </summary>
        public static NameCheck[] ArrayBaudRate = new NameCheck[5] {
                new NameCheck("9600",true, 9600),
                new NameCheck("19200",false, 19200),
                new NameCheck("38400",false, 38400),
                new NameCheck("57600",false, 57600),
                new NameCheck("115200",false, 115200)
            };

        /// <summary>
        /// Code 0 names the 0 - 4095 range and code 1 the 0 - 1023 range; the second is the one
        /// passed true.
        /// </summary>
        public static NameCheck[] ArrayRange = new NameCheck[2] {
                new NameCheck("0 - 4095",false, 0),
                new NameCheck("0 - 1023",true, 1)
            };

        public static NameCheck[] ArrayProtocol = new NameCheck[2] {
                new NameCheck("LLS",false,0),
                new NameCheck("ModBUS",true,1),
        };

        public static NameCheck[] ArrayProtocolLswl = new NameCheck[2] {
                new NameCheck("TK-Air Open",true,0),
                new NameCheck("TK-Air",false,1)
        };

        /// <summary>
        /// Four serial frame formats coded 0 to 3; ArrayFormatModbus below keeps only the first
        /// two, with the same codes.
        /// </summary>
        public static NameCheck[] ArrayFormatModbus_1_60 = new NameCheck[4] {
            new NameCheck("8N1",true,0),
            new NameCheck("8N2",false,1),
            new NameCheck("8E1",false,2),
            new NameCheck("8E2",false,3)
        };

        public static NameCheck[] ArrayFormatModbus = new NameCheck[2] {
            new NameCheck("8N1",true,0),
            new NameCheck("8N2",false,1)
        };

        public static NameCheck[] ArrayTypeAveraging = new NameCheck[2] {
            new NameCheck(Resources.Strings.AGResources.StringMovingAverage,false,0),
            new NameCheck(Resources.Strings.AGResources.StringExponential,true,1)
        };

        public static NameCheck[] ArrayFormatIndications = new NameCheck[3] {
            new NameCheck(Resources.Strings.AGResources.StringNominalUnits, false, 0),
            new NameCheck(Resources.Strings.AGResources.StringVolumeInLitres,true,1),
            new NameCheck(Resources.Strings.AGResources.StringVolumeInPr,false,2)
        };

        public static NameCheck[] ArrayTypeOutputSignal = new NameCheck[4] {
            new NameCheck(Resources.Strings.AGResources.StringFrequency,false,0),
            new NameCheck(Resources.Strings.AGResources.StringPWM,true,1),
            new NameCheck(Resources.Strings.AGResources.StringPeriodicCounter,false,2),
            new NameCheck(Resources.Strings.AGResources.StringAutoCalibration,false,3),
        };

        public static NameCheck[] ArrayValueTableTare = new NameCheck[2] {
            new NameCheck(Resources.Strings.AGResources.StringAdc,true,0),
            new NameCheck(Resources.Strings.AGResources.StringFrequency,false,1),
        };

		/// <summary>
		/// Declared without a size, so its length comes from the two initializers.
		/// </summary>
		public static NameCheck[] ArrayYesNo = new NameCheck[]
		{
			new NameCheck(Resources.Strings.AGResources.StringNo, true, 0),
            new NameCheck(Resources.Strings.AGResources.StringYes, false, 1)
		};

        /// <summary>
        /// Names here and in ArrayTemperatureCompensation are fixed English literals and do not
        /// follow the resource culture.
        /// </summary>
        public static NameCheck[] ArrayBtPower = new NameCheck[]
        {
            new NameCheck("Turn off bluetooth", false, 0),
            new NameCheck("Turn on bluetooth", true, 1)
        };

        public static NameCheck[] ArrayTemperatureCompensation = new NameCheck[]
        {
            new NameCheck("Disable temperature compensation", false, 0),
            new NameCheck("Enable temperature compensation", true, 1)
		};

		public static NameCheck[] ArrayModeAutoIssue = new NameCheck[]
		{
			new NameCheck(Resources.Strings.AGResources.StringDisabled, true, 0),
			new NameCheck(Resources.Strings.AGResources.StringHexMode, false, 1),
			new NameCheck(Resources.Strings.AGResources.StringAsciiMode, false, 2)
		};

        /// <summary>
        /// Tags are the indexes of the device lists: all, fuel level, tilt angle, markers, receivers.
        /// </summary>
        public static NameCheck[] ArrayTypeDevices = new NameCheck[5] {
                new NameCheck(Resources.Strings.AGResources.StringAllDevices, true, 0),
                new NameCheck(Resources.Strings.AGResources.StringFuelLevelSensors, false, 1),
                new NameCheck(Resources.Strings.AGResources.StringTiltAngleSensors, false, 2),
                new NameCheck(Resources.Strings.AGResources.StringWirelessTag, false, 3),
                new NameCheck(Resources.Strings.AGResources.StringReceivers, false, 4)
            };

        /// <summary>
        /// Codes equal the percentage shown, 25 to 100 in steps of 25.
        /// </summary>
        public static NameCheck[] ArraySignalStrength = new NameCheck[4] {
                new NameCheck("25%", false, 25),
                new NameCheck("50%", true, 50),
                new NameCheck("75%", false, 75),
                new NameCheck("100%", false, 100)
            };
    }
}
