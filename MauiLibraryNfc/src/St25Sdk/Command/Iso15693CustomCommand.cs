using MauiLibraryNfc.St25Sdk.Reader;

namespace MauiLibraryNfc.St25Sdk.Command;

/// <summary>
/// ST25DV custom commands: configuration registers, dynamic registers and the fast transfer
/// mailbox. Frames are flag, command, IC manufacturer code, the UID when addressed, then the
/// parameters. The fast forms differ only by their command code.
/// </summary>
internal class Iso15693CustomCommand : Iso15693Protocol
{
    public const byte ISO15693_CUSTOM_ST_CMD_READ_CONFIG = 0xA0;
    public const byte ISO15693_CUSTOM_ST_CMD_WRITE_CONFIG = 0xA1;
    public const byte ISO15693_CUSTOM_ST_CMD_WRITE_MSG = 0xAA;
    public const byte ISO15693_CUSTOM_ST_CMD_READ_MSG_LENGTH = 0xAB;
    public const byte ISO15693_CUSTOM_ST_CMD_READ_MSG = 0xAC;
    public const byte ISO15693_CUSTOM_ST_CMD_READ_DYN_CONFIG = 0xAD;
    public const byte ISO15693_CUSTOM_ST_CMD_WRITE_DYN_CONFIG = 0xAE;
    public const byte ISO15693_CUSTOM_ST_CMD_FAST_WRITE_MSG = 0xCA;
    public const byte ISO15693_CUSTOM_ST_CMD_FAST_READ_MSG_LENGTH = 0xCB;
    public const byte ISO15693_CUSTOM_ST_CMD_FAST_READ_MSG = 0xCC;
    public const byte ISO15693_CUSTOM_ST_CMD_FAST_READ_DYN_CONFIG = 0xCD;
    public const byte ISO15693_CUSTOM_ST_CMD_FAST_WRITE_DYN_CONFIG = 0xCE;

    public Iso15693CustomCommand(RFReaderInterface reader, byte[] uid) : base(reader, uid, (byte)0x22, 4)
    {
    }

    public Iso15693CustomCommand(RFReaderInterface reader, byte[] uid, byte flag) : base(reader, uid, flag, 4)
    {
    }

    /// <summary>
    /// Header of a custom command followed by room for the parameters.
    /// </summary>
    private byte[] BuildFrame(byte command, byte flag, byte[] uid, params byte[] parameters)
    {
        int offset = GetIso15693CustomHeaderSize(flag);
        byte[] frame = new byte[offset + parameters.Length];
        frame[0] = flag;
        frame[1] = command;
        frame[2] = ST_MANUFACTURER_CODE;
        if (UidNeeded(flag))
        {
            AddUidToFrame(frame, 3, uid);
        }
        Array.Copy(parameters, 0, frame, offset, parameters.Length);
        return frame;
    }

    #region Configuration registers
    public byte[] ReadConfig(byte configId)
    {
        return ReadConfig(configId, mFlag, mUid);
    }

    /// <summary>
    /// Static registers change only by WriteConfig, so the reply is cached per register, flag and
    /// UID; WriteConfig clears the cache.
    /// </summary>
    public byte[] ReadConfig(byte configId, byte flag, byte[] uid)
    {
        byte[] response = NfcCacheManager.Current.CheckReadConfig(configId, flag, uid);
        if (response == null)
        {
            response = Transceive("readConfig", BuildFrame(ISO15693_CUSTOM_ST_CMD_READ_CONFIG, flag, uid, configId));
            NfcCacheManager.Current.SetReadConfig(configId, flag, uid, response);
        }
        return response;
    }

    public byte WriteConfig(byte configId, byte value)
    {
        return WriteConfig(configId, value, mFlag, mUid);
    }

    public byte WriteConfig(byte configId, byte value, byte flag, byte[] uid)
    {
        byte status = Transceive("writeConfig", BuildFrame(ISO15693_CUSTOM_ST_CMD_WRITE_CONFIG, flag, uid, configId, value))[0];
        // The cached register values may be stale now.
        NfcCacheManager.Current.ClearCache();
        return status;
    }
    #endregion

    #region Dynamic registers
    public byte[] ReadDynConfig(byte configId)
    {
        return ReadDynConfig(configId, mFlag, mUid);
    }

    public byte[] ReadDynConfig(byte configId, byte flag, byte[] uid)
    {
        return Transceive("readDynConfig", BuildFrame(ISO15693_CUSTOM_ST_CMD_READ_DYN_CONFIG, flag, uid, configId));
    }

    public byte WriteDynConfig(byte configId, byte value)
    {
        return WriteDynConfig(configId, value, mFlag, mUid);
    }

    public byte WriteDynConfig(byte configId, byte value, byte flag, byte[] uid)
    {
        return Transceive("writeDynConfig", BuildFrame(ISO15693_CUSTOM_ST_CMD_WRITE_DYN_CONFIG, flag, uid, configId, value))[0];
    }

    public byte[] FastReadDynConfig(byte configId)
    {
        return FastReadDynConfig(configId, mFlag, mUid);
    }

    public byte[] FastReadDynConfig(byte configId, byte flag, byte[] uid)
    {
        return Transceive("fastReadDynConfig", BuildFrame(ISO15693_CUSTOM_ST_CMD_FAST_READ_DYN_CONFIG, flag, uid, configId));
    }

    public byte FastWriteDynConfig(byte configId, byte value)
    {
        return FastWriteDynConfig(configId, value, mFlag, mUid);
    }

    public byte FastWriteDynConfig(byte configId, byte value, byte flag, byte[] uid)
    {
        return Transceive("fastWriteDynConfig", BuildFrame(ISO15693_CUSTOM_ST_CMD_FAST_WRITE_DYN_CONFIG, flag, uid, configId, value))[0];
    }
    #endregion

    #region Fast transfer mailbox
    /// <summary>
    /// Puts a message in the mailbox: length minus 1, then the data. Returns the reply, status
    /// byte first.
    /// </summary>
    public byte[] WriteMsg(byte lenMinus1, byte[] data, byte flag, byte[] uid)
    {
        return Transceive("writeMsg", BuildFrame(ISO15693_CUSTOM_ST_CMD_WRITE_MSG, flag, uid, MsgParameters(lenMinus1, data)));
    }

    public byte FastWriteMsg(byte lenMinus1, byte[] data, byte flag, byte[] uid)
    {
        return Transceive("fastWriteMsg", BuildFrame(ISO15693_CUSTOM_ST_CMD_FAST_WRITE_MSG, flag, uid, MsgParameters(lenMinus1, data)))[0];
    }

    /// <summary>
    /// Reads lenMinus1 + 1 bytes of the message from mbAddr; the reply is the status byte and the
    /// data.
    /// </summary>
    public byte[] ReadMsg(byte mbAddr, byte lenMinus1, byte flag, byte[] uid)
    {
        return Transceive("readMsg", BuildFrame(ISO15693_CUSTOM_ST_CMD_READ_MSG, flag, uid, mbAddr, lenMinus1));
    }

    public byte[] FastReadMsg(byte mbAddr, byte lenMinus1, byte flag, byte[] uid)
    {
        return Transceive("fastReadMsg", BuildFrame(ISO15693_CUSTOM_ST_CMD_FAST_READ_MSG, flag, uid, mbAddr, lenMinus1));
    }

    /// <summary>
    /// The reply is the status byte and the message length minus 1.
    /// </summary>
    public byte[] ReadMsgLength()
    {
        return Transceive("readMsgLength", BuildFrame(ISO15693_CUSTOM_ST_CMD_READ_MSG_LENGTH, mFlag, mUid));
    }

    public byte[] FastReadMsgLength()
    {
        return Transceive("fastReadMsgLength", BuildFrame(ISO15693_CUSTOM_ST_CMD_FAST_READ_MSG_LENGTH, mFlag, mUid));
    }

    private static byte[] MsgParameters(byte lenMinus1, byte[] data)
    {
        byte[] parameters = new byte[1 + lenMinus1 + 1];
        parameters[0] = lenMinus1;
        Array.Copy(data, 0, parameters, 1, lenMinus1 + 1);
        return parameters;
    }
    #endregion
}
