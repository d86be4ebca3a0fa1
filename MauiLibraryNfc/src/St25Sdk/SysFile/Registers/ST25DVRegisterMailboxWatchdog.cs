namespace MauiLibraryNfc.St25Sdk.SysFile.Registers
{
    /// <summary>
    ///  Class managing the mailbox if it is enable by RF. when ST25DV writes data in mailbox, it activate MailBox Watchdog that is managed by this register.
    /// </summary>
    class ST25DVRegisterMailboxWatchdog : STType5Register
    {
        /// <summary> Bit used for MB_WDG </summary>
        public const byte MB_WDG_BIT_MASK = 0x07;
        /// <summary> Bit usd for RFU </summary>
        public new const sbyte RFU_BIT_MASK = unchecked((sbyte)0xF8);

        /// <summary>
        /// Constructor
        /// <p><b>MBWDG_I2C =</b>0Eh</p>
        /// </summary>
        /// <param name="iso15693CustomCommand">the command to execute</param>
        /// <returns> a Class managing Mailbox WatchDog (MBWDG)</returns>
        public static ST25DVRegisterMailboxWatchdog NewInstance(Command.Iso15693CustomCommand iso15693CustomCommand)
        {
            // MB_WDG is at address 0x0E.
            return (new ST25DVRegisterMailboxWatchdog(iso15693CustomCommand, 0x0E, "MB_WDG", "Mail box Watch dog duration = Maximum time before message is automatically released", RegisterAccessRights.REGISTER_READ_WRITE, RegisterDataSize.REGISTER_DATA_ON_8_BITS));
        }

        /// <summary>
        /// Constructor
        /// </summary>  
        /// <param name="iso15693CustomCommand">the command to execute</param>  
        /// <param name="registerAddress">the address</param> 
        /// <param name="registerName">the name</param> 
        /// <param name="registerContentDescription"> description </param> 
        /// <param name="registerAccessRights">access</param> 
        /// <param name="registerDataSize">size of register </param> 
        public ST25DVRegisterMailboxWatchdog(Command.Iso15693CustomCommand iso15693CustomCommand,
        int registerAddress, string registerName, string registerContentDescription,
        RegisterAccessRights registerAccessRights, RegisterDataSize registerDataSize)
            : base(iso15693CustomCommand, registerAddress, registerName,
                    registerContentDescription, registerAccessRights, registerDataSize)
        {
            List<STRegister.STRegisterField> lListFields = new List<STRegister.STRegisterField>();

            // Per the formula text, MB_WDG = 4 gives 2^3*30 = 240 ms, MB_WDG = 7 gives 1920 ms,
            // and 0 means no timeout. The field is 3 bits, 0 to 7.
            lListFields.Add(new STRegister.STRegisterField(this, ST25DVRegisterMailboxWatchdogControl.MB_WDG.ToString(), "Watch dog duration = (2 ** (MB_WDG -1)) x 30 ms +/- 6 %\n"+
"If MB_WDG = 0, then watchdog duration is infinite\n", MB_WDG_BIT_MASK));
            sbyte nRFU = RFU_BIT_MASK;
            lListFields.Add(new STRegister.STRegisterField(this, ST25DVRegisterMailboxWatchdogControl.RFU.ToString(), "RFU\n", (byte)nRFU));

            CreateFieldHash(lListFields);
        }


        /// <summary>
        /// Gets the duration of watch dog in the msb of the register. accessor of MB_WDG field
        /// </summary>
        /// <returns>the msb of the register</returns>
        public byte MailboxWatchdog
        {
            get
            {
                // The getter reads only the masked 3-bit field, so the RFU bits never appear in
                // the result.
                return (byte)GetRegisterField(ST25DVRegisterMailboxWatchdogControl.MB_WDG.ToString()).Value;
            }
            set
            {
                string METHOD_NAME = "setMailboxWatchdog";

                // Any value above 7 fails this check and throws BAD_PARAMETER instead of being cut
                // down to 7 or less.
                int iValue = value & MB_WDG_BIT_MASK;
                if (iValue != value)
                {
                    throw new STException(METHOD_NAME, STExceptionCode.BAD_PARAMETER);
                }

                // The setter writes the whole register, so the RFU bits are written as 0 rather
                // than kept.
                SetRegisterValue(iValue);

            }

        }

    }
}
