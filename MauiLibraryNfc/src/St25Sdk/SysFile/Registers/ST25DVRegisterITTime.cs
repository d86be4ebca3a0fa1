namespace MauiLibraryNfc.St25Sdk.SysFile.Registers
{
    /// <summary>
    /// This register is used to control GPO output pulse duration
    /// </summary>
    class ST25DVRegisterITTime : STType5Register
    {
        /// <summary>
        /// Bit of IT_TIME 
        /// </summary>
        public const byte IT_TIME_BIT_MASK = 0x07;
        /// <summary>
        /// Bits of RFU 
        /// </summary>
        public new const sbyte RFU_BIT_MASK = unchecked((sbyte)0xF8);

        /// <summary>
        /// Constructor </summary>
        /// <param name="iso15693CustomCommand">the command to execute</param>
        /// <returns>a register ST25DVRegisterITTime with default values</returns>
        public static ST25DVRegisterITTime NewInstance(Command.Iso15693CustomCommand iso15693CustomCommand)
        {
            // IT_Time is at address 0x01 and holds one 3-bit field, with the upper bits reserved.
            return (new ST25DVRegisterITTime(iso15693CustomCommand, 0x01, "IT_Time", "Interrupt pulse duration", RegisterAccessRights.REGISTER_READ_WRITE, RegisterDataSize.REGISTER_DATA_ON_8_BITS));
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
        public ST25DVRegisterITTime(Command.Iso15693CustomCommand iso15693CustomCommand,
        int registerAddress, string registerName, string registerContentDescription,
        RegisterAccessRights registerAccessRights, RegisterDataSize registerDataSize) :
        base(iso15693CustomCommand, registerAddress, registerName, registerContentDescription,
                registerAccessRights, registerDataSize)
        {

            List<STRegister.STRegisterField> lListFields = new List<STRegister.STRegisterField>();

            // The mask 0x07 covers bits 0 to 2, so the field holds 0 to 7. Example: 3 gives 301 -
            // 3*37.65 = 188 µs, which matches the 011 line of the table.
            lListFields.Add(new STRegister.STRegisterField(this, "IT_TIME",
                    "Pulse duration = 301us - IT_TIME x 37.65us +/- 2us\n" +
                            "000: Typical 301.18us duration\n" +
                            "001: Typical 263.53us duration\n" +
                            "010: Typical 225.88us duration\n" +
                            "011: Typical 188.24us duration\n" +
                            "100: Typical 150.59us duration\n" +
                            "101: Typical 112.94us duration\n" +
                            "110: Typical 75.25us duration\n" +
                            "111: Typical 37.65us duration\n", IT_TIME_BIT_MASK));
            // 0xF8 and 0x07 together cover the byte with no overlap.
            sbyte rfu_attribute = unchecked(RFU_BIT_MASK);
            lListFields.Add(new STRegister.STRegisterField(this, "RFU", "RFU", (byte)rfu_attribute));

            CreateFieldHash(lListFields);
        }

        /// <summary>
        /// Give feedback if ST25DVITTimeControl is on 
        /// </summary>
        /// <param name="iTTimeControl"> the time control field</param>
        /// <returns>return true if on</returns>
        public bool IsITTimeControlFieldEnabled(ST25DVITTimeControl iTTimeControl)
        {
            // Only the field named "IT_TIME" is read; the matching test against the given mode is
            // done by IsEnabled.
            var lValue = GetRegisterField("IT_TIME").Value;
            // This is true only when the field holds exactly the value of the given mode, so only
            // one mode can be enabled at a time.
            return (IsEnabled(lValue, iTTimeControl));
        }

        /// <summary>
        ///Set control mode of the IT  Setter remove previous mode is present.
        /// </summary>
        /// <param name="iTTimeControl"> with ST255DVITTimeControl enum</param>
        public void SetITTimeControl(ST25DVITTimeControl iTTimeControl)
        {
            // A mode outside ITIME_000 to ITIME_111 maps to 0, so the longest pulse gets set
            // without any error.
            int lComputedValue = ComputeRawValue(iTTimeControl);
            // The new value replaces the whole 3-bit field, which clears the previous mode in a
            // single write.
            GetRegisterField("IT_TIME").Value = lComputedValue;
        }

        /// <summary>
        /// Compute the field value from the given mode
        /// </summary>
        /// <param name="iTTimeControl"> ST55DVITTimeControl</param>
        /// <returns>the value as int</returns>
        private int ComputeRawValue(ST25DVITTimeControl iTTimeControl)
        {
            // Each mode maps to the number spelled in its name read as binary, from ITIME_000 = 0
            // to ITIME_111 = 7.
            int intValue = 0;

            switch (iTTimeControl)
            {
                case ST25DVITTimeControl.ITIME_000:
                    intValue = 0;
                    break;
                case ST25DVITTimeControl.ITIME_001:
                    intValue = 1;
                    break;
                case ST25DVITTimeControl.ITIME_010:
                    intValue = 2;
                    break;
                case ST25DVITTimeControl.ITIME_011:
                    intValue = 3;
                    break;
                case ST25DVITTimeControl.ITIME_100:
                    intValue = 4;
                    break;
                case ST25DVITTimeControl.ITIME_101:
                    intValue = 5;
                    break;
                case ST25DVITTimeControl.ITIME_110:
                    intValue = 6;
                    break;
                case ST25DVITTimeControl.ITIME_111:
                    intValue = 7;
                    break;
                default:
                    intValue = 0;
                    break;
            }

            return intValue;
        }
                
        /// <summary>
        /// Check  if fieldValue corresponding to the stitle value
        /// </summary>
        /// <param name="fieldValue">int</param>
        /// <param name="iTTimeControl">ST25DVITTimeControl</param>
        /// <returns>true if the field value matches the given mode</returns>
        bool IsEnabled(int fieldValue, ST25DVITTimeControl iTTimeControl)
        {
            // This uses the same mode-to-value table as ComputeRawValue; if that mapping changes,
            // this one must change with it.
            bool b;

            switch (iTTimeControl)
            {
                case ST25DVITTimeControl.ITIME_000:
                    b = (fieldValue == 0);
                    break;
                case ST25DVITTimeControl.ITIME_001:
                    b = (fieldValue == 1);
                    break;
                case ST25DVITTimeControl.ITIME_010:
                    b = (fieldValue == 2);
                    break;
                case ST25DVITTimeControl.ITIME_011:
                    b = (fieldValue == 3);
                    break;
                case ST25DVITTimeControl.ITIME_100:
                    b = (fieldValue == 4);
                    break;
                case ST25DVITTimeControl.ITIME_101:
                    b = (fieldValue == 5);
                    break;
                case ST25DVITTimeControl.ITIME_110:
                    b = (fieldValue == 6);
                    break;
                case ST25DVITTimeControl.ITIME_111:
                    b = (fieldValue == 7);
                    break;
                // An unknown mode is compared against 0, to match ComputeRawValue, which writes 0
                // for an unknown mode.
                default:
                    b = (fieldValue == 0);

                    break;


            }
            return b;
        }

    }
}
