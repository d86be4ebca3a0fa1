/*
 * Models an ST25DV tag's 8-bit dynamic mailbox control register, used for Fast Transfer Mode. It
 * holds one enable bit plus status bits for the host (serial) side and the RF side. Its fields are
 * STDynamicRegisterField objects, and their get and set calls take a useFastCommand flag. The
 * two-argument accessors pass false for that flag, and the three-argument forms let callers
 * choose. Fields are looked up by the text of an ST25DVMBControl value.
 */
using MauiLibraryNfc.St25Sdk.Command;
using static MauiLibraryNfc.St25Sdk.SysFile.STRegister;

namespace MauiLibraryNfc.St25Sdk.SysFile.Registers
{
    internal class ST25DVDynRegisterMb : STDynamicRegister
    {
        public const byte MB_EN_BIT_MASK = 0x01;
        public const byte HOST_PUT_MSG_BIT_MASK = 0x02;
        public const byte RF_PUT_MSG_BIT_MASK = 0x04;
        /// <summary>
        /// Mask 0x08 (bit 3) is skipped, so that bit has no field in this register.
        /// </summary>
        public const byte HOST_MISS_MSG_BIT_MASK = 0x10;
        public const byte RF_MISS_MSG_BIT_MASK = 0x20;
        public const byte HOST_CURRENT_MSG_BIT_MASK = 0x40;
        public const byte RF_CURRENT_MSG_BIT_MASK = 0x80;

        public static ST25DVDynRegisterMb NewInstance(Iso15693CustomCommand iso15693CustomCommand) {
            return new ST25DVDynRegisterMb(iso15693CustomCommand,
                    ST25DVRegisterAddress.REGISTER_MB_CONTROL_DYN,
                    "MB Control Dyn",
                    "Fast Transfer Mode control and status",
                    RegisterAccessRights.REGISTER_READ_WRITE,
                    RegisterDataSize.REGISTER_DATA_ON_8_BITS);
        }

        public ST25DVDynRegisterMb(Iso15693CustomCommand iso15693CustomCommand, int registerAddress,
                              string registerName, string registerContentDescription, RegisterAccessRights registerAccessRights,
                              RegisterDataSize registerDataSize) : base(iso15693CustomCommand, registerAddress, registerName, registerContentDescription, RegisterAccessRights.REGISTER_READ_WRITE, RegisterDataSize.REGISTER_DATA_ON_8_BITS) {

            List<STRegisterField> fields = new List<STRegisterField>();
            // Names are literal strings, but the accessors look them up with mbControl.ToString().
            // Each name must therefore equal an ST25DVMBControl member name exactly.
            fields.Add(new STDynamicRegisterField(this, "MB_EN", "0: (R/W) Disable Mail box\n" + "1: (R/W) Enable Mail box\n", MB_EN_BIT_MASK));
            fields.Add(new STDynamicRegisterField(this, "HOST_PUT_MSG", "0: (RO) Message put via serial interface is not set\n" + "1: (RO) Message put via serial interface is set\n", HOST_PUT_MSG_BIT_MASK));
            fields.Add(new STDynamicRegisterField(this, "RF_PUT_MSG", "0: (RO) Message put via radio interface is not set\n" + "1: (RO) Message put via radio interface is set\n", RF_PUT_MSG_BIT_MASK));
            fields.Add(new STDynamicRegisterField(this, "HOST_MISS_MSG", "0: (RO) Message read via serial interface\n" + "1: (RO) Message not read via serial interface\n", HOST_MISS_MSG_BIT_MASK));
            fields.Add(new STDynamicRegisterField(this, "RF_MISS_MSG", "0: (RO) Message read via radio interface\n" + "1: (RO) Message not read via radio interface\n", RF_MISS_MSG_BIT_MASK));
            fields.Add(new STDynamicRegisterField(this, "HOST_CURRENT_MSG", "0: No message or message not coming from I2C\n" + "1: Current Message in FTM mailbox comes from I2\n", HOST_CURRENT_MSG_BIT_MASK));
            fields.Add(new STDynamicRegisterField(this, "RF_CURRENT_MSG", "0: No message or message not coming from RF\n" + "1: Current Message in FTM mailbox comes from RF\n", RF_CURRENT_MSG_BIT_MASK));

            CreateFieldHash(fields);
        }

        public bool IsMBFieldEnabled(ST25DVMBControl mbControl) {
            // Defaults to the normal, non-fast command.
            return IsMBFieldEnabled(mbControl, false);
        }

        public bool IsMBFieldEnabled(ST25DVMBControl mbControl, bool useFastCommand) {
            // GetDynRegisterField returns the dynamic field type, whose GetValue accepts the
            // fast-command flag. Any nonzero value means set.
            return GetDynRegisterField(mbControl.ToString()).GetValue(useFastCommand) != 0x0;
        }

        public void SetMB(ST25DVMBControl mbControl, bool enable) {
            // Defaults to the normal, non-fast command.
            SetMB(mbControl, enable, false);
        }

        public void SetMB(ST25DVMBControl mbControl, bool enable, bool useFastCommand) {
            // Writes 1 or 0 into the named field, passing the fast-command choice through to
            // SetValue.
            GetDynRegisterField(mbControl.ToString()).SetValue(enable ? (byte)0x01 : (byte)0x00, useFastCommand);
        }

    }
}
