namespace MauiLibraryNfc.St25Sdk.Command;

/// <summary>
/// Data of the blocks read, and the security status byte of each block when it was asked for.
/// </summary>
internal class ReadBlockResult
{
    public byte[] Data;
    public byte[] BlockSecurityStatus;

    public ReadBlockResult(int nbBlocks, int bytesPerBlock)
    {
        Data = new byte[nbBlocks * bytesPerBlock];
        BlockSecurityStatus = new byte[nbBlocks];
    }
}
