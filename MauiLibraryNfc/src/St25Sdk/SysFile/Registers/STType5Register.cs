/*
 * Backs STRegister with the static register commands, so its kept value and bit fields go through
 * Read and Write Configuration.
 */
using MauiLibraryNfc.St25Sdk.Command;

namespace MauiLibraryNfc.St25Sdk.SysFile.Registers;

/// <summary>
/// Static configuration register, read with Read Configuration (0xA0) and written with Write
/// Configuration (0xA1).
/// </summary>
internal class STType5Register : STRegister
{
    public STType5Register(Iso15693CustomCommand iso15693CustomCommand, int registerAddress, string registerName,
        string registerContentDescription, RegisterAccessRights registerAccessRights, RegisterDataSize registerDataSize)
        : base(iso15693CustomCommand, registerAddress, registerName, registerContentDescription, registerAccessRights, registerDataSize)
    {
    }

    protected override int ReadRegisterValue()
    {
        string TAG = "ReadRegisterValue";
        // ReadConfig answers from NfcCacheManager until some WriteConfig clears that cache, so
        // this may not reach the tag.
        byte[] response = mIso15693CustomCommand.ReadConfig((byte)mRegisterAddress);
        if (response.Length < 2)
        {
            throw new STException(TAG, STExceptionCode.CMD_FAILED, response);
        }
        // The reply is the status byte then the value: {0x00, 0x05} gives 5.
        return response[1];
    }

    protected override void WriteRegisterValue(int value)
    {
        // Only the low byte is sent: 0x1A5 writes 0xA5.
        mIso15693CustomCommand.WriteConfig((byte)mRegisterAddress, (byte)value);
    }
}
