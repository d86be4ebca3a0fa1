/*
 * One marker entry held by a receiver, keyed by a serial number or a group number. Bit 0x04 of
 * Status marks a group, and bit 0x02 marks that the output is activated. ToString and
 * ParseFromString convert an entry to and from a three-field semicolon line in the column order
 * given by GetHeaderStringCsv. Equality and hashing use only SerialNumberOrGroupNum.
 */
using PrineraConsts;
using static JalroLio.PRINERAStringConst;
using static PrineraConsts.PRINERAConfigConst;

namespace JalroLio;

public class MarkerItemInReceiver : BaseItemInReceiver
{
	public int PollingTime;
	public byte Status;

	/// <summary>
	/// Holds a group number when IsGroup is set, otherwise a device serial number.
	/// </summary>
	public int SerialNumberOrGroupNum;

	public bool IsGroup
	{
		get => (Status & 0x04) == 0x04;
		private set
		{
			if (value)
				Status |= 0x04;
			else
				Status &= unchecked((byte)~0x04);
		}
	}

	public string SerialNumberOrGroup
	{
		get
		{
			// Groups print as plain numbers, while serials are zero-padded to 7 digits, so 123
			// becomes "0000123".
			if (IsGroup)
				return SerialNumberOrGroupNum.ToString();
			else
				return string.Format("{0:d7}", SerialNumberOrGroupNum);
		}
	}

	public string TypeSerialNumberOrGroup
	{
		get
		{
			if (IsGroup)
				return Resources.Strings.AGResources.StringGroup;
			else
				return Resources.Strings.AGResources.StringMarkerID;
		}
	}

	public bool ActivatingOutput
	{
		get => (Status & 0x02) == 0x02;
		set
		{
			if (value)
				Status |= 0x02;
			else
				Status &= unchecked((byte)~0x02);
		}
	}

	public MarkerItemInReceiver()
	{
		// Status 0 means the entry is not a group and its output is off.
		Init(0, 8600015, 10, 0);
	}

	public MarkerItemInReceiver(int number, int serialNumberOrGroup, int pollingTime, bool activatingOutput)
	{
		// Status is cleared first because both property setters below change only their own bit.
		Status = 0;
		ActivatingOutput = activatingOutput;
		// Any number whose prefix is not MKWL is treated as a group.
		IsGroup = TypePrefixFromSerial(serialNumberOrGroup) != TypePrefixFw.MKWL;
		Init(number, serialNumberOrGroup, pollingTime, Status);
	}

	/// <summary>
	/// Idx, PollingTime and Status are ignored, so two entries with the same number are equal even
	/// if one is a group and the other is not.
	/// </summary>
	public override bool Equals(object? obj)
	{
		return obj is MarkerItemInReceiver receiver &&
			receiver.SerialNumberOrGroupNum == SerialNumberOrGroupNum;
	}

	public override int GetHashCode()
	{
		return SerialNumberOrGroupNum;
	}

	/// <summary>
	/// Takes the raw status byte as stored, without deriving the group bit from the number.
	/// </summary>
	internal MarkerItemInReceiver(int number, int serialNumberOrGroup, int pollingTime, byte status)
	{
		Init(number, serialNumberOrGroup, pollingTime, status);
	}

	private void Init(int number, int serialNumberOrGroup, int pollingTime, byte status)
	{
		Idx = number;
		SerialNumberOrGroupNum = serialNumberOrGroup;
		PollingTime = pollingTime;
		Status = status;
	}

	public override string ToString()
	{
		// Writes the number, 0 or 1 for the output state, and the polling time; for example,
		// output on with time 120 gives "…;1;120".
		return string.Format("{0:d};{1:d};{2:d}",
			SerialNumberOrGroupNum, Convert.ToInt32(ActivatingOutput), PollingTime);
	}

	public static string GetHeaderStringCsv()
	{
		return "S/N or group;Output state (0-off, 1-on);Output active time (0..600 s)";
	}

	/// <summary>
	/// Expects exactly three fields; int.Parse throws a FormatException on non-numeric text, and
	/// the ArgumentException checks below reject values out of range.
	/// </summary>
	public static MarkerItemInReceiver ParseFromString(int idx, string itemString)
	{
		string[] stringFields = itemString.Split(';');
		if (stringFields.Length == 3)
		{
			int serNumberOrGroup = int.Parse(stringFields[0]);
			// A number that is not an MKWL serial must be a group from 1 to 25.
			if (TypePrefixFromSerial(serNumberOrGroup) != TypePrefixFw.MKWL &&
				(serNumberOrGroup < 1 || serNumberOrGroup > 25))
				throw new ArgumentException(Resources.Strings.AGResources.StringInvalidSerialNumberOrGroup);

			bool activeState = Convert.ToBoolean(int.Parse(stringFields[1]));

			int activeStateTime = int.Parse(stringFields[2]);
			if (activeStateTime < 0 || activeStateTime > 600)
				throw new ArgumentException(Resources.Strings.AGResources.StringInvalidActiveStateTime);

			return new MarkerItemInReceiver(idx, serNumberOrGroup, activeStateTime, activeState);
		}
		else
			throw new ArgumentException(Resources.Strings.AGResources.StringLengthItemError);
	}

	/// <summary>
	/// Only non-group entries are compared, so a group with the same number does not count; a null
	/// list gives false.
	/// </summary>
	public static bool ContainsInList(IList<MarkerItemInReceiver> list, int serialNumber)
	{
		if (list != null)
		{
			for (int index = 0; index < list.Count; index++)
			{
				var item = list[index];
				if (!item.IsGroup && item.SerialNumberOrGroupNum == serialNumber)
					return true;
			}
		}
		return false;
	}
}
