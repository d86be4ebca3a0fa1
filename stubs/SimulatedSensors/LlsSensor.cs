// Simulated sensor: the fuel level families (PRINERA/AGLS and LSWL) with their tare table.
using PrineraConsts;

namespace SimulatedSensors;

/// <summary>
/// Fuel level sensor: level parameters, auto calibration state and the tare table (0xF8 read,
/// 0xF3 write, 0xEF point).
/// </summary>
public abstract class LlsSensor : SimSensor
{
    private const byte CMD_READ_TARE = 0xF8;
    private const byte CMD_WRITE_TARE = 0xF3;
    private const byte CMD_READ_POINT = 0xEF;
    private const int POINTS_PER_BLOCK = 4;

    /// <summary>Tare table points: litres x 100, sensor value.</summary>
    public List<(uint Litres100, uint Value)> TareTable { get; } = new();
    public byte TypeApproximation { get; set; }
    /// <summary>Tank volume in litres, sent in the advert.</summary>
    public int TankVolume { get; set; } = 600;

    protected LlsSensor(string name, int serial, string version, string pin, int level)
        : base('t', name, serial, version, pin)
    {
        Set(Consts.CMD_RD_WR_ADDR, new byte[] { 1 });
        Set(Consts.CMD_RD_WR_PROTOCOL, new byte[] { 0 });
        Set(Consts.CMD_RD_WR_SPEED_BYTE, U32(19200));
        Set(Consts.CMD_RD_WR_FULLTANK, U32(4095));
        Set(Consts.CMD_RD_WR_EMPTY, U32(0));
        Set(Consts.CMD_RD_WR_TYPE_AVERAGING, new byte[] { 0 });
        Set(Consts.CMD_RD_WR_AVERAGE_TIME, U16(15));
        Set(Consts.CMD_RD_WR_OUT_FORMAT, new byte[] { 0 });
        Set(Consts.CMD_RD_WR_RANGE_MA, U16(2000).Concat(U16(400)).ToArray());
        Set(Consts.CMD_RD_WR_BM_ACTIVATE, new byte[] { 0 });
        Set(Consts.CMD_RD_WR_OUT_FREQ_MODE, new byte[] { 0 });
        Set(Consts.CMD_RD_WR_FLOAT_FULLTANK, U16(1500));
        Set(Consts.CMD_RD_WR_FLOAT_EMPTY, U16(500));
        Set(Consts.CMD_RD_WR_AUTO_ISSUE, new byte[4]);
        Set(Consts.CMD_RD_WR_RANGE_OUT, new byte[] { 0 });
        Set(Consts.CMD_RD_WR_AS_SEND_INTERVAL, U16(60));
        Set(Consts.CMD_RD_WR_AS_MEASUREMENT_INTERVAL, U16(10));
        Set(Consts.CMD_RD_WR_AUTO_TARE_PARAMS, new byte[33]);
        Set(Consts.CMD_RD_WR_AUTO_TARE_START, new byte[4]);
        Set(Consts.CMD_RD_AUTO_TARE_PARAM_IMP, U32(0));
        Set(Consts.CMD_RD_WR_ERR, U32(0));
        Set(Consts.CMD_RD_VOLTAGE, U16(3600));
        Set(Consts.CMD_RD_ROLL, U16(0));
        Set(Consts.CMD_RD_TANGAGE, U16(0));
        Set(Consts.CMD_RD_ANGLE_VERT, U16(0));
        Level = level;
    }

    /// <summary>Fuel level; the measured frequency follows it.</summary>
    public int Level
    {
        get => GetInt(Consts.CMD_RD_LEVEL_TANK) & 0xFFFF;
        set
        {
            Set(Consts.CMD_RD_FREQ, U32((uint)(500 + value)));
            Set(Consts.CMD_RD_OUT_FREQ, U16(500 + value));
            Set(Consts.CMD_RD_LEVEL_TANK, U16(value));
        }
    }

    /// <summary>Level between empty and full tank in steps of 0.4 %.</summary>
    protected byte PercentStep
    {
        get
        {
            int full = GetInt(Consts.CMD_RD_WR_FULLTANK), empty = GetInt(Consts.CMD_RD_WR_EMPTY);
            double percent = full > empty ? Math.Clamp((Level - empty) * 100.0 / (full - empty), 0, 100) : 0;
            return (byte)(percent / 0.4);
        }
    }

    /// <summary>PRINERA-range serials use the new advert: all 8 payload bytes may be encrypted.</summary>
    private bool IsNewAdvert => PRINERAConfigConst.TypePrefixFromSerial(Serial) == TypePrefixFw.PRINERA;

    /// <summary>
    /// [0..1] level, [2..3] battery mV (new advert) or error (4 bits) and frequency (12 bits),
    /// [4] temperature, [5..6] tank volume, [7] percent / 0.4.
    /// </summary>
    protected override byte[] AdvertPayload()
    {
        int second = IsNewAdvert ? GetInt(Consts.CMD_RD_VOLTAGE) : GetInt(Consts.CMD_RD_OUT_FREQ) & 0x0FFF;
        return U16(Level).Concat(U16(second))
            .Append((byte)GetInt((byte)EParamCommonRespons.Temperature))
            .Concat(U16(TankVolume)).Append(PercentStep).ToArray();
    }

    /// <summary>The old advert encrypts only record bytes 10..12 and their CRC (seed 0x54), as the first 4 bytes of a block.</summary>
    protected override void Encrypt(byte[] record, string pin)
    {
        if (IsNewAdvert || Subtype == 1)
        {
            base.Encrypt(record, pin);
            return;
        }
        byte[] block = new byte[8];
        Array.Copy(record, 10, block, 0, 3);
        block[3] = PRINERAConfigConst.CRC_1wire(0x54, block, 0, 3);
        GostGamma.Apply(pin, block, 0, 8);
        Array.Copy(block, 0, record, 10, 4);
    }

    protected override byte[] Answer(byte cmd, byte[] data)
    {
        switch (cmd)
        {
            case CMD_READ_TARE:
                return ReadTare(data);
            case CMD_WRITE_TARE:
                return WriteTare(data);
            case CMD_READ_POINT:
                if (data.Length < 1 || data[0] >= TareTable.Count)
                    return new[] { data.Length > 0 ? data[0] : (byte)0 }.Concat(new byte[8]).ToArray();
                var point = TareTable[data[0]];
                return new[] { data[0] }.Concat(U32(point.Litres100 * 10)).Concat(U16((int)point.Value)).Concat(U16(GetInt(Consts.CMD_RD_OUT_FREQ))).ToArray();
            default:
                SyncTaring();
                byte[] reply = base.Answer(cmd, data);
                SyncTaring();
                return reply;
        }
    }

    /// <summary>Status bit 1 (taring process started) is set while an auto calibration state is set.</summary>
    private void SyncTaring()
    {
        uint status = (uint)GetInt((byte)EParamCommonRespons.Status) & ~2u;
        if ((GetInt(Consts.CMD_RD_WR_AUTO_TARE_START) & 0xFF) != 0)
            status |= 2;
        if (status != (uint)GetInt((byte)EParamCommonRespons.Status))
            Set((byte)EParamCommonRespons.Status, U32(status));
    }

    /// <summary>Count: [0] -> [status][approximation][count 24-bit]; block: [1][start u32] -> [status][N x {litres x 100 u32, value u32}].</summary>
    private byte[] ReadTare(byte[] data)
    {
        if (data.Length >= 1 && data[0] == 0)
            return new[] { OK, TypeApproximation }.Concat(U32((uint)TareTable.Count).Take(3)).ToArray();
        if (data.Length < 5)
            return new[] { (byte)ELoaderCmd.lcLenErr };
        int start = (int)BitConverter.ToUInt32(data, 1);
        if (start >= TareTable.Count)
            return new[] { (byte)ELoaderCmd.lcAddrErr };
        return new[] { OK }.Concat(TareTable.Skip(start).Take(POINTS_PER_BLOCK).SelectMany(p => U32(p.Litres100).Concat(U32(p.Value)))).ToArray();
    }

    /// <summary>
    /// [password 8][N x {number (bit 7: last point), litres x 100 u32, value u32}] -> [status][N u32].
    /// The table ends after the last point written.
    /// </summary>
    private byte[] WriteTare(byte[] data)
    {
        if (data.Length < 8 || (data.Length - 8) % 9 != 0)
            return new[] { (byte)ELoaderCmd.lcLenErr };
        if (!data.AsSpan(0, 8).SequenceEqual(Text(Password, 8)))
            return new[] { (byte)ELoaderCmd.lcDevLocked };
        int count = (data.Length - 8) / 9;
        for (int i = 0; i < count; i++)
        {
            int offset = 8 + i * 9;
            int number = data[offset] & 0x7F;
            var point = (BitConverter.ToUInt32(data, offset + 1), BitConverter.ToUInt32(data, offset + 5));
            while (TareTable.Count <= number)
                TareTable.Add((0, 0));
            TareTable[number] = point;
            TareTable.RemoveRange(number + 1, TareTable.Count - number - 1);
        }
        AddLog(CMD_WRITE_TARE, Array.Empty<byte>());
        return new[] { OK }.Concat(U32((uint)count)).ToArray();
    }
}

/// <summary>PRINERA/AGLS sensor (serials 10xxxxxx PRINERA, 11xxxxxx AGLS).</summary>
public class PrineraSensor : LlsSensor
{
    public PrineraSensor(string name, int serial, string version = "AGLS-1.10", string pin = null, int level = 1000)
        : base(name, serial, version, pin, level)
    {
    }
}

/// <summary>
/// LSWL sensor (serials 12xxxxxx): sends in turn its level packet (subtype 0), first, and the
/// extended packet (subtype 1) with its angles and battery.
/// </summary>
public class LswlSensor : LlsSensor
{
    private bool _ext;

    public LswlSensor(string name, int serial, string version = "LSWL-3.12", string pin = null, int level = 1000)
        : base(name, serial, version, pin, level)
    {
        Peripheral.Advertising += () =>
        {
            Advertise();
            _ext = !_ext;
        };
    }

    protected override int Subtype => _ext ? 1 : 0;

    /// <summary>Extended packet: [0] roll, [1] pitch, [2..3] battery mV, [4] temperature, [5] vertical angle, [6] hardware info.</summary>
    protected override byte[] AdvertPayload()
    {
        if (!_ext)
            return base.AdvertPayload();
        return new[] { (byte)GetInt(Consts.CMD_RD_ROLL), (byte)GetInt(Consts.CMD_RD_TANGAGE) }
            .Concat(U16(GetInt(Consts.CMD_RD_VOLTAGE)))
            .Append((byte)GetInt((byte)EParamCommonRespons.Temperature))
            .Append((byte)GetInt(Consts.CMD_RD_ANGLE_VERT)).Concat(new byte[2]).ToArray();
    }
}
