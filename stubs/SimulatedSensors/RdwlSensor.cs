// Simulated sensor: the receiver family (RDWL) with its sensor and marker lists.
using PrineraConsts;

namespace SimulatedSensors;

/// <summary>
/// Receiver: keeps lists of LSWL sensors (0x20 read, 0x21 write), AMWL sensors (0x22/0x23) and
/// markers (0x24/0x25), and reports the devices it sees (0x64: the other sensors in range).
/// Items as the app's DeviceItemsTableInReceiver sends them: sensor {address, serial u32, PIN 4, status},
/// marker {serial or group u32, polling time u16, status}.
/// </summary>
public class RdwlSensor : SimSensor
{
    private const byte CMD_READ_ALL = 0x64;
    private const int SIZE_SENSOR = 10;
    private const int SIZE_MARKER = 7;

    private readonly Dictionary<byte, List<byte[]>> _tables = new() { [0x20] = new(), [0x22] = new(), [0x24] = new() };

    /// <summary>The sensors this receiver hears.</summary>
    public List<SimSensor> Seen { get; } = new();

    public RdwlSensor(string name, int serial, string version = "RDWL-1.03", int capacitySensors = 8, int capacityMarkers = 100)
        : base('r', name, serial, version, null)
    {
        Set(DeviceBaseParam.deviceReceiverParam.PARAM_BAUD, U32(19200));
        Set(DeviceBaseParam.deviceReceiverParam.PROTOCOL, new byte[] { 0 });
        Set(TKRDConfigConst.PARAM_LSWL_COUNT, new[] { (byte)capacitySensors });
        Set(TKRDConfigConst.PARAM_AMWL_COUNT, new[] { (byte)capacitySensors });
        Set(TKRDConfigConst.PARAM_MKWL_COUNT, U16(capacityMarkers));
        Set(TKRDConfigConst.PARAM_BOOL_PARAM, new byte[] { 0 });
        Set(TKRDConfigConst.PARAM_LED_SETTINGS, new byte[] { 0 });
        Set(TKRDConfigConst.PARAM_MKWL_SETTINGS, new byte[] { 0 });
        Set(TKRDConfigConst.PARAM_NET_ADDR_MKWL, new byte[] { 1 });
        Set(TKRDConfigConst.PARAM_LOGIC_IN_SETTING, new byte[] { 0 });
        Set(TKRDConfigConst.PARAM_LOGIC_OUT_SETTING, new byte[] { 0 });
        Set(TKRDConfigConst.PARAM_LOGIC_OUT_MKWL_DEF_FIX_DELAY, U16(10));
        UpdateCounts();
    }

    /// <summary>Raw items of a list by its read command (0x20, 0x22, 0x24).</summary>
    public IReadOnlyList<byte[]> Table(byte readCmd) => _tables[readCmd];

    private void UpdateCounts()
    {
        Fields[TKRDConfigConst.PARAM_LSWL_CURRENT_NUM] = new[] { (byte)_tables[0x20].Count };
        Fields[TKRDConfigConst.PARAM_AMWL_CURRENT_NUM] = new[] { (byte)_tables[0x22].Count };
        Fields[TKRDConfigConst.PARAM_MKWL_CURRENT_NUM] = U16(_tables[0x24].Count);
    }

    /// <summary>[0] sensors in its lists, [1..2] markers in its list.</summary>
    protected override byte[] AdvertPayload()
    {
        return new[] { (byte)(_tables[0x20].Count + _tables[0x22].Count) }.Concat(U16(_tables[0x24].Count)).Concat(new byte[5]).ToArray();
    }

    /// <summary>
    /// Count: read cmd -> [status][count u16]; read: [index u16][count u8] -> [status][index u16][count u8][items];
    /// clear: write cmd -> [status]; write: [index u16][count u8][items] -> [status][count u16],
    /// the list ending after the last item written.
    /// </summary>
    protected override byte[] Answer(byte cmd, byte[] data)
    {
        bool isWrite = cmd == 0x21 || cmd == 0x23 || cmd == 0x25;
        byte readCmd = isWrite ? (byte)(cmd - 1) : cmd;
        if (readCmd != CMD_READ_ALL && !_tables.ContainsKey(readCmd))
            return base.Answer(cmd, data);
        if (isWrite && readCmd == CMD_READ_ALL)
            return new[] { (byte)ELoaderCmd.lcCmdErr };
        int size = readCmd == 0x24 ? SIZE_MARKER : SIZE_SENSOR;
        List<byte[]> table = readCmd == CMD_READ_ALL ? SeenItems() : _tables[readCmd];
        int capacity = readCmd == 0x24 ? GetInt(TKRDConfigConst.PARAM_MKWL_COUNT) : GetInt((byte)(readCmd == 0x20 ? TKRDConfigConst.PARAM_LSWL_COUNT : TKRDConfigConst.PARAM_AMWL_COUNT));

        if (data.Length == 0)
        {
            if (!isWrite)
                return new[] { OK }.Concat(U16(table.Count)).ToArray();
            table.Clear();
            Changed(cmd);
            return new[] { OK };
        }
        if (data.Length < 3)
            return new[] { (byte)ELoaderCmd.lcLenErr };
        int index = data[0] | data[1] << 8;
        int count = data[2];
        if (!isWrite)
        {
            if (index >= table.Count)
                return new[] { (byte)ELoaderCmd.lcAddrErr };
            var items = table.Skip(index).Take(count).ToList();
            return new[] { OK }.Concat(U16(index)).Append((byte)items.Count).Concat(items.SelectMany(i => i)).ToArray();
        }
        if (data.Length != 3 + count * size)
            return new[] { (byte)ELoaderCmd.lcLenErr };
        if (index > table.Count || index + count > capacity)
            return new[] { (byte)ELoaderCmd.lcAddrErr };
        table.RemoveRange(index, table.Count - index);
        for (int i = 0; i < count; i++)
            table.Add(data[(3 + i * size)..(3 + (i + 1) * size)]);
        Changed(cmd);
        return new[] { OK }.Concat(U16(table.Count)).ToArray();
    }

    private void Changed(byte cmd)
    {
        UpdateCounts();
        AddLog(cmd, Array.Empty<byte>());
        Advertise();
    }

    /// <summary>Each sensor heard: {address (its ADDR field, else 0), serial, PIN, status 0}.</summary>
    private List<byte[]> SeenItems()
    {
        return Seen.Select(s => new[] { (byte)(s.Get(Consts.CMD_RD_WR_ADDR)?[0] ?? 0) }
            .Concat(U32((uint)s.Serial)).Concat(s.Get((byte)EParamCommonWrite.GetSetPin)).Append((byte)0).ToArray()).ToList();
    }
}
