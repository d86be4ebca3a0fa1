using System.Collections.Generic;
using PrineraConsts;
using PrineraConsts.ClassesSender;

namespace JalroLio.ClassesSender;

/// <summary>
/// Device restart. Request: [len 9, 0][time 4][0x82][0xFE][CRC]. Reply 0xFE: [status].
/// The device answers first and then restarts, so the connection drops.
/// </summary>
internal class ReloaderDevice : BaseSender
{
    internal const byte CMD_RELOAD = 0xFE;

    public override byte[] WriteParam()
    {
        byte[] buff = new byte[9];
        buff[0] = (byte)buff.Length;
        buff[1] = 0;
        long temp_time = PRINERAConfigConst.GetTimeSpan();
        buff[2] = (byte)(temp_time & 0xFF);
        buff[3] = (byte)((temp_time >> 8) & 0xFF);
        buff[4] = (byte)((temp_time >> 16) & 0xFF);
        buff[5] = (byte)((temp_time >> 24) & 0xFF);
        buff[6] = 130;
        buff[7] = CMD_RELOAD;
        buff[8] = PRINERAConfigConst.CRC_1wire(buff, 0, 8);
        return buff;
    }

    internal ReloaderDeviceResult parseReloader(List<byte> buff, int offset)
    {
        return new ReloaderDeviceResult { eLoaderCmd = (ELoaderCmd)buff[offset] };
    }
}
