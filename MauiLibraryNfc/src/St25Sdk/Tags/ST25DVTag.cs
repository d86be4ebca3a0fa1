using MauiLibraryNfc.St25Sdk.FastTransfer;
using MauiLibraryNfc.St25Sdk.Reader;
using MauiLibraryNfc.St25Sdk.SysFile.Registers;

namespace MauiLibraryNfc.St25Sdk.Tags;

/// <summary>
/// ST25DV dynamic tag: user memory, and the fast transfer mailbox through which the host
/// microcontroller and the phone exchange messages.
/// </summary>
internal class ST25DVTag : STType5MultiAreaTag
{
    public const int MAILBOX_SIZE_IN_BYTES = 256;
    private const byte ST_MANUFACTURER_CODE = 0x02;

    private readonly FastTransferModeCommand mFastTransferModeCommand;
    private readonly ST25DVDynRegisterMb mRegisterMbDyn;

    public ST25DVTag(RFReaderInterface readerInterface, byte[] uid) : base(readerInterface, uid)
    {
        mFastTransferModeCommand = new FastTransferModeCommand(mIso15693CustomCommand, mUid, MAILBOX_SIZE_IN_BYTES);
        mRegisterMbDyn = ST25DVDynRegisterMb.NewInstance(mIso15693CustomCommand);
    }

    /// <summary>
    /// From the IC manufacturer code, the UID byte after 0xE0.
    /// </summary>
    public string ManufacturerName => mUid[1] == ST_MANUFACTURER_CODE ? "STMicroelectronics" : "Unknown";

    /// <summary>
    /// MB_CTRL_Dyn HOST_PUT_MSG: the host has put a message for the phone. With refresh false the
    /// last value read is used.
    /// </summary>
    public bool HasHostPutMsg(bool refresh)
    {
        return IsMbFieldSet(ST25DVMBControl.HOST_PUT_MSG, refresh);
    }

    /// <summary>
    /// MB_CTRL_Dyn MB_EN: the mailbox is on.
    /// </summary>
    public bool IsMailboxEnabled(bool refresh)
    {
        return IsMbFieldSet(ST25DVMBControl.MB_EN, refresh);
    }

    private bool IsMbFieldSet(ST25DVMBControl mbControl, bool refresh)
    {
        if (refresh)
        {
            return mRegisterMbDyn.IsMBFieldEnabled(mbControl);
        }
        return mRegisterMbDyn.GetRegisterField(mbControl.ToString()).Value != 0;
    }

    public int ReadMailboxMessageLength()
    {
        return mFastTransferModeCommand.ReadMailboxMessageLength();
    }

    /// <summary>
    /// Status byte, then size bytes of the message from offset.
    /// </summary>
    public byte[] ReadMailboxMessage(int offset, int size)
    {
        return mFastTransferModeCommand.ReadMailboxMessage(offset, size);
    }

    /// <summary>
    /// Puts the first size bytes of buf in the mailbox; the reply starts with the status byte.
    /// </summary>
    public byte[] WriteMailboxMessage(int size, byte[] buf)
    {
        return mFastTransferModeCommand.WriteMailboxMessage(size, buf);
    }
}
