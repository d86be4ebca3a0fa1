using System.Text;

namespace MauiLibraryNfc.St25Sdk.Utils;

/// <summary>
/// Byte and array helpers used by the command, register and NDEF classes.
/// </summary>
public static class Helper
{
    /// <summary>
    /// Copy truncated or zero-padded to newLength.
    /// </summary>
    public static byte[] ArraysCopyOf(this byte[] original, int newLength)
    {
        byte[] copy = new byte[newLength];
        Array.Copy(original, 0, copy, 0, Math.Min(original.Length, newLength));
        return copy;
    }

    /// <summary>
    /// Copy of the bytes from index from (inclusive) to index to (exclusive).
    /// </summary>
    public static byte[] ArraysCopyOfRange(this byte[] original, int from, int to)
    {
        byte[] copy = new byte[to - from];
        Array.Copy(original, from, copy, 0, Math.Min(original.Length - from, copy.Length));
        return copy;
    }

    public static void ArraysFill(byte[] array, byte value)
    {
        Array.Fill(array, value);
    }

    public static int ConvertByteToUnsignedInt(this byte value)
    {
        return value & 0xFF;
    }

    /// <summary>
    /// Hex digits separated by spaces; null gives an empty string.
    /// </summary>
    public static string ConvertHexByteArrayToString(byte[] data)
    {
        if (data == null) return string.Empty;
        StringBuilder sb = new StringBuilder(data.Length * 3);
        foreach (byte b in data)
        {
            if (sb.Length > 0) sb.Append(' ');
            sb.Append(b.ToString("X2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Two bytes, high byte first: 0x0102 gives {0x01, 0x02}.
    /// </summary>
    public static byte[] ConvertIntTo2BytesHexaFormat(int value)
    {
        return new byte[] { (byte)((value >> 8) & 0xFF), (byte)(value & 0xFF) };
    }

    public static int DivisionRoundedUp(int value, int divider)
    {
        return (value + divider - 1) / divider;
    }

    public static int GetHashCode(object[] values)
    {
        if (values == null) return 0;
        int result = 1;
        foreach (object value in values)
        {
            result = 31 * result + (value?.GetHashCode() ?? 0);
        }
        return result;
    }

    public static int GetHashCode(byte[] values)
    {
        if (values == null) return 0;
        int result = 1;
        foreach (byte value in values)
        {
            result = 31 * result + value;
        }
        return result;
    }

    public static int NumberOfTrailingZeros(int value)
    {
        return value == 0 ? 32 : System.Numerics.BitOperations.TrailingZeroCount(value);
    }

    /// <summary>
    /// New array with the bytes in reverse order; the argument is left unchanged.
    /// </summary>
    public static byte[] ReverseByteArray(this byte[] array)
    {
        byte[] reversed = (byte[])array.Clone();
        Array.Reverse(reversed);
        return reversed;
    }

    /// <summary>
    /// Bytes left to read in the stream.
    /// </summary>
    public static long Available(this Stream stream)
    {
        return stream.Length - stream.Position;
    }
}
