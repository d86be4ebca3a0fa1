// Stand-in for a sensor's microcontroller behind an ST25DV tag: keeps its record in the tag memory and answers the 0x92-framed mailbox packets from its own state.
using System.Security.Cryptography;
using System.Text;
using PrineraConsts;

namespace SimulatedNfcTag;

/// <summary>
/// A wireless sensor seen through its NFC tag. It keeps its record (firmware, serial, mode,
/// connectable) at the start of the tag's user memory and answers the phone's mailbox packets:
/// password check (0xF5), parameter write (0xF4), configuration request (0xFB), reset hash
/// (0xF1) and reset (0xF0). Requests are [length LE, time ×4, 0x82, command, payload, CRC];
/// answers are [length LE, 0x92, command, payload, CRC].
/// </summary>
public sealed class SimulatedNfcSensor
{
    /// <summary>The password a sensor takes while none has been set.</summary>
    public const string DefaultPassword = "testtest";

    // Record ids, as the firmware writes them
    const byte ID_FIRMWARE = 0x01;
    const byte ID_DEV_ID = 0x02;
    const byte ID_STATE_SENSOR = 0x03;
    const byte ID_CONNECTABLE = 0x04;
    const byte RECORD_VERSION = 1;

    const byte MODULE = 0x82;
    const byte ANSWER = 0x92;
    const byte CMD_RESET_PASSWORD = 0xF0;
    const byte CMD_GET_HASH = 0xF1;
    const byte CMD_WRITE_PARAM = 0xF4;
    const byte CMD_CHECK_PASS = 0xF5;
    const byte CMD_CONFIG_REQUEST = 0xFB;

    readonly SimulatedSt25dvTag _tag;
    readonly object _lock = new();
    StatusWirelessSensor _mode;
    bool? _connectable;

    /// <param name="connectable">Reported in the record by firmware that tells it; null for firmware that does not.</param>
    /// <param name="password">The password set earlier; null while none is set.</param>
    public SimulatedNfcSensor(SimulatedSt25dvTag tag, uint serial, string firmware, StatusWirelessSensor mode, bool? connectable = null,
        string? password = null)
    {
        _tag = tag;
        Password = password;
        Serial = serial;
        Firmware = firmware;
        _mode = mode;
        _connectable = connectable;
        WriteRecord();
        tag.Host = Answer;
        tag.SetMailboxEnabled(true);
    }

    public uint Serial { get; }

    public string Firmware { get; }

    /// <summary>Null while unset: the sensor then takes DefaultPassword.</summary>
    public string? Password { get; private set; }

    public StatusWirelessSensor Mode
    {
        get { lock (_lock) return _mode; }
    }

    /// <summary>The reset hash last given, and the reset codes received since.</summary>
    public byte[]? LastHash { get; private set; }

    public IReadOnlyList<byte[]> ResetCodes => _resetCodes;
    readonly List<byte[]> _resetCodes = new();

    /// <summary>
    /// Bytes 0-3 the NDEF capability container, 4-5 the record length up to and including its
    /// CRC, 6 the record version, then id-tagged fields, and a CRC-8 (1-Wire, seed 0xFF) over all
    /// bytes before it.
    /// </summary>
    void WriteRecord()
    {
        var r = new List<byte> { 0xE1, 0x40, (byte)(_tag.MemorySize / 8), 0x00, 0, 0, RECORD_VERSION };
        var fw = new byte[16];
        Encoding.ASCII.GetBytes(Firmware, 0, Math.Min(Firmware.Length, 16), fw, 0);
        r.Add(ID_FIRMWARE);
        r.AddRange(fw);
        r.Add(ID_DEV_ID);
        r.AddRange(BitConverter.GetBytes(Serial));
        r.Add(ID_STATE_SENSOR);
        r.Add((byte)_mode);
        if (_connectable is bool connectable)
        {
            r.Add(ID_CONNECTABLE);
            r.Add(connectable ? (byte)0 : (byte)1);
        }
        int length = r.Count + 1;
        r[4] = (byte)length;
        r[5] = (byte)(length >> 8);
        r.Add(PRINERAConfigConst.CRC_1wire(0xFF, r, 0, r.Count));
        _tag.WriteMemory(0, r.ToArray());
    }

    byte[]? Answer(byte[] request)
    {
        if (request.Length < 9)
            return null;
        int length = request[0] | request[1] << 8;
        if (length != request.Length || request[6] != MODULE ||
            request[length - 1] != PRINERAConfigConst.CRC_1wire(request, 0, length - 1))
            return null;
        lock (_lock)
        {
            byte command = request[7];
            var payload = request.AsSpan(8, length - 9).ToArray();
            switch (command)
            {
                case CMD_CHECK_PASS when payload.Length >= 8:
                    return Packet(command, CheckPass(payload));
                case CMD_WRITE_PARAM when payload.Length >= 8:
                    return Packet(command, WriteParam(payload));
                case CMD_CONFIG_REQUEST:
                    return Packet(command, Fields(payload));
                case CMD_GET_HASH when payload.Length == 0:
                    LastHash = Hash();
                    return Packet(command, LastHash);
                case CMD_RESET_PASSWORD when payload.Length == 16:
                    // The code that matches a hash comes from the maker's support; this sensor
                    // knows no rule for it and refuses every code.
                    _resetCodes.Add(payload);
                    return Packet(command, new[] { (byte)ELoaderCmd.lcVerifyErr });
                default:
                    return Packet(command, new[] { (byte)ELoaderCmd.lcCmdErr });
            }
        }
    }

    static byte[] Packet(byte command, byte[] payload)
    {
        int length = payload.Length + 5;
        var p = new byte[length];
        p[0] = (byte)length;
        p[1] = (byte)(length >> 8);
        p[2] = ANSWER;
        p[3] = command;
        payload.CopyTo(p, 4);
        p[length - 1] = PRINERAConfigConst.CRC_1wire(p, 0, length - 1);
        return p;
    }

    bool PasswordMatches(byte[] payload) =>
        payload.AsSpan(0, 8).SequenceEqual(Encoding.UTF8.GetBytes(Password ?? DefaultPassword));

    /// <summary>
    /// The password field (code and the 8 bytes) comes back only when the password is right; the
    /// mode always does.
    /// </summary>
    byte[] CheckPass(byte[] payload)
    {
        var answer = new List<byte>();
        if (PasswordMatches(payload))
        {
            answer.Add((byte)EParamCommonRespons.BluetoothPassword);
            answer.AddRange(payload.AsSpan(0, 8).ToArray());
        }
        answer.Add((byte)EParamCommonWrite.GetSetAirMode);
        answer.Add((byte)_mode);
        return answer.ToArray();
    }

    /// <summary>
    /// Takes the fields it keeps (password, mode) and echoes each one taken; a wrong password
    /// takes none. An unknown field ends the walk.
    /// </summary>
    byte[] WriteParam(byte[] payload)
    {
        var echo = new List<byte>();
        if (!PasswordMatches(payload))
            return echo.ToArray();
        string? newPassword = null;
        StatusWirelessSensor? newMode = null;
        int i = 8;
        while (i < payload.Length)
        {
            byte code = payload[i];
            if (code == (byte)EParamCommonWrite.GetSetPass && i + 9 <= payload.Length)
            {
                newPassword = Encoding.UTF8.GetString(payload, i + 1, 8);
                echo.AddRange(payload.AsSpan(i, 9).ToArray());
                i += 9;
            }
            else if (code == (byte)EParamCommonWrite.GetSetAirMode && i + 2 <= payload.Length)
            {
                newMode = (StatusWirelessSensor)payload[i + 1];
                echo.AddRange(payload.AsSpan(i, 2).ToArray());
                i += 2;
            }
            else
            {
                break;
            }
        }
        if (newPassword != null)
            Password = newPassword;
        if (newMode is StatusWirelessSensor mode && mode != _mode)
        {
            _mode = mode;
            WriteRecord();
        }
        return echo.ToArray();
    }

    /// <summary>The fields asked for, of those it has: mode, serial, firmware version.</summary>
    byte[] Fields(byte[] codes)
    {
        var answer = new List<byte>();
        foreach (byte code in codes)
        {
            if (code == (byte)EParamCommonWrite.GetSetAirMode)
            {
                answer.Add(code);
                answer.Add((byte)_mode);
            }
            else if (code == (byte)EParamCommonRespons.GetSerial)
            {
                answer.Add(code);
                answer.AddRange(BitConverter.GetBytes(Serial));
            }
            else if (code == (byte)EParamCommonRespons.VersoinFW)
            {
                var fw = new byte[16];
                Encoding.ASCII.GetBytes(Firmware, 0, Math.Min(Firmware.Length, 16), fw, 0);
                answer.Add(code);
                answer.AddRange(fw);
            }
        }
        return answer.ToArray();
    }

    /// <summary>16 bytes from the sensor's state: tag UID, serial, password and mode.</summary>
    byte[] Hash()
    {
        var state = new List<byte>(_tag.Uid);
        state.AddRange(BitConverter.GetBytes(Serial));
        state.AddRange(Encoding.UTF8.GetBytes(Password ?? DefaultPassword));
        state.Add((byte)_mode);
        return SHA256.HashData(state.ToArray()).AsSpan(0, 16).ToArray();
    }
}
