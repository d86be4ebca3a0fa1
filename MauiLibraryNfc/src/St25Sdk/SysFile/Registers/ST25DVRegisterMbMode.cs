using MauiLibraryNfc.St25Sdk.Command;

namespace MauiLibraryNfc.St25Sdk.SysFile.Registers
{
    /// <summary>
    /// Register for the Fast Transfer Mode state after power on
    /// </summary>
    class ST25DVRegisterMbMode : STType5Register
    {
        /// <summary>bit of MB_MODE</summary>
        public const byte MB_MODE_BIT_MASK = 0x01;
        /// <summary>bit of RFU</summary>
        public new const sbyte RFU_BIT_MASK = unchecked((sbyte)0xFE);

        /// <summary>
        /// new instance of register
        /// </summary> 
        /// <param name="iso15693CustomCommand">the command to execute</param> 
        /// <returns>a new instance of ST25DVRegisterMbMode</returns> 
        public static ST25DVRegisterMbMode NewInstance(Iso15693CustomCommand iso15693CustomCommand)
        {
            // MB_MODE is at address 0x0D; per its description it only authorizes Fast Transfer
            // Mode, which is switched on through a separate dynamic register.
            return (new ST25DVRegisterMbMode(iso15693CustomCommand, 0x0D, "MB_MODE", "Fast Transfer Mode state after power on", RegisterAccessRights.REGISTER_READ_WRITE, RegisterDataSize.REGISTER_DATA_ON_8_BITS));
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="iso15693CustomCommand">iso15693CustomCommand</param>
        ///  <param name="registerAddress">registerAddress</param>
        /// <param name="registerName">registerName</param>
        /// <param name="registerContentDescription">registerContentDescription</param>
        /// <param name="registerAccessRights">registerAccessRights</param>
        /// <param name="registerDataSize">registerDataSize</param>
        public ST25DVRegisterMbMode(Iso15693CustomCommand iso15693CustomCommand,
        int registerAddress, string registerName, string registerContentDescription,
        RegisterAccessRights registerAccessRights, RegisterDataSize registerDataSize)
            : base(iso15693CustomCommand, registerAddress, registerName,
                   registerContentDescription, registerAccessRights, registerDataSize)
        {
            List<STRegister.STRegisterField> lListFields = new List<STRegister.STRegisterField>();

            // The mask 0x01 covers bit 0 alone, and RFU 0xFE covers the other bits.
            lListFields.Add(new STRegister.STRegisterField(this, ST25DVRegisterMBControl.MB_MODE.ToString(), "0: Enabling Fast Transfer Mode is forbidden\n"+
"1: Enabling Fast Transfer Mode is authorized. Fast Transfer Mode activation can be done through the Dynamic Register 'MB_CTRL_Dyn'\n"
, MB_MODE_BIT_MASK));

            sbyte attribute = unchecked(RFU_BIT_MASK);
            lListFields.Add(new STRegister.STRegisterField(this, ST25DVRegisterMBControl.RFU.ToString(), "RFU\n", (byte)attribute));

            CreateFieldHash(lListFields);
        }


        /// <summary>
        /// Give feedback if even mode is enable
        /// </summary>      
        public bool IsMBModeEnabled()
        {
            // Any nonzero value means Fast Transfer Mode is authorized.
            return (GetRegisterField(ST25DVRegisterMBControl.MB_MODE.ToString()).Value != 0);
        }

        /// <summary>
        /// Set mode register
        /// </summary>       
        public bool MBMode  
        {set
            {
                  // This is a write-only property; use IsMBModeEnabled to read the state.
                  var @field= GetRegisterField(ST25DVRegisterMBControl.MB_MODE.ToString());
                  int lValue = value ? 1 : 0;
                  @field.Value= lValue;
            }

        }

    }
}
