/*
 * Reads and writes the bits selected by a mask inside an int. Example: mask 0x30 gives a shift of
 * 4, so GetValue(0x25) returns 2 and SetValue(0x25, 3) returns 0x35.
 */
namespace MauiLibraryNfc.St25Sdk.Utils;

internal class BitField
{
	private readonly int _mask;
	private readonly int _shift_count;

	public BitField(int mask)
	{
		_mask = mask;
		_shift_count = mask != 0 ? Helper.NumberOfTrailingZeros(mask) : 0;
	}

	public int GetValue(int holder)
	{
		return GetRawValue(holder) >> _shift_count;
	}

	public int GetRawValue(int holder)
	{
		return holder & _mask;
	}

	public int SetValue(int holder, int value)
	{
		return (holder & ~_mask) | (((value << _shift_count) & _mask));
	}
}
