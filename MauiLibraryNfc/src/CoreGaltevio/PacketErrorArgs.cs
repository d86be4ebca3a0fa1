using PrineraConsts;

namespace MauiLibraryNfc.CoreGaltevio;

/// <summary>
/// A reply packet that failed its checks: the check result and the raw bytes.
/// </summary>
public class PacketErrorArgs : EventArgs
{
    public PacketErrorArgs(ELoaderCmd eLoaderCmd, byte[] data)
    {
        ELoaderCmd = eLoaderCmd;
        Data = data;
    }

    public ELoaderCmd ELoaderCmd { get; }
    public byte[] Data { get; }
}
