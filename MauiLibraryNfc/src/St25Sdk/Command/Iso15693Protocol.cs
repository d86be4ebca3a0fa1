using MauiLibraryNfc.St25Sdk.Reader;
using MauiLibraryNfc.St25Sdk.Utils;

namespace MauiLibraryNfc.St25Sdk.Command;

/// <summary>
/// Base of the ISO 15693 command classes: request flag, UID and block size, frame headers, and the
/// exchange through the reader. The UID is kept MSB first (E0 first) and sent LSB first, as the
/// standard puts it on air.
/// </summary>
internal abstract class Iso15693Protocol
{
    /// <summary>Request flag bit: the frame carries the UID.</summary>
    public const byte ADDRESSED_MODE_FLAG = 0x20;
    /// <summary>Response flag bit: the status byte reports an error, with its code after it.</summary>
    public const byte RESPONSE_ERROR_FLAG = 0x01;
    /// <summary>IC manufacturer code sent with the custom commands.</summary>
    public const byte ST_MANUFACTURER_CODE = 0x02;

    protected RFReaderInterface mReaderInterface;
    protected byte[] mUid;
    protected byte mFlag;
    protected int mNbrOfBytesPerBlock;

    protected Iso15693Protocol(RFReaderInterface reader, byte[] uid, byte flag, int nbrOfBytesPerBlock)
    {
        mReaderInterface = reader;
        mUid = uid;
        mFlag = flag;
        mNbrOfBytesPerBlock = nbrOfBytesPerBlock;
    }

    public virtual byte Flag
    {
        get => mFlag;
        set => mFlag = value;
    }

    public byte[] Uid => mUid;

    public bool UidNeeded(byte flag)
    {
        return (flag & ADDRESSED_MODE_FLAG) == ADDRESSED_MODE_FLAG;
    }

    /// <summary>Flag and command byte, plus the UID when addressed.</summary>
    public int GetIso15693HeaderSize(byte flag)
    {
        return UidNeeded(flag) ? 10 : 2;
    }

    /// <summary>Flag, command and manufacturer code, plus the UID when addressed.</summary>
    public int GetIso15693CustomHeaderSize(byte flag)
    {
        return UidNeeded(flag) ? 11 : 3;
    }

    /// <summary>
    /// Writes the 8 UID bytes at offset, least significant byte first.
    /// </summary>
    public void AddUidToFrame(byte[] frame, int offset, byte[] uid)
    {
        string TAG = "AddUidToFrame";
        if (uid == null || uid.Length != 8)
        {
            throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
        }
        Array.Copy(uid.ReverseByteArray(), 0, frame, offset, 8);
    }

    /// <summary>
    /// Sends the frame and returns the reply with its status byte first. An empty reply, or one
    /// with the error flag, throws the matching STException.
    /// </summary>
    public byte[] Transceive(string cmdName, byte[] frame)
    {
        byte[] response = mReaderInterface.Transceive(this, cmdName, frame);
        if (response == null || response.Length == 0)
        {
            throw new STException(cmdName, STExceptionCode.RFREADER_NO_RESPONSE);
        }
        if ((response[0] & RESPONSE_ERROR_FLAG) == RESPONSE_ERROR_FLAG)
        {
            throw new STException(cmdName, ErrorCodeOf(response), response);
        }
        return response;
    }

    private static STExceptionCode ErrorCodeOf(byte[] response)
    {
        if (response.Length < 2) return STExceptionCode.CMD_FAILED;
        switch (response[1])
        {
            case 0x01: return STExceptionCode.ISO15693_CMD_NOT_SUPPORTED;
            case 0x02: return STExceptionCode.ISO15693_CMD_NOT_RECOGNIZED;
            case 0x03: return STExceptionCode.ISO15693_CMD_OPTION_NOT_SUPPORTED;
            case 0x0F: return STExceptionCode.ISO15693_ERROR_WITH_NO_INFORMATION;
            case 0x10: return STExceptionCode.ISO15693_BLOCK_NOT_AVAILABLE;
            case 0x11: return STExceptionCode.ISO15693_BLOCK_ALREADY_LOCKED;
            case 0x12: return STExceptionCode.ISO15693_BLOCK_IS_LOCKED;
            case 0x13: return STExceptionCode.ISO15693_BLOCK_PROGRAMMING_FAILED;
            case 0x14: return STExceptionCode.ISO15693_BLOCK_LOCKING_FAILED;
            case 0x15: return STExceptionCode.ISO15693_BLOCK_PROTECTED;
            default: return STExceptionCode.CMD_FAILED;
        }
    }
}
