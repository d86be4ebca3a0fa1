/*
 * Models one 8-bit security-status register for a single memory area. The factory turns an area
 * index into a register address and name. The constructor splits the byte into a password-control
 * field (mask 0x03), a read/write-protection field (mask 0x0C) and an RFU field (mask 0xF0). The
 * properties and setter turn those fields' values into enums and back, looking fields up by names
 * built from the stored area id. Area 1 is handled apart from the others, because its reads stay
 * allowed under every protection code.
 */
namespace MauiLibraryNfc.St25Sdk.SysFile.Registers
{
    /// <summary>
    /// Class to manage security status for area 1 to 4
    /// </summary>
    class ST25DVRegisterRfAiSS : STType5Register
    {
        /// <summary>
        /// Area number fixed at construction. It is used to build the field names
        /// "PWD_CTRL_A&lt;n&gt;" and "RW_PROTECTION_A&lt;n&gt;" for every lookup, and to choose the
        /// area-1 or other-area protection rules.
        /// </summary>
        private int mAreaId;
        /// <summary>Factory for new instance of object</summary> 
        ///<param name="iso15693CustomCommand">the command to execute</param> 
        /// <param name="index">index of area</param>
        /// <returns>new instance of ST25DVRegisterRfAiSS</returns>
        public static ST25DVRegisterRfAiSS NewInstance(Command.Iso15693CustomCommand iso15693CustomCommand,
        int index)
        {
            // The register name embeds the index, e.g. index 2 gives "RFA2SS".
            string endAiName = "RFA" + index.ToString() + "SS";
            string endAiContentDescription = "Area " + index + " Security Status for RF access protection";
            // Starting value, so an index outside 1 to 4 matches no case and keeps address 0x04.
            int endAiAddress = 0x04;
            // Addresses go up in steps of two: area n maps to 0x04 + 2*(n-1), e.g. area 3 gives
            // 0x08.
            switch (index)
            {
                case 1:
                    endAiAddress = 0x04;
                    break;
                case 2:
                    endAiAddress = 0x06;
                    break;
                case 3:
                    endAiAddress = 0x08;
                    break;
                case 4:
                    endAiAddress = 0x0a;
                    break;
            }
            return (new ST25DVRegisterRfAiSS(iso15693CustomCommand, index, endAiAddress, endAiName, endAiContentDescription, RegisterAccessRights.REGISTER_READ_WRITE, RegisterDataSize.REGISTER_DATA_ON_8_BITS));
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="iso15693CustomCommand">the command to execute</param> 
        /// <param name="areaId">index id of area</param>  
        /// <param name="registerAddress">the address needed</param>  
        /// <param name="registerName">its name</param>  
        /// <param name="registerContentDescription">its description</param>  
        /// <param name="registerAccessRights">its rights</param>  
        /// <param name="registerDataSize"> its size</param> 
        public ST25DVRegisterRfAiSS(Command.Iso15693CustomCommand iso15693CustomCommand,
            int areaId, int registerAddress, string registerName, string registerContentDescription,
            RegisterAccessRights registerAccessRights, RegisterDataSize registerDataSize)
            : base(iso15693CustomCommand, registerAddress, registerName, registerContentDescription,
                    registerAccessRights, registerDataSize)
        {
            
            // Stored before the fields are built, because the branch below and every later lookup
            // depend on it.
            this.mAreaId = areaId;
            string ssName = areaId.ToString();
            List<STRegister.STRegisterField> lListFields = new List<STRegister.STRegisterField>();

            // Mask 3 covers bits 0 and 1, so this field holds 0 to 3. That is the range produced
            // and accepted by ComputeSSPWDControlValue and GetSSPWDControl.
            lListFields.Add(new STRegister.STRegisterField(this, "PWD_CTRL_A" + ssName, "Area " + ssName + " RF user security session\n" +
"00: Security session can't be opened by password\n"+
"01: Security session opened by RF_PWD_1\n" +
"10: Security session opened by RF_PWD_2\n" +
"11: Security session opened by RF_PWD_3", 3));
            // Both branches use the same name and mask 0x0C (bits 2 and 3). Only the description
            // differs: for area 1, reads are allowed under every code.
            if (mAreaId == 1)
            {
                lListFields.Add(new STRegister.STRegisterField(this, "RW_PROTECTION_A" + ssName, "Area " + ssName + " RF access\n" +
"00: Read always allowed / Write always allowed\n" +
"01: Read always allowed / Write allowed if RF user security session is open\n" +
"10: Read always allowed / Write allowed if RF user security session is open\n" +
                        "11: Read always allowed / Write always forbidden", 0x0c));
            }
            else
            {
                lListFields.Add(new STRegister.STRegisterField(this, "RW_PROTECTION_A" + ssName, "Area " + ssName + " RF access\n" +
                        "00: Read always allowed / Write always allowed\n" +
                                "01: Read always allowed / Write allowed if RF user security session is open\n" +
                                "10: Read allowed if RF user security session is open / Write allowed if RF user security session is open\n" +
                                "11: Read allowed if RF user security session is open / Write always forbidden", 0x0C));
            }
            // 0xF0 is outside the sbyte range, so the cast needs unchecked. Casting back to byte
            // gives 0xF0 again, the top four bits.
            sbyte lFF = unchecked((sbyte)0xF0);
            lListFields.Add(new STRegister.STRegisterField(this, "RFU", "RFU", (byte)lFF));

            // Passes the three fields to the base class. After this, GetRegisterField can find
            // them by the names built above.
            CreateFieldHash(lListFields);
        }

        /// <summary>
        /// Getter and setter of SSPWDControl value using PWDControl enum
        /// </summary> 
        /// <returns>SSPWD</returns>
        public ST25DVSecurityStatusPWDControl SSPWDControl
        {
            get
            {
                // The name must match the one built in the constructor, e.g. area 2 reads
                // "PWD_CTRL_A2".
                int fieldValue = GetRegisterField("PWD_CTRL_A" + mAreaId).Value;
                return (GetSSPWDControl(fieldValue));
            }
            set
            {
                // Turns the enum into 0 to 3 before storing it in the field. Enum values without a
                // case store 0.
                int computedValue = ComputeSSPWDControlValue(value);
                GetRegisterField("PWD_CTRL_A" + mAreaId).Value = computedValue;
            }
        }

        /// <summary>
        /// get  the protection using Read and Write
        /// </summary>    
        /// <returns>rw protection</returns>       
        public ReadWriteProtection SSRWProtection
        {
            get
            {
                // Decoding depends on the area, so the same field value can give a different enum
                // for area 1 than for other areas.
                int fieldValue = GetRegisterField("RW_PROTECTION_A" + mAreaId).Value;
                return (GetSSRWProtection(fieldValue));
            }
        }

        /// <summary>
        /// set read/write protection
        /// </summary>
        /// <param name="rwProtection">the protection to set</param>
        public void SetSSReadWriteProtection(ReadWriteProtection rwProtection)
        {
            // If the enum is not allowed for this area, the STException is thrown here, before the
            // field is touched, so the field keeps its old value.
            int computedValue = ComputeSSReadWriteProtection(rwProtection);
            GetRegisterField("RW_PROTECTION_A" + mAreaId).Value = computedValue;
        }

        /// <summary>
        /// Compute the field value from the password control
        /// </summary>
        /// <param name="pwdControl">the password control</param>
        /// <returns>the field value</returns>
        private int ComputeSSPWDControlValue(ST25DVSecurityStatusPWDControl pwdControl)
        {
            // Starts at 0 so that an unmatched enum value falls back to "no password".
            int intValue = 0;
            switch (pwdControl)
            {
                case ST25DVSecurityStatusPWDControl.NO_PWD_SELECTED:
                    intValue = 0;
                    break;
                case ST25DVSecurityStatusPWDControl.PROTECTED_BY_PWD1:
                    intValue = 1;
                    break;
                case ST25DVSecurityStatusPWDControl.PROTECTED_BY_PWD2:
                    intValue = 2;
                    break;
                case ST25DVSecurityStatusPWDControl.PROTECTED_BY_PWD3:
                    intValue = 3;
                    break;
                default:
                    intValue = 0;
                    break;
            }
            return intValue;
        }


        /// <summary>
        /// Compute the field value from the read/write protection
        /// </summary>
        /// <param name="rwProtection">the read/write protection</param>
        /// <returns>the field value</returns>
        /// <exception cref="STException">if the protection is not allowed for this area</exception>
        private int ComputeSSReadWriteProtection(ReadWriteProtection rwProtection)
        {
            // Name passed to STException to identify where the bad parameter was found.
            string METHOD_NAME = "ComputeSSReadWriteProtection";
            int intValue = 0;
            // Area 1 accepts only three choices, because its reads cannot be protected.
            // READ_AND_WRITE_PROTECTED_BY_PWD and READ_PROTECTED_BY_PWD_AND_WRITE_IMPOSSIBLE fall
            // to the default and throw. Code 2 is never written for area 1.
            if (mAreaId == 1)
            {
                switch (rwProtection)
                {
                    case ReadWriteProtection.READABLE_AND_WRITABLE:
                        intValue = 0;
                        break;
                    case ReadWriteProtection.READABLE_AND_WRITE_PROTECTED_BY_PWD:
                        intValue = 1;
                        break;
                    case ReadWriteProtection.READABLE_AND_WRITE_IMPOSSIBLE:
                        intValue = 3;
                        break;
                    default:
                        throw new STException(METHOD_NAME, STExceptionCode.BAD_PARAMETER);
                }
            }
            else
            {
                // The other areas map the four protection choices one-to-one onto codes 0 to 3.
                // Any other enum value throws.
                switch (rwProtection)
                {
                    case ReadWriteProtection.READABLE_AND_WRITABLE:
                        intValue = 0;
                        break;
                    case ReadWriteProtection.READABLE_AND_WRITE_PROTECTED_BY_PWD:
                        intValue = 1;
                        break;
                    case ReadWriteProtection.READ_AND_WRITE_PROTECTED_BY_PWD:
                        intValue = 2;
                        break;
                    case ReadWriteProtection.READ_PROTECTED_BY_PWD_AND_WRITE_IMPOSSIBLE:
                        intValue = 3;
                        break;
                    default:
                        throw new STException(METHOD_NAME, STExceptionCode.BAD_PARAMETER);
                }
            }
            return intValue;
        }

        /// <summary>
        /// Get the password control from the field value
        /// </summary>
        /// <param name="fieldValue">the field value</param>
        /// <returns>the password control</returns>
        private ST25DVSecurityStatusPWDControl GetSSPWDControl(int fieldValue)
        {
            ST25DVSecurityStatusPWDControl computeValue;

            // Inverse of ComputeSSPWDControlValue for 0 to 3. Any other value decodes as
            // NO_PWD_SELECTED rather than failing.
            switch (fieldValue)
            {
                case 0:
                    computeValue = ST25DVSecurityStatusPWDControl.NO_PWD_SELECTED;
                    break;
                case 1:
                    computeValue = ST25DVSecurityStatusPWDControl.PROTECTED_BY_PWD1;
                    break;
                case 2:
                    computeValue = ST25DVSecurityStatusPWDControl.PROTECTED_BY_PWD2;
                    break;
                case 3:
                    computeValue = ST25DVSecurityStatusPWDControl.PROTECTED_BY_PWD3;
                    break;
                default:
                    computeValue = ST25DVSecurityStatusPWDControl.NO_PWD_SELECTED;
                    break;
            }
            return computeValue;

        }

        /// <summary>
        /// Get the read/write protection from the field value
        /// </summary>
        /// <param name="fieldValue">the field value</param>
        /// <returns>the read/write protection</returns>
        private ReadWriteProtection GetSSRWProtection(int fieldValue)
        {
            ReadWriteProtection value;

            // The decode branches on the area, the same way ComputeSSReadWriteProtection does, so
            // reading back a value that was set gives the same enum.
            if (mAreaId == 1)
            {
                switch (fieldValue)
                {
                    case 0:
                        value = ReadWriteProtection.READABLE_AND_WRITABLE;
                        break;
                    case 1:
                        value = ReadWriteProtection.READABLE_AND_WRITE_PROTECTED_BY_PWD;
                        break;
                    // For area 1, code 2 decodes the same as code 1. Example: a field holding 2
                    // reads as READABLE_AND_WRITE_PROTECTED_BY_PWD, and setting that value back
                    // stores 1, not 2.
                    case 2:
                        value = ReadWriteProtection.READABLE_AND_WRITE_PROTECTED_BY_PWD;
                        break;
                    case 3:
                        value = ReadWriteProtection.READABLE_AND_WRITE_IMPOSSIBLE;
                        break;
                    // Values outside 0 to 3 decode as fully readable and writable.
                    default:
                        value = ReadWriteProtection.READABLE_AND_WRITABLE;
                        break;
                }
            }
            else
            {
                // For the other areas, each code 0 to 3 maps to its own enum value, the exact
                // inverse of ComputeSSReadWriteProtection.
                switch (fieldValue)
                {
                    case 0:
                        value = ReadWriteProtection.READABLE_AND_WRITABLE;

                        break;
                    case 1:
                        value = ReadWriteProtection.READABLE_AND_WRITE_PROTECTED_BY_PWD;
                        break;
                    case 2:
                        value = ReadWriteProtection.READ_AND_WRITE_PROTECTED_BY_PWD;

                        break;
                    case 3:
                        value = ReadWriteProtection.READ_PROTECTED_BY_PWD_AND_WRITE_IMPOSSIBLE;
                        break;
                    default:
                        value = ReadWriteProtection.READABLE_AND_WRITABLE;
                        break;
                }
            }

            return value;

        }

    }
}
