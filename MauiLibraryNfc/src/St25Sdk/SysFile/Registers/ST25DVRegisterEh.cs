namespace MauiLibraryNfc.St25Sdk.SysFile.Registers
{
    /// <summary>
    /// Configuration part of the system space for I2C access and static register before in RF memory 
    /// </summary>
    class ST25DVRegisterEh : STType5Register
    {
        /// <summary>Bit used for EH_MODE </summary>
        public const sbyte EH_MODE_BIT_MASK = (sbyte)0x01;
        /// <summary>Bit used to mask RFU part </summary>
        public const sbyte RFU_BIT_MASK = unchecked((sbyte)0xFE);

        /// <summary>
        /// Constructor 
        /// This method returns an instance of ST25DVRegisterEh
        /// </summary>
        /// <param name="iso15693CustomCommand">the command to execute </param>
        /// <returns>an instance of ST25DVRegisterEh </returns>
        public static ST25DVRegisterEh NewInstance(Command.Iso15693CustomCommand iso15693CustomCommand)
        {
            return (new ST25DVRegisterEh(iso15693CustomCommand, 0x02, "EH_MODE", "Energy Harvesting default strategy after power on", RegisterAccessRights.REGISTER_READ_WRITE, RegisterDataSize.REGISTER_DATA_ON_8_BITS));
        }

        /// <summary>
        /// Constructor 
        /// This method returns an instance of ST25DVRegisterEh
        /// </summary>
        /// <param name="iso15693CustomCommand">the command to execute </param>
        /// <param name="registerAddress"> the address of the register</param>
        /// <param name="registerName">name </param>
        /// <param name="registerContentDescription"> description</param>
        /// <param name="registerAccessRights">its rights</param>
        /// <param name="registerDataSize"> its size </param>
        public ST25DVRegisterEh(Command.Iso15693CustomCommand iso15693CustomCommand,
        int registerAddress, string registerName, string registerContentDescription,
        RegisterAccessRights registerAccessRights, RegisterDataSize registerDataSize)
            : base(iso15693CustomCommand, registerAddress, registerName,
                    registerContentDescription, registerAccessRights, registerDataSize)
        {
            // Fields are registered by bit mask, so the masks of one register must not overlap and
            // together cover all eight bits: 0x01 for EH_MODE and 0xFE for RFU give 0xFF.
            List<STRegister.STRegisterField> lListFields = new List<STRegister.STRegisterField>();

            lListFields.Add(new STRegister.STRegisterField(this,
                    ST25DVRegisterEhControl.EH_MODE.ToString(), "0: EH forced after boot\n1: EH on demand only\n", (byte)EH_MODE_BIT_MASK));
            // The mask is a signed byte because 0xFE does not fit in sbyte as a literal; the cast
            // to byte below gives back 0xFE with the same bits.
            sbyte registerAttributeRfu = unchecked(RFU_BIT_MASK);
            lListFields.Add(new STRegister.STRegisterField(this, ST25DVRegisterEhControl.RFU.ToString(), "RFU\n", (byte)registerAttributeRfu));

            // CreateFieldHash must run after every field is added, since lookups by name below go
            // through the hash built here.
            CreateFieldHash(lListFields);
        }

        /// <summary>
        /// give feedback if EH is enable
        /// </summary>
        /// <param name="ehField">one of the field name of Register EH</param>
        /// <returns> true if EH is enable</returns>
        public bool IsEHFieldEnabled(ST25DVRegisterEhControl ehField)
        {
            // Any nonzero field value counts as enabled; with the one-bit mask the value is only 0
            // or 1.
            return (GetRegisterField(ehField.ToString()).Value != 0);
        }


        /// <summary>
        /// Set EH
        /// </summary>
        /// <param name="ehField">one of the field name of Register EH</param>
        /// <param name="enable">true if EH is enable </param>
        /// <exception cref="STException"> (iso15693 error or internal error)  if error occurs.</exception>
        public void SetEH(ST25DVRegisterEhControl ehField, bool enable)
        {
            // The lookup uses the enum name as the key, so the enum member names must match the
            // field names given in the constructor.
            var field = GetRegisterField(ehField.ToString());
            // Writing through the field value changes only the EH_MODE bits and leaves the RFU
            // bits as they are.
            int lValue = enable ? 1 : 0;
            field.Value = lValue;
        }
    }
}
