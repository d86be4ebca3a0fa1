// Simulated sensor: stands in for a real sensor on the Plugin.BLE replacement's radio; it advertises and answers the wire protocol from its own state.
using System.Security.Cryptography;
using System.Text;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Simulation;
using PrineraConsts;

namespace SimulatedSensors;

/// <summary>
/// Shared part of every family: advert framing, the GATT service, request framing and the
/// requests all families answer (parameters, password, logs, firmware, restart, reset hash).
/// Parameters are kept as fields code -> value bytes, exactly as they go on the wire.
/// </summary>
public abstract class SimSensor
{
    public static readonly Guid ServiceId = Uuid(1);
    public static readonly Guid RxId = Uuid(1);
    public static readonly Guid TxId = Uuid(2);
    public static readonly Guid RxReadyId = Uuid(3);
    public static readonly Guid TxReadyId = Uuid(4);

    protected const byte CMD_READ = 0xFB;
    protected const byte CMD_CHECK_PASS = 0xF5;
    protected const byte CMD_WRITE = 0xF4;
    protected const byte CMD_READ_LOGS = 0xFA;
    protected const byte CMD_CLEAR_LOGS = 0xF2;
    protected const byte CMD_GET_HASH = 0xF1;
    protected const byte CMD_RESET_PASSWORD = 0xF0;
    protected const byte CMD_RELOAD = 0xFE;
    protected const byte OK = (byte)ELoaderCmd.lcOk;
    private const int SIZE_LOG = 32;
    private const int LOGS_PER_BLOCK = 4;
    private const int SIZE_CHUNK = 20;

    private static readonly DateTime Epoch = new(2014, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private readonly char _letter;
    private readonly object _sync = new();
    private readonly List<byte> _request = new();
    private readonly SimCharacteristic _rx;
    private readonly SimCharacteristic _rxReady;
    private bool _versionSent;
    private FwLoad _fwLoad;

    /// <summary>Field code -> value bytes, in the order the device lists them.</summary>
    protected readonly Dictionary<byte, byte[]> Fields = new();

    public SimPeripheral Peripheral { get; }
    public int Serial { get; }
    public string Password { get; set; } = "testtest";
    /// <summary>Event log records, 32 bytes each, oldest first.</summary>
    public List<byte[]> Logs { get; } = new();

    /// <summary>
    /// name: advert name without the family letter (shown as vehicle number); serial: full serial;
    /// version: e.g. "LSWL-3.12"; pin: 4 characters to encrypt the advert, or null.
    /// </summary>
    protected SimSensor(char letter, string name, int serial, string version, string pin)
    {
        _letter = letter;
        Serial = serial;
        Peripheral = new SimPeripheral(Guid.NewGuid(), letter + name);
        Set((byte)EParamCommonRespons.GetSerial, U32((uint)serial));
        Set((byte)EParamCommonRespons.VersoinFW, Text(version, 16));
        Set((byte)EParamCommonRespons.Status, U32(0));
        Set((byte)EParamCommonRespons.DevFlags, U32(0));
        Set((byte)EParamCommonRespons.Temperature, new byte[] { 21 });
        Set((byte)EParamCommonWrite.GetSetBtId, Text(name, 7));
        Set((byte)EParamCommonWrite.GetSetPin, pin != null ? Text(pin, 4) : new byte[4]);
        Set((byte)EParamCommonWrite.OptionPRINERAMonitor, new byte[] { (byte)(pin != null ? 1 : 0) });
        Set((byte)EParamCommonWrite.GetSetAirMode, new byte[] { (byte)StatusWirelessSensor.DstWork });

        var service = Peripheral.AddService(ServiceId);
        _rx = service.AddCharacteristic(RxId, false, true);
        var tx = service.AddCharacteristic(TxId, true, false);
        _rxReady = service.AddCharacteristic(RxReadyId, false, true);
        var txReady = service.AddCharacteristic(TxReadyId, true, false);
        tx.Written += chunk => { lock (_request) _request.AddRange(chunk); };
        txReady.Written += _ => OnRequestComplete();
        Peripheral.Connected += () => { lock (_sync) _versionSent = false; };
        Peripheral.Disconnected += () => { lock (_request) _request.Clear(); };
    }

    private static Guid Uuid(int n) => Guid.Parse($"0000000{n}-0000-1000-8000-00805f9b34fb");

    public string Version => Encoding.ASCII.GetString(Fields[(byte)EParamCommonRespons.VersoinFW]).TrimEnd('\0');

    /// <summary>The PIN the advert is encrypted with: set and switched on (monitor option bit 0), else null.</summary>
    public string Pin
    {
        get
        {
            byte[] pin = Fields[(byte)EParamCommonWrite.GetSetPin];
            bool on = (Fields[(byte)EParamCommonWrite.OptionPRINERAMonitor][0] & 0x01) != 0;
            return on && pin.All(b => b != 0) ? Encoding.ASCII.GetString(pin) : null;
        }
    }

    public byte[] Get(byte code) => Fields.TryGetValue(code, out var value) ? value : null;

    /// <summary>Sets a field as it goes on the wire; the advert follows at once.</summary>
    public void Set(byte code, byte[] value)
    {
        lock (_sync) Fields[code] = value;
        if (_rx != null) Advertise();
    }

    /// <summary>Puts the sensor in radio range, advertising.</summary>
    public void Place()
    {
        Advertise();
        Radio.Place(Peripheral);
    }

    #region advert

    protected virtual ushort ServiceShortUuid => 0x0003;
    /// <summary>Subtype, bits 3-4 of the info byte.</summary>
    protected virtual int Subtype => 0;
    /// <summary>Serial as it goes in bytes 2..4: t/a/r adverts carry it less 10 000 000.</summary>
    protected virtual int AdvertSerial => Serial - PRINERAConfigConst.SerialSensorBase;
    /// <summary>The 8 plain payload bytes (record bytes 5..12).</summary>
    protected abstract byte[] AdvertPayload();
    /// <summary>Bits 0-1 (stabilization) and 5-7 (hardware errors) of the info byte.</summary>
    protected virtual byte InfoFlags => 0;

    /// <summary>Encrypts the payload in place; the CRC byte 13 is set from the plain bytes.</summary>
    protected virtual void Encrypt(byte[] record, string pin)
    {
        record[13] = PRINERAConfigConst.CRC_1wire(0x54, record, 5, 8);
        GostGamma.Apply(pin, record, 5, 8);
    }

    /// <summary>
    /// Record: [0..1] service UUID, [2..4] serial, [5..12] payload, [13] CRC (seed 0x54) of the
    /// plain payload when encrypted, [14] info, [15] CRC (seed 0xFF) of bytes 2..14. The name is the stored one.
    /// </summary>
    public void Advertise()
    {
        byte[] record = new byte[16];
        record[0] = (byte)ServiceShortUuid;
        record[1] = (byte)(ServiceShortUuid >> 8);
        int serial = AdvertSerial;
        record[2] = (byte)serial;
        record[3] = (byte)(serial >> 8);
        record[4] = (byte)(serial >> 16);
        lock (_sync)
        {
            Peripheral.Name = _letter + Encoding.UTF8.GetString(Fields[(byte)EParamCommonWrite.GetSetBtId]).TrimEnd('\0');
            Array.Copy(AdvertPayload(), 0, record, 5, 8);
            record[14] = (byte)(InfoFlags | (Subtype & 0x3) << 3);
            string pin = Pin;
            if (pin != null)
            {
                record[14] |= 0x04;
                Encrypt(record, pin);
            }
        }
        record[15] = PRINERAConfigConst.CRC_1wire(0xFF, record, 2, 13);
        Peripheral.AdvertisementRecords = new[] { new AdvertisementRecord(AdvertisementRecordType.ServiceData, record) };
    }

    #endregion

    #region framing

    /// <summary>
    /// The request length is taken from bytes 0..1: the last 20-byte chunk carries stale bytes.
    /// A frame that is short, of another category or with a bad CRC is dropped, as a device does.
    /// </summary>
    private void OnRequestComplete()
    {
        byte[] frame;
        lock (_request)
        {
            frame = _request.ToArray();
            _request.Clear();
        }
        if (frame.Length < 9)
            return;
        int len = frame[0] | frame[1] << 8;
        if (len < 9 || len > frame.Length || frame[6] != 0x82 || PRINERAConfigConst.CRC_1wire(frame, 0, len - 1) != frame[len - 1])
            return;
        byte cmd = frame[7];
        byte[] data = frame[8..(len - 1)];
        byte[] payload;
        lock (_sync)
            payload = Answer(cmd, data);
        if (payload != null)
            Send(cmd, payload);
        // The reply goes out before the restart drops the link.
        if (cmd == CMD_RELOAD && payload[0] == OK)
            Task.Delay(300).ContinueWith(_ => Restart());
    }

    /// <summary>Reply: [len 2][0x92][type = cmd][payload][CRC], sent as RX_READY 1, RX chunks, RX_READY 0.</summary>
    private void Send(byte cmd, byte[] payload)
    {
        int len = payload.Length + 5;
        byte[] frame = new byte[len];
        frame[0] = (byte)len;
        frame[1] = (byte)(len >> 8);
        frame[2] = 0x92;
        frame[3] = cmd;
        payload.CopyTo(frame, 4);
        frame[len - 1] = PRINERAConfigConst.CRC_1wire(frame, 0, len - 1);
        _rxReady.Notify(new byte[] { 1 });
        for (int i = 0; i < len; i += SIZE_CHUNK)
            _rx.Notify(frame[i..Math.Min(len, i + SIZE_CHUNK)]);
        _rxReady.Notify(new byte[] { 0 });
    }

    /// <summary>Restart: the link drops and the sensor comes back in range.</summary>
    private void Restart()
    {
        Radio.Remove(Peripheral);
        Advertise();
        Radio.Place(Peripheral);
    }

    #endregion

    #region requests

    /// <summary>The reply payload to a request, or null for no reply.</summary>
    protected virtual byte[] Answer(byte cmd, byte[] data)
    {
        switch (cmd)
        {
            case CMD_READ:
                return ReadFields(data, false);
            case CMD_CHECK_PASS:
                return data.Length < 8 ? null : ReadFields(data[8..], IsPassword(data));
            case CMD_WRITE:
                return data.Length < 8 ? null : IsPassword(data) ? WriteFields(data[8..]) : Array.Empty<byte>();
            case CMD_READ_LOGS:
                return ReadLogs(data);
            case CMD_CLEAR_LOGS:
                return ClearLogs(data);
            case CMD_GET_HASH:
                return MD5.HashData(Encoding.UTF8.GetBytes($"{Serial}:{Password}"));
            case CMD_RESET_PASSWORD:
                // The rule that turns a hash into a reset code is the maker's: every code fails the check.
                return new[] { (byte)ELoaderCmd.lcVerifyErr };
            case CMD_RELOAD:
                ApplyFw();
                return new[] { OK };
            case (byte)TypeCmdOperationWithFw.InfoReleaseFw:
            case (byte)TypeCmdOperationWithFw.InfoBetaFw:
            case (byte)TypeCmdOperationWithFw.InfoAlfaFw:
                return StartFw(cmd, data);
            case (byte)TypeCmdOperationWithFw.PieceReleaseFw:
            case (byte)TypeCmdOperationWithFw.PieceBetaFw:
            case (byte)TypeCmdOperationWithFw.PieceAlfaFw:
                return PieceFw(cmd, data);
            default:
                return new[] { (byte)ELoaderCmd.lcCmdErr };
        }
    }

    private bool IsPassword(byte[] data) => data.Length >= 8 && data.AsSpan(0, 8).SequenceEqual(Text(Password, 8));

    /// <summary>
    /// Fields of the codes asked for (all fields when none is asked), the password field only
    /// after a right password. The first reply after a connect always carries the version.
    /// </summary>
    private byte[] ReadFields(byte[] codes, bool passwordOk)
    {
        var reply = new List<byte>();
        byte version = (byte)EParamCommonRespons.VersoinFW;
        if (!_versionSent && !codes.Contains(version))
            AddField(reply, version);
        _versionSent = true;
        foreach (byte code in codes.Length > 0 ? codes : Fields.Keys.ToArray())
        {
            if (code == (byte)EParamCommonRespons.BluetoothPassword)
            {
                if (passwordOk)
                {
                    reply.Add(code);
                    reply.AddRange(Text(Password, 8));
                }
            }
            else if (Fields.ContainsKey(code))
                AddField(reply, code);
        }
        return reply.ToArray();
    }

    private void AddField(List<byte> reply, byte code)
    {
        reply.Add(code);
        reply.AddRange(Fields[code]);
    }

    /// <summary>
    /// Stores each code+value field (its length is the stored field's; the password is 8 bytes)
    /// up to the first unknown code, echoes what it stored and logs it.
    /// </summary>
    private byte[] WriteFields(byte[] data)
    {
        var echo = new List<byte>();
        var log = new List<byte>();
        int i = 0;
        while (i < data.Length)
        {
            byte code = data[i];
            int len = code == (byte)EParamCommonWrite.GetSetPass ? 8 : Fields.TryGetValue(code, out var old) ? old.Length : -1;
            if (len < 0 || i + 1 + len > data.Length)
                break;
            byte[] value = data[(i + 1)..(i + 1 + len)];
            if (code == (byte)EParamCommonWrite.GetSetPass)
                Password = Encoding.UTF8.GetString(value);
            else
                Fields[code] = value;
            echo.Add(code);
            echo.AddRange(value);
            // Secrets are logged by their id only.
            bool secret = code == (byte)EParamCommonWrite.GetSetPass || code == (byte)EParamCommonWrite.GetSetPin;
            if (log.Count + 1 + (secret ? 0 : len) <= SIZE_LOG - 7)
            {
                log.Add(code);
                if (!secret) log.AddRange(value);
            }
            i += 1 + len;
        }
        AddLog(CMD_WRITE, log.ToArray());
        Advertise();
        return echo.ToArray();
    }

    /// <summary>Record: [0..3] seconds since 01.01.2014, [4] command, [5] 0, [6..] data, then 0xFF.</summary>
    protected void AddLog(byte cmd, byte[] data)
    {
        byte[] record = new byte[SIZE_LOG];
        Array.Fill(record, (byte)0xFF, 6, SIZE_LOG - 6);
        U32((uint)(DateTime.UtcNow - Epoch).TotalSeconds).CopyTo(record, 0);
        record[4] = cmd;
        record[5] = 0;
        data.CopyTo(record, 6);
        Logs.Add(record);
    }

    private byte[] ReadLogs(byte[] data)
    {
        if (data.Length >= 1 && data[0] == 0)
            return new[] { OK }.Concat(U32((uint)Logs.Count)).ToArray();
        if (data.Length < 5)
            return new[] { (byte)ELoaderCmd.lcLenErr };
        int start = (int)BitConverter.ToUInt32(data, 1);
        if (start >= Logs.Count)
            return new[] { (byte)ELoaderCmd.lcAddrErr };
        return new[] { OK }.Concat(Logs.Skip(start).Take(LOGS_PER_BLOCK).SelectMany(r => r)).ToArray();
    }

    private byte[] ClearLogs(byte[] data)
    {
        if (data.Length < 12)
            return new[] { (byte)ELoaderCmd.lcLenErr };
        if (!IsPassword(data))
            return new[] { (byte)ELoaderCmd.lcDevLocked };
        if (BitConverter.ToUInt32(data, 8) != (uint)Serial)
            return new[] { (byte)ELoaderCmd.lcAddrErr };
        Logs.Clear();
        AddLog(CMD_CLEAR_LOGS, Array.Empty<byte>());
        return new[] { OK };
    }

    #endregion

    #region firmware

    private sealed class FwLoad
    {
        internal byte InfoCmd;
        internal string Version;
        internal byte[] Image;
        internal uint Crc;
        internal int Offset;
        internal bool Done;
    }

    /// <summary>
    /// Start: [version 16][length u32][crc u32][timeT u32]. An image of another family is refused;
    /// the same image again resumes where it stopped. Replies [status][next offset u32][piece cmd].
    /// </summary>
    private byte[] StartFw(byte cmd, byte[] data)
    {
        byte pieceCmd = (byte)(cmd + 4);
        if (data.Length < 28)
            return FwReply(ELoaderCmd.lcLenErr, 0, pieceCmd);
        string version = Encoding.ASCII.GetString(data, 0, 16).TrimEnd('\0');
        int length = (int)BitConverter.ToUInt32(data, 16);
        uint crc = BitConverter.ToUInt32(data, 20);
        if (Family(version) != Family(Version))
            return FwReply(ELoaderCmd.WriteFwErrBootType, 0, pieceCmd);
        if (_fwLoad == null || _fwLoad.Version != version || _fwLoad.Crc != crc || _fwLoad.Image.Length != length || _fwLoad.InfoCmd != cmd)
            _fwLoad = new FwLoad { InfoCmd = cmd, Version = version, Image = new byte[length], Crc = crc };
        return FwReply(ELoaderCmd.lcOk, _fwLoad.Offset, pieceCmd);
    }

    /// <summary>Piece: [offset u32][data]. Only the offset asked for is taken; the last piece checks the image CRC.</summary>
    private byte[] PieceFw(byte cmd, byte[] data)
    {
        if (_fwLoad == null || (byte)(_fwLoad.InfoCmd + 4) != cmd)
            return FwReply(ELoaderCmd.lcCmdErr, 0, cmd);
        if (data.Length < 4)
            return FwReply(ELoaderCmd.lcLenErr, _fwLoad.Offset, cmd);
        int offset = (int)BitConverter.ToUInt32(data, 0);
        int count = data.Length - 4;
        if (offset != _fwLoad.Offset || offset + count > _fwLoad.Image.Length)
            return FwReply(ELoaderCmd.lcAddrErr, _fwLoad.Offset, cmd);
        Array.Copy(data, 4, _fwLoad.Image, offset, count);
        _fwLoad.Offset += count;
        if (_fwLoad.Offset == _fwLoad.Image.Length)
        {
            if (Crc32(_fwLoad.Image) != _fwLoad.Crc)
            {
                _fwLoad = null;
                return FwReply(ELoaderCmd.lcCrcErr, 0, cmd);
            }
            _fwLoad.Done = true;
        }
        return FwReply(ELoaderCmd.lcOk, _fwLoad.Offset, cmd);
    }

    private static byte[] FwReply(ELoaderCmd status, int offset, byte cmd)
    {
        return new[] { (byte)status }.Concat(U32((uint)offset)).Append(cmd).ToArray();
    }

    /// <summary>A restart runs a whole loaded image: the version becomes the image's and is logged.</summary>
    private void ApplyFw()
    {
        if (_fwLoad == null || !_fwLoad.Done)
            return;
        Fields[(byte)EParamCommonRespons.VersoinFW] = Text(_fwLoad.Version, 16);
        AddLog(_fwLoad.InfoCmd, Text(_fwLoad.Version, 16));
        _fwLoad = null;
    }

    private static string Family(string version)
    {
        int dash = version.IndexOf('-');
        return dash > 0 ? version[..dash] : version;
    }

    /// <summary>CRC-32 (IEEE 802.3, reflected 0xEDB88320) of a firmware image.</summary>
    internal static uint Crc32(byte[] data)
    {
        uint crc = 0xFFFFFFFF;
        foreach (byte b in data)
        {
            crc ^= b;
            for (int i = 0; i < 8; i++)
                crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
        }
        return ~crc;
    }

    #endregion

    #region values

    public static byte[] U16(int value) => new[] { (byte)value, (byte)(value >> 8) };

    public static byte[] U32(uint value) => new[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) };

    /// <summary>ASCII text zero-padded (or cut) to size bytes.</summary>
    public static byte[] Text(string text, int size)
    {
        byte[] result = new byte[size];
        byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        Array.Copy(bytes, result, Math.Min(size, bytes.Length));
        return result;
    }

    protected int GetInt(byte code)
    {
        byte[] value = Fields.TryGetValue(code, out var v) ? v : Array.Empty<byte>();
        int result = 0;
        for (int i = value.Length - 1; i >= 0; i--)
            result = result << 8 | value[i];
        // Two-byte values are signed where the family reads them so.
        return value.Length == 2 ? (short)result : result;
    }

    #endregion
}
