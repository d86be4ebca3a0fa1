/*
 * Holds one reply's check code, its raw bytes, and its parsed parameters, which are null when the
 * check or the command match failed.
 */
using PrineraConsts;

namespace MauiLibraryNfc.CoreGaltevio;

internal class ResultReadPacket
{
    internal ELoaderCmd ELoaderCmd;
    internal byte[] Data;
    internal DeviceBaseParam? DevBaseParam;
    internal ResultReadPacket(ELoaderCmd eLoaderCmd, byte[] data, DeviceBaseParam? devBaseParam)
    {
        ELoaderCmd = eLoaderCmd;
        Data = data;
        DevBaseParam = devBaseParam;
    }
}
