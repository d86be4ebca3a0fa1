using MauiLibraryNfc.St25Sdk.Command;
using MauiLibraryNfc.St25Sdk.Reader;
using MauiLibraryNfc.St25Sdk.SysFile;
using MauiLibraryNfc.St25Sdk.Utils;

namespace MauiLibraryNfc.St25Sdk.Tags;

/// <summary>
/// ISO 15693 (NFC type 5) ST tag: memory geometry from the system information, and byte access to
/// the user memory. The reader gives the UID as Android does, LSB first; it is kept MSB first.
/// </summary>
internal abstract class STType5MultiAreaTag
{
    protected RFReaderInterface mReaderInterface;
    protected byte[] mUid;
    protected Iso15693Command mIso15693Command;
    protected Iso15693CustomCommand mIso15693CustomCommand;
    protected SysFileType5 mSysFile;
    protected Type5MemoryCommand mType5Command;

    /// <summary>
    /// Reads the system information (cached per UID by NfcCacheManager) to learn the block size:
    /// Extended Get System Info, or Get System Info from a tag that refuses it (an ST25DV of 256
    /// bytes).
    /// </summary>
    protected STType5MultiAreaTag(RFReaderInterface readerInterface, byte[] uid)
    {
        string TAG = "STType5MultiAreaTag";
        if (uid == null || uid.Length != 8)
        {
            throw new STException(TAG, STExceptionCode.BAD_PARAMETER, uid);
        }
        mReaderInterface = readerInterface;
        mUid = uid.ReverseByteArray();
        mIso15693Command = new Iso15693Command(readerInterface, mUid);
        mIso15693CustomCommand = new Iso15693CustomCommand(readerInterface, mUid);
        mSysFile = new SysFileType5Extended(mIso15693Command);
        int blockSize;
        try
        {
            blockSize = mSysFile.BlockSizeInBytes;
        }
        catch (STException)
        {
            mSysFile = new SysFileType5(mIso15693Command);
            blockSize = mSysFile.BlockSizeInBytes;
        }
        mType5Command = new Type5MemoryCommand(readerInterface, mUid, blockSize);
    }

    public byte[] Uid => mUid;

    public string UidString => Helper.ConvertHexByteArrayToString(mUid);

    public int BlockSizeInBytes => mSysFile.BlockSizeInBytes;

    /// <summary>
    /// The system information gives the number of blocks minus one.
    /// </summary>
    public int MemSizeInBytes => (mSysFile.NumberOfBlocks + 1) * mSysFile.BlockSizeInBytes;

    /// <summary>
    /// A CC file of 4 bytes addresses up to 2040 bytes; a larger memory needs the 8-byte form.
    /// </summary>
    public int ExpectedCCFileLength => MemSizeInBytes > 2040 ? 8 : 4;

    public byte[] ReadBytes(int byteAddress, int sizeInBytes)
    {
        return mType5Command.ReadBytes(byteAddress, sizeInBytes);
    }

    public void WriteBytes(int byteAddress, byte[] data)
    {
        mType5Command.WriteBytes(byteAddress, data);
    }
}
