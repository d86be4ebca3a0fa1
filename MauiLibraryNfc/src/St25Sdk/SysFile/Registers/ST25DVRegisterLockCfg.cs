using MauiLibraryNfc.St25Sdk.Command;

namespace MauiLibraryNfc.St25Sdk.SysFile.Registers
{
    /// <summary>
    /// This register locks the sector security status bits of all the sectors.
    /// </summary>
    class ST25DVRegisterLockCfg : STType5Register
    {
        /// <summary>Bit used for LOCK_CFG field</summary>
        public const byte LOCK_CFG_BIT_MASK = 0x01;
        /// <summary>Bit used for rfu field</summary>
        public new const sbyte RFU_BIT_MASK = unchecked((sbyte)0xFE);

        /// <summary>
        /// new Instance using lock address and size
        /// </summary>  
        /// <param name="iso15693CustomCommand">the command to execute</param>    
        /// <returns> a new instance of </returns>
        public static ST25DVRegisterLockCfg NewInstance(Iso15693CustomCommand iso15693CustomCommand)
        {
            // LockCfg is at address 0x0F; per its description, setting it stops the system
            // configuration from being changed over RF.
            return (new ST25DVRegisterLockCfg(iso15693CustomCommand, 0x0F, "LockCfg", "Disable System Configuration change by RF", RegisterAccessRights.REGISTER_READ_WRITE, RegisterDataSize.REGISTER_DATA_ON_8_BITS));
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="iso15693CustomCommand">the command to execute</param>   
        /// <param name="registerAddress">its address</param>
        /// <param name="registerName">its name</param>
        /// <param name="registerContentDescription">its description</param>
        /// <param name="registerAccessRights">its rights</param>
        /// <param name="registerDataSize">its size</param>
        public ST25DVRegisterLockCfg(Command.Iso15693CustomCommand iso15693CustomCommand,
        int registerAddress, string registerName, string registerContentDescription,
        RegisterAccessRights registerAccessRights, RegisterDataSize registerDataSize)
            : base(iso15693CustomCommand, registerAddress, registerName,
                   registerContentDescription, registerAccessRights, registerDataSize)
        {

            List<STRegister.STRegisterField> lListFields = new List<STRegister.STRegisterField>();

            // The mask 0x01 covers bit 0 alone, and the RFU mask 0xFE below covers the other seven
            // bits.
            lListFields.Add(new STRegister.STRegisterField(this, ST25DVRegisterLockCfgCtrl.LOCK_CFG.ToString(),
                    "0: Configuration is unlocked\n"+
                    "1: Configuration is locked\n", LOCK_CFG_BIT_MASK));

            sbyte lRfuBits = unchecked(RFU_BIT_MASK);
            sbyte rfu_attributes = lRfuBits;
            lListFields.Add(new STRegister.STRegisterField(this, ST25DVRegisterLockCfgCtrl.RFU.ToString(), "RFU\n", (byte)rfu_attributes));

            // Name lookups by the LockCfg control enum names depend on the hash built here.
            CreateFieldHash(lListFields);
        }

        /**
        * Check the status of LOCK_CFG
        * @return true if LOCK_CFG is on, otherwise, false
        */
        public bool IsLockCfgEnabled()
        {
            // Any nonzero value means locked; the field is a single bit.
            return (GetRegisterField(ST25DVRegisterLockCfgCtrl.LOCK_CFG.ToString()).Value != 0);
        }

        /// <summary>
        /// Enable or disable the LOCK_CFG
        /// </summary> 
        public bool LockCfgMode
        {
            set
            {
                // This is a write-only property; read the state with IsLockCfgEnabled.
                var @field = GetRegisterField(ST25DVRegisterLockCfgCtrl.LOCK_CFG.ToString());
                int lValue = value ? 1 : 0;
                // The value is set through the field, so the RFU bits keep their content.
                @field.Value = lValue;
            }
        }

    }
}
