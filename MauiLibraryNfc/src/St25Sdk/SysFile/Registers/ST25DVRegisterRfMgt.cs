using MauiLibraryNfc.St25Sdk.Command;

namespace MauiLibraryNfc.St25Sdk.SysFile.Registers
{
       /// <summary>
       /// RF Control interface included in RF element.
       /// </summary>
       class ST25DVRegisterRfMgt : STType5Register{
        /// <summary>bit used for RF_DISABLE</summary>
           public  const  byte RF_DISABLE_BIT_MASK = 0x01;
        /// <summary>bit used for RF_SLEEP</summary>
           public const  byte RF_SLEEP_BIT_MASK = 0x02;
        /// <summary>bit used for RFU</summary>
           public new  const  sbyte RFU_BIT_MASK = unchecked((sbyte) 0xFC);

        /// <summary>
        /// Create a new instance
        /// </summary>   
        /// <param name="iso15693CustomCommand">the command to execute</param>  
        /// <returns>The new instance according to the given value</returns>
        public static ST25DVRegisterRfMgt NewInstance(Iso15693CustomCommand iso15693CustomCommand)
        {
            // RF_MNGT is at address 0x03 and sets the RF interface state after power on.
            return (new ST25DVRegisterRfMgt(iso15693CustomCommand, 0x03, "RF_MNGT", "RF interface state after power on", RegisterAccessRights.REGISTER_READ_WRITE, RegisterDataSize.REGISTER_DATA_ON_8_BITS));
        }

        /// <summary>
        /// Constructor
        /// </summary>   
        /// <param name="iso15693CustomCommand">the command to execute</param>   
        /// <param name="registerAddress">registerAddress</param>
        /// <param name="registerName">registerName</param>
        /// <param name="registerContentDescription">registerContentDescription</param>
        /// <param name="registerAccessRights">registerAccessRights</param>
        /// <param name="registerDataSize">registerDataSize</param>
        public ST25DVRegisterRfMgt(Iso15693CustomCommand iso15693CustomCommand,
        int registerAddress, string registerName, string registerContentDescription,
        RegisterAccessRights registerAccessRights, RegisterDataSize registerDataSize) :
        base(iso15693CustomCommand, registerAddress, registerName, registerContentDescription,
                registerAccessRights, registerDataSize)
        {
            List<STRegister.STRegisterField> lListFields = new List<STRegister.STRegisterField>();

            // RF_DISABLE (0x01) and RF_SLEEP (0x02) are separate one-bit fields, and RFU 0xFC
            // covers the rest of the byte.
            lListFields.Add(new STRegister.STRegisterField(this, ST25DVRegisterRFMngtControl.RF_DISABLE.ToString(),
                    "0: RF commands executed\n"+
                    "1: RF commands no executed (error 0Fh returned)\n", RF_DISABLE_BIT_MASK));
            lListFields.Add(new STRegister.STRegisterField(this, ST25DVRegisterRFMngtControl.RF_SLEEP.ToString(),
                    "0: RF communication enabled\n"+
                    "1: RF communication disabled (ST25DV remains silent)\n", RF_SLEEP_BIT_MASK));

            // 0xFC is negative as an sbyte; the byte cast below gives back the same bit pattern.
            sbyte lFC = RFU_BIT_MASK;
            lListFields.Add(new STRegister.STRegisterField(this, ST25DVRegisterRFMngtControl.RFU.ToString(), "RFU\n", (byte)lFC));

            CreateFieldHash(lListFields);
        }

        /// <summary>
        /// checkers
        /// </summary>       
        /// <param name="fieldVal">the register field </param>
        /// <returns>true if the field is enabled</returns>
        public bool IsRFMngtFieldEnabled(ST25DVRegisterRFMngtControl fieldVal)
        {
            // Any nonzero value means the field is set; each field is a single bit.
            return (GetRegisterField(fieldVal.ToString()).Value != 0);
        }


        /// <summary>
        /// setter
        /// </summary>        
        /// <param name="fieldVal">the register field </param>
        /// <param name="enable">true to enable the field</param>
        public void SetRFMngt(ST25DVRegisterRFMngtControl fieldVal, bool enable)
        {
            // Setting one field through the field value leaves the other flag and the RFU bits as
            // they are.
            var field = GetRegisterField(fieldVal.ToString());
            int lValue = enable ? 1 : 0;
            field.Value = lValue;
        }
    }
}
