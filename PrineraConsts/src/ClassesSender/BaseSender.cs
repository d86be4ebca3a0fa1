namespace PrineraConsts.ClassesSender;

/// <summary>
/// Base for outgoing packets. WriteParam returns null here, so derived senders supply the packet
/// bytes.
/// </summary>
public class BaseSender
{
    public bool needWriteParam = true;
    public virtual byte[] WriteParam() => null;

    /// <summary>
    /// A request of len bytes with its header filled in: [len 2][operation time 4][0x82][cmd].
    /// The caller adds the data and the CRC.
    /// </summary>
    protected static byte[] NewRequest(int len, byte cmd)
    {
        byte[] buff = new byte[len];
        buff[0] = (byte)(len & 0xFF);
        buff[1] = (byte)(len >> 8 & 0xFF);
        long temp_time = PRINERAConfigConst.GetTimeSpan();
        buff[2] = (byte)(temp_time & 0xFF);
        buff[3] = (byte)((temp_time >> 8) & 0xFF);
        buff[4] = (byte)((temp_time >> 16) & 0xFF);
        buff[5] = (byte)((temp_time >> 24) & 0xFF);
        buff[6] = 130;
        buff[7] = cmd;
        return buff;
    }
}
