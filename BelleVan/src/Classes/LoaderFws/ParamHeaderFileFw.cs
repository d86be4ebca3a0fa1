/*
 * Parses a stored firmware file name into its header fields. It splits the name on '_' and reads
 * the last four parts from the end, so underscores inside the leading version are kept. The
 * version string then gives the firmware prefix, number and device type through DeviceBaseParam.
 */
using FrimwareTools.Server;
using System.Globalization;

namespace BelleVan.Classes.LoaderFws
{
    /// <summary>
    /// The header of a stored firmware image, read back from the file name that
    /// FirmwareStoreItem.SaveToFile writes: "{VersionFw}_{TypeVersion}_{LenghtFw}_{CrcFw}_{TimeT}".
    /// Any other name throws a FormatException.
    /// </summary>
    internal class ParamHeaderFileFw
    {
        internal string VersionFw { get; private set; }
        internal TypeVersionFw TypeVersion { get; private set; }
        internal int LenghtFw { get; private set; }
        internal uint CrcFw { get; private set; }
        internal uint TimeT { get; private set; }

        internal PrineraConsts.TypePrefixFw PrefixFW { get; private set; }
        internal int NumberFW { get; private set; }
        internal string TypeDevice { get; private set; }

        internal ParamHeaderFileFw(string fileNameWithoutExt)
        {
            // Example: "AB_12_Beta_2048_77_99" splits into six parts, so n - 4 = 2. parts[2] is
            // the type Beta, 2048 the length, 77 the CRC, 99 the time, and the version is "AB_12".
            string[] parts = fileNameWithoutExt.Split('_');
            int n = parts.Length;
            // The version comes first and is the only field that could hold '_' itself.
            if (n < 5 || !Enum.TryParse(parts[n - 4], false, out TypeVersionFw typeVersion) || !Enum.IsDefined(typeVersion)
                || !int.TryParse(parts[n - 3], NumberStyles.None, CultureInfo.InvariantCulture, out int lenghtFw)
                || !uint.TryParse(parts[n - 2], NumberStyles.None, CultureInfo.InvariantCulture, out uint crcFw)
                || !uint.TryParse(parts[n - 1], NumberStyles.None, CultureInfo.InvariantCulture, out uint timeT))
            {
                // Enum.IsDefined rejects numeric text that Enum.TryParse accepts.
                // NumberStyles.None rejects signs, spaces and group separators, so "-5" or " 5"
                // end up here.
                throw new FormatException($"Not a firmware store file name: {fileNameWithoutExt}");
            }

            // Rejoins parts 0 through n - 5 with '_'. With exactly five parts the version is
            // parts[0] alone.
            VersionFw = string.Join("_", parts, 0, n - 4);
            TypeVersion = typeVersion;
            LenghtFw = lenghtFw;
            CrcFw = crcFw;
            TimeT = timeT;

            // The prefix is parsed first because the device type is looked up from it rather than
            // from the string.
            PrefixFW = PrineraConsts.DeviceBaseParam.GetPrefixFwFromStr(VersionFw);
            NumberFW = PrineraConsts.DeviceBaseParam.GetNumberFWFromStr(VersionFw);
            TypeDevice = PrineraConsts.DeviceBaseParam.TypeDeviceFromPrefix(PrefixFW);
        }
    }
}
