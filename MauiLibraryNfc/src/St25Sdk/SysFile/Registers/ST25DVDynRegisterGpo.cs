/*
 * Models an ST25DV tag's 8-bit dynamic GPO control register, which turns GPO interrupt sources on
 * and off at run time. Each bit becomes a named field, keyed by the text of an ST25DVGPODynControl
 * value. IsGPOFieldEnabled reads a field back by that same text, so enum names and field names
 * must stay in step. This class defines no setter of its own.
 */
using MauiLibraryNfc.St25Sdk.Command;
using static MauiLibraryNfc.St25Sdk.SysFile.STRegister;

namespace MauiLibraryNfc.St25Sdk.SysFile.Registers
{
    internal class ST25DVDynRegisterGpo : STDynamicRegister
    {
        /// <summary>
        /// Bit 7. The literal does not fit in sbyte without unchecked, so the stored value is
        /// negative and is cast back to 0x80 where the field is built.
        /// </summary>
        public const sbyte GPO_EN_BIT_MASK = unchecked((sbyte)0b10000000);
        public const byte RF_WRITE_EN_BIT_MASK = 0b01000000;
        public const byte RF_GETMSG_BIT_MASK = 0b00100000;
        public const byte RF_PUTMSG_BIT_MASK = 0b00010000;
        public const byte FIELD_CHANGE_BIT_MASK = 0b00001000;
        public const byte RF_INTERRUPT_BIT_MASK = 0b00000100;
        public const byte RF_BUSY_BIT_MASK = 0b00000010;
        public const byte RF_USER_BIT_MASK = 0b00000001;


        public static ST25DVDynRegisterGpo NewInstance(Iso15693CustomCommand iso15693CustomCommand) {
            return new ST25DVDynRegisterGpo(iso15693CustomCommand,
                    ST25DVRegisterAddress.REGISTER_GPO_CONTROL_DYN,
                    "GPO Control Dyn",
                    "Dynamically enable/disable interrupts on GPO",
                    RegisterAccessRights.REGISTER_READ_WRITE,
                    RegisterDataSize.REGISTER_DATA_ON_8_BITS);
        }

        public ST25DVDynRegisterGpo(Iso15693CustomCommand iso15693CustomCommand, int registerAddress,
                              String registerName, String registerContentDescription, RegisterAccessRights registerAccessRights,
                              RegisterDataSize registerDataSize) : base(iso15693CustomCommand, registerAddress, registerName, registerContentDescription, registerAccessRights, registerDataSize) {

            List<STRegisterField> fields = new List<STRegisterField>();
            // Fields are added from bit 0 up to bit 7, one bit each. The order does not matter for
            // lookup, because lookup goes by name.
            fields.Add(new STRegisterField(this, ST25DVGPODynControl.RF_USER_EN.ToString(), "0: Disabled \n1: GPO output level is controlled by ManageGPO Command (set/reset)\n", RF_USER_BIT_MASK));
            fields.Add(new STRegisterField(this, ST25DVGPODynControl.RF_BUSY_EN.ToString(), "GPO output level change from RF command SOF to response EOF\n0: Disable \n1: GPO output level changes from RF command SOF to response EOF\n", RF_BUSY_BIT_MASK));
            fields.Add(new STRegisterField(this, ST25DVGPODynControl.RF_INTERRUPT_EN.ToString(), "0: Disabled\n1: GPO output level is controlled by Manage GPO Command (pulse)\n", RF_INTERRUPT_BIT_MASK));
            fields.Add(new STRegisterField(this, ST25DVGPODynControl.FIELD_CHANGE_EN.ToString(), "0: Disabled\n1: A pulse is emitted on GPO, when RF field appears or disappears\n", FIELD_CHANGE_BIT_MASK));
            fields.Add(new STRegisterField(this, ST25DVGPODynControl.RF_PUTMSG_EN.ToString(), "0: Disabled\n1: A pulse is emitted on GPO at completion of valid RF Write Message command\n", RF_PUTMSG_BIT_MASK));
            fields.Add(new STRegisterField(this, ST25DVGPODynControl.RF_GETMSG_EN.ToString(), "0: Disabled\n1: A pulse is emitted on GPO at completion of valid RF Read Message command\n", RF_GETMSG_BIT_MASK));
            fields.Add(new STRegisterField(this, ST25DVGPODynControl.RF_WRITE_EN.ToString(), "0: Disabled\n1: A pulse is emitted on GPO at completion of valid RF write operation in EEPROM\n", RF_WRITE_EN_BIT_MASK));
            // The unchecked byte cast restores 0x80 from the negative sbyte constant.
            fields.Add(new STRegisterField(this, ST25DVGPODynControl.GPO_EN.ToString(), "0: GPO output is disabled. GPO is High-Z (CMOS), 0 (Open Drain)\n1: GPO output is enabled. GPO outputs enabled interrupts\n", unchecked((byte)GPO_EN_BIT_MASK)));
            // Indexes the eight fields by name once they have all been added.
            CreateFieldHash(fields);
        }

        /// <summary>
        /// True when the named field's value is nonzero. The value comes from STRegisterField, as
        /// in the other dynamic registers.
        /// </summary>
        public bool IsGPOFieldEnabled(ST25DVGPODynControl gpoFieldVal) {
            return GetRegisterField(gpoFieldVal.ToString()).Value != 0x0;
        }
    }
}
