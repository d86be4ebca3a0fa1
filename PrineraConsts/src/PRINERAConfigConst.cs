using System;
using System.Collections.Generic;
using System.Text;

namespace PrineraConsts;

/// <summary>
/// Shared protocol helpers: the 1-Wire CRC of every packet, the operation time stamp, the device
/// family and name taken from a serial number, and the limits of the settings pages.
/// </summary>
public static class PRINERAConfigConst
{
    // Serials of sensors and receivers have 8 digits: 1F xxxxxx, F = family (see TypePrefixFromSerial).
    // Markers have 7 digits.
    public const int SerialSensorBase = 10000000;
    public const int SerialFamilyRange = 1000000;
    public const int SerialMarkerMin = 1000000;

    public const int AdressMin = 1;
    public const int AdressMax = 254;
    public const ushort AveragingTimeDiscrete_Min = 1;
    public const ushort AveragingTimeDiscrete_Max = 255;
    public const ushort AveragingTimeContinious_Min = 1;
    public const ushort AveragingTimeContinious_Max = 30;
    public const int AutoIssueMin = 1;
    public const int AutoIssueMax = 255;
    public const int RangeMin = 0;
    public const int RangeMax = 4095;
    public const int FrequencyWorkMin = 30;
    public const int FrequencyWorkMax = 5000;

    private static readonly DateTime _timeBase = new DateTime(2014, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Dallas/Maxim 1-Wire CRC-8 (polynomial x^8+x^5+x^4+1, reflected 0x8C) over count bytes from offset.
    /// </summary>
    public static byte CRC_1wire(IList<byte> buff, int offset, int count) => CRC_1wire(0, buff, offset, count);

    public static byte CRC_1wire(byte seed, IList<byte> buff, int offset, int count)
    {
        byte crc = seed;
        for (int i = offset; i < offset + count; i++)
        {
            crc ^= buff[i];
            for (int bit = 0; bit < 8; bit++)
                crc = (crc & 0x01) != 0 ? (byte)((crc >> 1) ^ 0x8C) : (byte)(crc >> 1);
        }
        return crc;
    }

    /// <summary>
    /// Operation start time put into requests: seconds since 01.01.2014 UTC, the time base of the
    /// device logs.
    /// </summary>
    public static uint GetTimeSpan() => (uint)(DateTime.UtcNow - _timeBase).TotalSeconds;

    /// <summary>
    /// Device family from the serial number: 7 digits = marker; 8 digits 10xxxxxx PRINERA,
    /// 11xxxxxx AGLS, 12xxxxxx LSWL, 13xxxxxx AMWL, 14xxxxxx RDWL (others PRINERA).
    /// </summary>
    public static TypePrefixFw TypePrefixFromSerial(int serial)
    {
        if (serial < SerialSensorBase)
            return serial >= SerialMarkerMin ? TypePrefixFw.MKWL : TypePrefixFw.PRINERA;

        switch ((serial - SerialSensorBase) / SerialFamilyRange)
        {
            case 1: return TypePrefixFw.AGLS;
            case 2: return TypePrefixFw.LSWL;
            case 3: return TypePrefixFw.AMWL;
            case 4: return TypePrefixFw.RDWL;
            default: return TypePrefixFw.PRINERA;
        }
    }

    /// <summary>
    /// Display name of a device, also the key of its PIN and its saved settings, e.g. "LSWL 12012673".
    /// </summary>
    public static string NameDeviceFromSerial(int serial) => $"{TypePrefixFromSerial(serial)} {serial}";

    /// <summary>
    /// Scan filter on the lower-case advertised name: the name forms the advert parsers know.
    /// </summary>
    public static bool DeviceFilterName(string lowerName)
    {
        if (string.IsNullOrEmpty(lowerName)) return false;
        return lowerName.StartsWith("prinera") || "tarlb".IndexOf(lowerName[0]) >= 0;
    }

    /// <summary>
    /// True when the firmware is of the needed family and at least the needed number.
    /// </summary>
    public static bool CheckFW(TypePrefixFw prefixFW, int numberFW, TypePrefixFw needPrefixFW, int needNumberFW)
        => prefixFW == needPrefixFW && numberFW >= needNumberFW;

    /// <summary>
    /// A PIN is 4 printable ASCII characters.
    /// </summary>
    public static bool CheckPin(string pin)
    {
        if (pin == null || pin.Length != 4) return false;
        foreach (var c in pin)
            if (c <= 0x20 || c >= 0x7F) return false;
        return true;
    }

    public static string BytesToHexString(byte[] bytes)
    {
        if (bytes == null) return string.Empty;
        var sb = new StringBuilder(bytes.Length * 2);
        foreach (var b in bytes) sb.Append(b.ToString("X2"));
        return sb.ToString();
    }

    /// <summary>
    /// Reverse of BytesToHexString: two hex digits per byte; null if the text is not that.
    /// </summary>
    public static byte[] HexStringToBytes(string hex)
    {
        if (hex == null || (hex.Length % 2) != 0) return null;
        try
        {
            return Convert.FromHexString(hex);
        }
        catch (FormatException)
        {
            return null;
        }
    }
}
