using MauiLibraryNfc.St25Sdk.Command;

namespace MauiLibraryNfc.St25Sdk.SysFile.Registers;

/// <summary>
/// Dynamic register, read with Read Dynamic Configuration (0xAD, fast 0xCD) and written with
/// Write Dynamic Configuration (0xAE, fast 0xCE). Its value changes on its own, so the fields
/// read it again on each GetValue.
/// </summary>
internal class STDynamicRegister : STRegister
{
    public STDynamicRegister(Iso15693CustomCommand iso15693CustomCommand, int registerAddress, string registerName,
        string registerContentDescription, RegisterAccessRights registerAccessRights, RegisterDataSize registerDataSize)
        : base(iso15693CustomCommand, registerAddress, registerName, registerContentDescription, registerAccessRights, registerDataSize)
    {
    }

    public STDynamicRegisterField GetDynRegisterField(string fieldName)
    {
        return GetRegisterField(fieldName) as STDynamicRegisterField;
    }

    protected override int ReadRegisterValue()
    {
        return ReadRegisterValue(false);
    }

    protected override void WriteRegisterValue(int value)
    {
        WriteRegisterValue(value, false);
    }

    /// <summary>
    /// Reads the register from the tag and keeps the value.
    /// </summary>
    public int ReadRegisterValue(bool useFastCommand)
    {
        string TAG = "ReadRegisterValue";
        byte[] response = useFastCommand
            ? mIso15693CustomCommand.FastReadDynConfig((byte)mRegisterAddress)
            : mIso15693CustomCommand.ReadDynConfig((byte)mRegisterAddress);
        if (response.Length < 2)
        {
            throw new STException(TAG, STExceptionCode.CMD_FAILED, response);
        }
        mRegisterValue = response[1];
        mCacheInvalidated = false;
        return mRegisterValue;
    }

    public void WriteRegisterValue(int value, bool useFastCommand)
    {
        if (useFastCommand)
        {
            mIso15693CustomCommand.FastWriteDynConfig((byte)mRegisterAddress, (byte)value);
        }
        else
        {
            mIso15693CustomCommand.WriteDynConfig((byte)mRegisterAddress, (byte)value);
        }
        mRegisterValue = value;
        mCacheInvalidated = false;
    }

    /// <summary>
    /// Field of a dynamic register; each access goes to the tag, with the normal or the fast
    /// command.
    /// </summary>
    public class STDynamicRegisterField : STRegisterField
    {
        public STDynamicRegisterField(STDynamicRegister owner, string name, string description, int mask)
            : base(owner, name, description, mask)
        {
        }

        private STDynamicRegister Owner => (STDynamicRegister)mOwner;

        public int GetValue(bool useFastCommand)
        {
            return mBitField.GetValue(Owner.ReadRegisterValue(useFastCommand));
        }

        public void SetValue(int value, bool useFastCommand)
        {
            int regValue = Owner.ReadRegisterValue(useFastCommand);
            Owner.WriteRegisterValue(ComputeRegisterValue(regValue, value), useFastCommand);
        }
    }
}
