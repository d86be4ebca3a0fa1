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
        byte[] buff = NewRequest(9, CMD_RELOAD);
        buff[8] = PRINERAConfigConst.CRC_1wire(buff, 0, 8);
        return buff;
    }

    internal ReloaderDeviceResult parseReloader(List<byte> buff, int offset)
    {
        return new ReloaderDeviceResult { eLoaderCmd = (ELoaderCmd)buff[offset] };
    }
}
