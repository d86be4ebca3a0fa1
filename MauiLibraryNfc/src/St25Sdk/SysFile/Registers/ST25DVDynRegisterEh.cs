/*
 * Models an ST25DV tag's 8-bit dynamic energy-harvesting register as named bit fields. NewInstance
 * fills in the register address, labels, read/write access and data size. The constructor builds
 * one field per bit mask and then indexes the fields by name. IsEHFieldEnabled and SetEH find a
 * field by the enum value's ToString text, so the enum names must match the names given to the
 * fields here.
 */
using MauiLibraryNfc.St25Sdk.Command;
using static MauiLibraryNfc.St25Sdk.SysFile.STRegister;

namespace MauiLibraryNfc.St25Sdk.SysFile.Registers
{
    internal class ST25DVDynRegisterEh : STDynamicRegister
    {
        public const byte EH_EN_BIT_MASK = 0x01;
        public const byte EH_ON_BIT_MASK = 0x02;
        public const byte FIELD_ON_BIT_MASK = 0x04;
        public const byte VCC_ON_BIT_MASK = 0x08;
        /// <summary>
        /// Covers the upper four bits. The sbyte type forces an unchecked literal, and the value is
        /// cast back to byte when its field is built.
        /// </summary>
        public const sbyte RFU_ON_BIT_MASK = unchecked((sbyte)0xF0);

        public static ST25DVDynRegisterEh NewInstance(Iso15693CustomCommand iso15693CustomCommand) {
            return new ST25DVDynRegisterEh(iso15693CustomCommand,
                    ST25DVRegisterAddress.REGISTER_EH_CONTROL_DYN,
                    "EH Control Dyn",
                    "Energy Harvesting management and usage status",
                    RegisterAccessRights.REGISTER_READ_WRITE,
                    RegisterDataSize.REGISTER_DATA_ON_8_BITS);
        }

        public ST25DVDynRegisterEh(Iso15693CustomCommand iso15693CustomCommand, int registerAddress,
                                   String registerName, String registerContentDescription, RegisterAccessRights registerAccessRights,
                                   RegisterDataSize registerDataSize) : base(iso15693CustomCommand, registerAddress, registerName, registerContentDescription, registerAccessRights, registerDataSize) {
            List<STRegisterField> fields = new List<STRegisterField>();

            // Each name comes from the ST25DVEHControl value's text, which is the key the
            // accessors below use for lookup.
            fields.Add(new STRegisterField(this, ST25DVEHControl.EH_EN.ToString(), "0: (R/W) Disable Energy Harvesting\n" +
                                                                                   "1: (R/W) Enable Energy Harvesting\n",
                    EH_EN_BIT_MASK));
            fields.Add(new STRegisterField(this, ST25DVEHControl.EH_ON.ToString(), "0: (RO) Energy Harvesting state is inactive\n" +
                                                                                  "1: (RO) Energy Harvesting state is active\n",
                    EH_ON_BIT_MASK));
            fields.Add(new STRegisterField(this, ST25DVEHControl.FIELD_ON.ToString(), "0: (RO) RF state is inactive\n" +
                                                                                    "1: (RO) RF state is active\n",
                    FIELD_ON_BIT_MASK));
            fields.Add(new STRegisterField(this, ST25DVEHControl.VCC_ON.ToString(), "0: (RO) VCC state is inactive\n" +
                                                                                 "1: (RO) VCC state is active\n",
                    VCC_ON_BIT_MASK));
            // The unchecked cast turns the sbyte value back into the byte 0xF0, so this field
            // spans bits 4 to 7.
            fields.Add(new STRegisterField(this, "RFU", "RFU", unchecked((byte)RFU_ON_BIT_MASK)));
            // Runs after the list is complete, so every field added above is indexed.
            CreateFieldHash(fields);
        }

        public bool IsEHFieldEnabled(ST25DVEHControl ehControl) {
            // Any nonzero field value counts as enabled.
            return GetRegisterField(ehControl.ToString()).Value != 0x0;
        }

        public void SetEH(ST25DVEHControl ehControl, bool enable) {
            // Writes 1 for enable and 0 for disable into the named field.
            GetRegisterField(ehControl.ToString()).Value = enable ? (byte)0x01 : (byte)0x00;
        }


    }

}
