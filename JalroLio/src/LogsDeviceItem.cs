/*
 * Wraps one raw device log record. The constructor decodes its timestamp and command byte into
 * display strings. ParseParam reads the bytes from offset 6 as a list of tagged parameter values,
 * while ParseFW reads the same bytes as a zero-terminated firmware version string. Each value
 * becomes a LogsDeviceItemParam whose description starts as the decoded text. The isLswl flag
 * given at construction only changes which table ParseParam uses for the protocol tag.
 */
using PrineraConsts;
using static JalroLio.PRINERAStringConst;

namespace JalroLio;

public class LogsDeviceItem
{
	/// <summary>
	/// The record must hold at least 5 bytes for the constructor, and at least 22 bytes for ParseFW
	/// unless a zero byte comes earlier.
	/// </summary>
	internal byte[] arrayLogs;
	public DateTime dtFix;
	public byte command;
	public string dtStrFix { get; set; }
	public string strCommand { get; set; }
	private bool _isLswl;

	internal LogsDeviceItem(byte[] arrayLogs, bool isLswl)
	{
		this.arrayLogs = arrayLogs;
		// Bytes 0 to 3 form a little-endian count of seconds from 1 January 2014; for example,
		// bytes 3C 00 00 00 give 60, which shows as 01.01.2014 00:01:00.
		long time = (arrayLogs[3] << 24) + (arrayLogs[2] << 16) + (arrayLogs[1] << 8) + arrayLogs[0];
		dtFix = new DateTime(2014, 1, 1, 0, 0, 0);
		dtFix += TimeSpan.FromSeconds(time);

		dtStrFix = dtFix.ToString("dd.MM.yyyy HH:mm:ss");

		command = arrayLogs[4];
		// The command is shown as two uppercase hex digits, so 0x0A becomes "0A".
		strCommand = command.ToString("X2");

		_isLswl = isLswl;
	}

		/// <summary>
		/// Walks tag-value pairs starting at byte 6. Each tag sets how many payload bytes follow,
		/// and ptr moves past the tag plus its payload. The walk stops at the array end, at a 0xFF
		/// tag, or once ptr reaches 31. If a payload runs past the array end, the index or
		/// BitConverter call throws.
		/// </summary>
		public LogsDeviceItemParam[] ParseParam()
		{
			int ptr = 6;

			List<LogsDeviceItemParam> retList = new List<LogsDeviceItemParam>();

			// The 0xFF check comes after the length check, so a record ending exactly at a tag
			// boundary does not read out of range.
			while (ptr < arrayLogs.Length && arrayLogs[ptr] != 0xFF && ptr < 31)
			{
				string strValue;


				switch (arrayLogs[ptr])
				{
					case DeviceBaseParam.IdParamSerial: //0x00
						strValue = arrayLogs[ptr + 1].ToString();
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 2;
						break;

					case DeviceBaseParam.IdProtocol:    //0x01
						// The same byte is looked up in a different table depending on the isLswl
						// flag set at construction.
						strValue = SearchByTag(_isLswl ? ArrayProtocolLswl : ArrayFormatModbus_1_60, arrayLogs[ptr + 1]);
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 2;
						break;

					case DeviceBaseParam.IdBaudrate://0x23
						strValue = SearchByTag(ArrayRange, arrayLogs[ptr + 1]);
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 2;
						break;

					// This tag carries 6 payload bytes that are skipped and not shown, so its
					// value text is empty.
					case DeviceBaseParam.IdSetStatic:   //0x21
						strValue = string.Empty;
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 7;
						break;

					case DeviceBaseParam.IdDensity:     //0x02
						// BitConverter reads in the machine's byte order, which on little-endian
						// hosts matches the manual byte assembly used by other cases.
						strValue = BitConverter.ToUInt32(arrayLogs, ptr + 1).ToString();
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 5;
						break;

					case DeviceBaseParam.IdTemperature: //0x03
						strValue = BitConverter.ToUInt32(arrayLogs, ptr + 1).ToString();
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 5;
						break;

					case DeviceBaseParam.IdPressure:    //0x04
						strValue = BitConverter.ToUInt32(arrayLogs, ptr + 1).ToString();
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 5;
						break;

					case DeviceBaseParam.IdElectronicAveraging:     //0x05
						strValue = BitConverter.ToUInt16(arrayLogs, ptr + 1).ToString();
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 3;
						break;

					case DeviceBaseParam.IdValueFilter: //0x06
						strValue = BitConverter.ToUInt32(arrayLogs, ptr + 1).ToString();
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 5;
						break;

					case DeviceBaseParam.IdTypeAveraging:   //0x0E
						strValue = SearchByTag(ArrayTypeAveraging, arrayLogs[ptr + 1]);
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 2;
						break;

					case DeviceBaseParam.IdBtPower:	//23
						strValue = SearchByTag(ArrayBtPower, arrayLogs[ptr + 1]);
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 2;
						break;

					case DeviceBaseParam.IdTemperatureCompensation: //24
						strValue = SearchByTag(ArrayTemperatureCompensation, arrayLogs[ptr + 1]);
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 2;
						break;

					case DeviceBaseParam.IdAdditionalSetting1:  //0x10
						strValue = BitConverter.ToUInt16(arrayLogs, ptr + 1).ToString();
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 3;
						break;

					case DeviceBaseParam.IdAdditionalSetting2://0x11
						strValue = BitConverter.ToUInt16(arrayLogs, ptr + 1).ToString();
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 3;
						break;

					case DeviceBaseParam.IdManalTransmissionData:	//0x22 34
						strValue = SearchByTag(ArrayTypeOutputSignal, arrayLogs[ptr + 1]);
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 2;
						break;

					// A bare tag with no payload, so ptr moves past the tag byte only.
					case DeviceBaseParam.IdSaveParams:  //0x12
						strValue = string.Empty;
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 1;
						break;

					// The payload is a 3-byte little-endian interval followed by a mode byte; for
					// example, 2C 01 00 and a mode that is not Off give the mode text followed by
					// " 300".
					case DeviceBaseParam.IdModeAutoIssue:    //0x29
						byte mode = arrayLogs[ptr + 4];
						strValue = SearchByTag(ArrayModeAutoIssue, mode);
						int interval = (arrayLogs[ptr + 3] << 16) + (arrayLogs[ptr + 2] << 8) + arrayLogs[ptr + 1];
						if (mode != (byte)ModeAutoIssue.Off)
							strValue += " " + interval.ToString();
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 5;
						break;

					case DeviceBaseParam.IdSetSerialNumber: //0x2E
						// The payload holds two little-endian 16-bit halves, printed high half
						// first; for example, 01 00 02 00 gives "2-1".
						ushort low = (ushort)((arrayLogs[ptr + 2] << 8) + arrayLogs[ptr + 1]);
						ushort high = (ushort)((arrayLogs[ptr + 4] << 8) + arrayLogs[ptr + 3]);
						strValue = high.ToString() + "-" + low.ToString();
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 5;
						break;

					case 0x2F:
						strValue = string.Empty;
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 1;
						break;

					case DeviceBaseParam.IdParamsSendingAdvertising://0x30
						// Bit 0 of the payload selects the PIN text and bit 1 the format text;
						// each bool is turned into 0 or 1 to use as a table tag.
						bool isPinActiv = ((arrayLogs[ptr + 1] & 0x01) == 0x01);
						bool isFormatAdv = ((arrayLogs[ptr + 1] & 0x02) == 0x02);
						strValue = Resources.Strings.AGResources.StringPINActivation + " - " +
							SearchByTag(ArrayYesNo, Convert.ToInt32(isPinActiv));
						strValue += ", " + Resources.Strings.AGResources.StringDataFormat + " - " +
							SearchByTag(ArrayFormatAdvertising, Convert.ToInt32(isFormatAdv));

						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 2;
						break;

					case DeviceBaseParam.IdParamsSendingAdvertising2://0x35
						strValue = arrayLogs[ptr + 1].ToString();
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 2;
						break;

					case DeviceBaseParam.IdPeriodicSendingAdvertising: //0x36
						strValue = ((ushort)((arrayLogs[ptr + 2] << 8) + arrayLogs[ptr + 1])).ToString();
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 3;
						break;

					case DeviceBaseParam.IdTimePeriodSendingAdvertising:	//0x37
						strValue = ((ushort)((arrayLogs[ptr + 2] << 8) + arrayLogs[ptr + 1])).ToString();
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 3;
						break;

					case DeviceBaseParam.IdMode: //0x3A
						// Any nonzero byte reads as yes.
						strValue = Convert.ToBoolean(arrayLogs[ptr + 1]) ? Resources.Strings.AGResources.StringYes : Resources.Strings.AGResources.StringNo;
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 2;
						break;


					case DeviceBaseParam.IdFormatIndications: //0x1A
						strValue = SearchByTag(ArrayFormatIndications, arrayLogs[ptr + 1]);
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 2;
						break;

					case DeviceBaseParam.IdConstantError:   //0x2A
						strValue = BitConverter.ToUInt32(arrayLogs, ptr + 1).ToString();
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 5;
						break;

					case DeviceBaseParam.IdVleocityError:	//0x2B
						strValue = BitConverter.ToUInt32(arrayLogs, ptr + 1).ToString();
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 5;
						break;

					// A 7-byte payload, formatted by the shared Bluetooth ID helper.
					case DeviceBaseParam.IdIdBt:    //0x2C
						strValue = PrineraConsts.DeviceBaseParam.GetStringBtId(arrayLogs, ptr + 1);
						retList.Add(new LogsDeviceItemParam(arrayLogs[ptr], strValue));
						ptr += 8;
						break;

					default:
						// An unknown tag has no known length, so the pointer jumps past the end
						// and parsing stops, keeping the values found so far.
						ptr += arrayLogs.Length;
						break;
				}
			}

			return [.. retList];
		}

		/// <summary>
		/// Reads UTF-8 text from byte 6 up to the first zero byte, or at most 16 bytes (indexes 6
		/// to 21); if byte 6 is zero, verFW stays null.
		/// </summary>
		public LogsDeviceItemParamFW ParseFW()
		{
			LogsDeviceItemParamFW logsDeviceItemParamFW = new LogsDeviceItemParamFW();

			int end = 6;
			while (end < 22 && arrayLogs[end] != 0)
				end++;

			if (end > 6)
				logsDeviceItemParamFW.verFW = System.Text.Encoding.UTF8.GetString(arrayLogs, 6, end - 6);

			return logsDeviceItemParamFW;
		}
}

/// <summary>
/// One parsed log parameter: the raw tag, its value text, and a display description that callers
/// may rewrite.
/// </summary>
public class LogsDeviceItemParam
{
	public byte type;

	public string newValue;

	/// <summary>
	/// This constructor leaves type at 0 and newValue null.
	/// </summary>
	public LogsDeviceItemParam(string strDescription)
	{
		this.strDescription = strDescription;
	}

	internal LogsDeviceItemParam(byte type, string newValue)
	{
		this.type = type;
		this.newValue = newValue;

		// The description starts as the bare value until a caller relabels it.
		this.strDescription = newValue;
	}

	public void EditDescriptionAndAddValue(string description)
	{
		// The description text comes first, so "Density" with newValue "1000" gives "Density
		// 1000"; calling it twice replaces the text rather than adding to it.
		strDescription = string.Format("{0} {1}", description, newValue);
	}

	public void EditDescription(string description)
	{
		strDescription = description;
	}

	public string strDescription { get; set; }

	public override string ToString()
	{
		return strDescription;
	}
}

/// <summary>
/// verFW is null when ParseFW finds no version text.
/// </summary>
public class LogsDeviceItemParamFW
{
	public string verFW;
}
