namespace MauiLibraryNfc.St25Sdk.SysFile.Registers
{
    /// <summary> 
    ///  GPO interrupt control register
    /// </summary>
    class ST25DVRegisterGpo : STType5Register
    {
        /// <summary> Bit used for GPO_EN</summary>
        public new const sbyte GPO_EN_BIT_MASK = unchecked((sbyte)0x80);
        /// <summary>  Bit used for RF_WRITE_EN </summary>
        public const byte RF_WRITE_EN_BIT_MASK = 0x40;
        /// <summary>  Bit used for RF_GETMSG_EN </summary>
        public const byte RF_GETMSG_BIT_MASK = 0x20;
        /// <summary> Bit used for RF_PUTMSG_EN</summary>
        public const byte RF_PUTMSG_BIT_MASK = 0x10;
        /// <summary> Bit used for FIELD_CHANGE_EN</summary>
        public const byte FIELD_CHANGE_BIT_MASK = 0x08;
        /// <summary> Bit used for RF_INTERUPT_EN</summary>
        public const byte RF_INTERUPT_BIT_MASK = 0x04;
        /// <summary> Bit used for RF_ACTIVITY_EN</summary>
        public const byte RF_ACTIVITY_BIT_MASK = 0x02;
        /// <summary>Bit used for RF_USER_EN </summary>
        public const byte RF_USER_BIT_MASK = 0x01;

        /// <summary>
        /// new instance using interrupt address and size
        /// </summary>
        /// <param name="iso15693CustomCommand">the command to execute</param>
        /// <returns> a new instance of ST25DVRegisterGPO</returns>
        public static ST25DVRegisterGpo NewInstance(Command.Iso15693CustomCommand iso15693CustomCommand)
        {
            // GPO is at address 0x00; the other registers in this family sit at 0x01 to 0x0F.
            return (new ST25DVRegisterGpo(iso15693CustomCommand, 0x00, "GPO", "Enable/disable ITs on GPO", RegisterAccessRights.REGISTER_READ_WRITE, RegisterDataSize.REGISTER_DATA_ON_8_BITS));
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="iso15693CustomCommand">the command to execute</param>
        /// <param name="registerAddress">its address</param>
        /// <param name="registerName">its name</param>
        /// <param name="registerContentDescription">its description</param>
        /// <param name="registerAccessRights">its accessRights</param>
        /// <param name="registerDataSize">its size</param>
        public ST25DVRegisterGpo(Command.Iso15693CustomCommand iso15693CustomCommand,
         int registerAddress, string registerName, string registerContentDescription,
         RegisterAccessRights registerAccessRights, RegisterDataSize registerDataSize) :
        base(iso15693CustomCommand, registerAddress, registerName, registerContentDescription,
                registerAccessRights, registerDataSize)
        {
            string lEnableDisableDescription = "0: Disable\n1: Enable\n";
            List<STRegister.STRegisterField> lListFields = new List<STRegister.STRegisterField>();

            // The eight one-bit masks from 0x01 to 0x80 cover the byte with no gaps and no
            // overlap, so there is no RFU field in this register.
            lListFields.Add(new STRegister.STRegisterField(this, ST25DVGPOControl.RF_USER_EN.ToString(),
                    "GPO output level is controlled by Manage GPO Command (set/reset)\n"+ lEnableDisableDescription, RF_USER_BIT_MASK));
            lListFields.Add(new STRegister.STRegisterField(this, ST25DVGPOControl.RF_ACTIVITY_EN.ToString(),
                    "GPO output level change from RF command SOF to response EOF\n"+ lEnableDisableDescription, RF_ACTIVITY_BIT_MASK));
            lListFields.Add(new STRegister.STRegisterField(this, ST25DVGPOControl.RF_INTERRUPT_EN.ToString(),
                    "GPO output level is controlled by Manage GPO Command (pulse)\n"+ lEnableDisableDescription, RF_INTERUPT_BIT_MASK));

            lListFields.Add(new STRegister.STRegisterField(this, ST25DVGPOControl.FIELD_CHANGE_EN.ToString(),
                     "A pulse is emitted on GPO, when RF field appears or disappears\n"+ lEnableDisableDescription, FIELD_CHANGE_BIT_MASK));

            lListFields.Add(new STRegister.STRegisterField(this, ST25DVGPOControl.RF_PUTMSG_EN.ToString(),
                     "A pulse is emitted on GPO at completion of valid RF Write Message command\n"+ lEnableDisableDescription, RF_PUTMSG_BIT_MASK));
            lListFields.Add(new STRegister.STRegisterField(this, ST25DVGPOControl.RF_GETMSG_EN.ToString(),
                     "A pulse is emitted on GPO at completion of valid RF Read Message command\n"+ lEnableDisableDescription, RF_GETMSG_BIT_MASK));
            lListFields.Add(new STRegister.STRegisterField(this, ST25DVGPOControl.RF_WRITE_EN.ToString(),
                     "A pulse is emitted on GPO at completion of valid RF write operation in EEPROM\n"+ lEnableDisableDescription, RF_WRITE_EN_BIT_MASK));

            // GPO_EN is the top bit, so its mask is a negative sbyte (-128); the byte cast below
            // gives back 0x80.
            sbyte nGPO_EN = GPO_EN_BIT_MASK;
            lListFields.Add(new STRegister.STRegisterField(this, ST25DVGPOControl.GPO_EN.ToString(),
                    "0: GPO output is disabled. GPO is High-Z (CMOS), 0 (Open Drain)" +
                    "\n1: GPO output is enabled. GPO outputs enabled interrupts\n", (byte)nGPO_EN));

            CreateFieldHash(lListFields);
        }
        /// <summary>
        /// checkers
        /// </summary>
        /// <param name="gpoControl">field</param>
        /// <returns> give feedback if gpoControl is enable </returns>
        public bool IsGPOFieldEnabled(ST25DVGPOControl gpoControl)
        {
            // Any nonzero field value counts as enabled; each field is a single bit, so its value
            // is 0 or 1.
            return (GetRegisterField(gpoControl.ToString()).Value != 0);
        }

        /// <summary>
        /// Set GPO - with value
        /// </summary>   
        /// <param name="enable"> true/false</param>
        /// <param name="value">not the value but as an index</param>
        /// <param name="gpoControl"> e.g. gpoControl.GPO_EN to set </param>
        public void SetGPO(byte value, ST25DVGPOControl gpoControl, bool enable)
        {
            // The field is looked up only for its mask; this overload never changes the field's
            // own stored value.
            var field = GetRegisterField(gpoControl.ToString());


            // The value argument is the base byte that gets merged, and the unsigned conversion
            // keeps a byte such as 0x80 from becoming negative.
            int lValue = Utils.Helper.ConvertByteToUnsignedInt(value);
            // Example, assuming ComputeRegisterValue replaces the masked bits: a base of 0x00 with
            // RF_USER_EN enabled gives 0x01.
            int newValue = field.ComputeRegisterValue(lValue, enable ? 1 : 0);
            // This writes the whole register from the given base, not from the current value, so
            // bits not set in value are cleared.
            SetRegisterValue(newValue);
        }

        /// <summary>
        /// Set GPO - without value 
        /// </summary>
        /// <param name="gpoControl">field </param>
        /// <param name="enable">enable true/false</param>
        public void SetGPO(ST25DVGPOControl gpoControl, bool enable)
        {
            // Unlike the overload above, this one changes only this field's bit and keeps the
            // other bits as they are.
            GetRegisterField(gpoControl.ToString()).Value = enable ? 1 : 0;
        }
    }
}
