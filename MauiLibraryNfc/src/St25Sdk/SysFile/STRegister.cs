using MauiLibraryNfc.St25Sdk.Command;
using MauiLibraryNfc.St25Sdk.Utils;

namespace MauiLibraryNfc.St25Sdk.SysFile;

/// <summary>
/// One 8-bit tag register made of named bit fields. The value is read from the tag on first use
/// and kept until InvalidateCache; a write goes to the tag and updates the kept value. Subclasses
/// give the commands that read and write it.
/// </summary>
internal abstract class STRegister
{
    protected Iso15693CustomCommand mIso15693CustomCommand;
    protected int mRegisterAddress;
    protected string mRegisterName;
    protected string mRegisterContentDescription;
    protected RegisterAccessRights mRegisterAccessRights;
    protected RegisterDataSize mRegisterDataSize;

    protected int mRegisterValue;
    protected bool mCacheInvalidated = true;
    private Dictionary<string, STRegisterField> mFieldHash = new Dictionary<string, STRegisterField>();

    protected STRegister(Iso15693CustomCommand iso15693CustomCommand, int registerAddress, string registerName,
        string registerContentDescription, RegisterAccessRights registerAccessRights, RegisterDataSize registerDataSize)
    {
        mIso15693CustomCommand = iso15693CustomCommand;
        mRegisterAddress = registerAddress;
        mRegisterName = registerName;
        mRegisterContentDescription = registerContentDescription;
        mRegisterAccessRights = registerAccessRights;
        mRegisterDataSize = registerDataSize;
    }

    public int Address => mRegisterAddress;

    public string Name => mRegisterName;

    protected void CreateFieldHash(List<STRegisterField> fields)
    {
        foreach (STRegisterField field in fields)
        {
            mFieldHash[field.Name] = field;
        }
    }

    /// <summary>
    /// Null when the register has no field of that name.
    /// </summary>
    public STRegisterField GetRegisterField(string fieldName)
    {
        mFieldHash.TryGetValue(fieldName, out STRegisterField field);
        return field;
    }

    public int GetRegisterValue()
    {
        if (mCacheInvalidated)
        {
            mRegisterValue = ReadRegisterValue();
            mCacheInvalidated = false;
        }
        return mRegisterValue;
    }

    public void SetRegisterValue(int value)
    {
        string TAG = "SetRegisterValue";
        if (mRegisterAccessRights == RegisterAccessRights.REGISTER_READ_ONLY)
        {
            throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
        }
        WriteRegisterValue(value);
        mRegisterValue = value;
        mCacheInvalidated = false;
    }

    public void InvalidateCache()
    {
        mCacheInvalidated = true;
    }

    protected abstract int ReadRegisterValue();

    protected abstract void WriteRegisterValue(int value);

    /// <summary>
    /// The bits of the owner register selected by the mask, shifted down.
    /// </summary>
    public class STRegisterField
    {
        protected readonly STRegister mOwner;
        protected readonly BitField mBitField;

        public STRegisterField(STRegister owner, string name, string description, int mask)
        {
            mOwner = owner;
            Name = name;
            Description = description;
            Mask = mask & 0xFF;
            mBitField = new BitField(Mask);
        }

        public string Name { get; }

        public string Description { get; }

        public int Mask { get; }

        /// <summary>
        /// Setting writes the whole register with only this field changed.
        /// </summary>
        public int Value
        {
            get => mBitField.GetValue(mOwner.GetRegisterValue());
            set => mOwner.SetRegisterValue(ComputeRegisterValue(mOwner.GetRegisterValue(), value));
        }

        /// <summary>
        /// regValue with this field replaced by fieldValue.
        /// </summary>
        public int ComputeRegisterValue(int regValue, int fieldValue)
        {
            return mBitField.SetValue(regValue, fieldValue);
        }
    }
}
