using MauiLibraryNfc.St25Sdk.Command;

namespace MauiLibraryNfc.St25Sdk.SysFile.Registers
{
    /// <summary>
    /// Class for register to manage the end of an area (1, 2 or 3)
    /// This register is shadow , i.e. can only be updated in I2C through EEPROM registers  (See DATASHEET)
    /// </summary>
    class ST25DVRegisterEndAi : STType5Register
    {
        /// <summary>Bits used for ENDAi</summary>
        public const sbyte END_AI_BIT_MASK = unchecked((sbyte)0xFF);

        /// <summary>
        /// get address from  an index area
        /// <p><b>END_A1_I2C =</b>05h</p>
        /// <p><b>END_A2_I2C =</b>07h</p>
        /// <p><b>END_A3_I2C =</b>09h</p>
        /// </summary>
        /// <param name="iso15693CustomCommand">the command to execute</param>
        /// <param name="index">the zone area</param>
        public static ST25DVRegisterEndAi NewInstance(Command.Iso15693CustomCommand iso15693CustomCommand, int index)
        {
            // An index outside 1 to 3 still builds a register, named from that index but at
            // address 0x05, the same as area 1.
            string endAiName = "EndA" + index;  
            int endAiAddress = 0x05;                
            string endAiContentDescription = "End of Area " + index;
            
            switch (index)
            {
                case 1:
                    endAiAddress = 0x05;
                    break;
                case 2:
                    endAiAddress = 0x07;
                    break;
                case 3:
                    endAiAddress = 0x09;
                    break;
            }
            return (new ST25DVRegisterEndAi(iso15693CustomCommand, index, endAiAddress, endAiName, endAiContentDescription, RegisterAccessRights.REGISTER_READ_WRITE, RegisterDataSize.REGISTER_DATA_ON_8_BITS));
        }

        /// <summary>
        /// Constructor
        /// </summary> 
        /// <param name="iso15693CustomCommand">the command to execute</param>
        /// <param name="areaId">the area id</param>
        /// <param name="registerAddress">address of register</param>
        /// <param name="registerName"> name</param>
        /// <param name="registerContentDescription">description</param>
        /// <param name="registerAccessRights">access</param>
        /// <param name="registerDataSize">size of register</param>
        public ST25DVRegisterEndAi(Command.Iso15693CustomCommand iso15693CustomCommand,
            int areaId, int registerAddress, string registerName, string registerContentDescription,
            RegisterAccessRights registerAccessRights, RegisterDataSize registerDataSize)
            : base(iso15693CustomCommand, registerAddress, registerName, registerContentDescription, registerAccessRights, registerDataSize)
        {

            string lAreaId = areaId.ToString();
            List<STRegister.STRegisterField> lListFields = new List<STRegister.STRegisterField>();

            // One field spans the whole byte, so the field value equals the register value.
            sbyte endAiBits = unchecked(END_AI_BIT_MASK);
            // Example from the description text: ENDA = 3 gives an end of 8*3+7 = 31 in blocks, or
            // 32*3+31 = 127 in bytes.
            lListFields.Add(new STRegister.STRegisterField(this, "ENDA" + lAreaId, string.Concat(
                "End Area ", lAreaId, " = 8*ENDA", lAreaId, " + 7 when expressed in blocks (RF)" ,
                "\nEnd Area ", lAreaId, " = 32*ENDA", lAreaId, " + 31 when expressed in bytes (I2C)\n"), (byte)endAiBits));

            CreateFieldHash(lListFields);
        }

        /// <summary>
        /// the end of the area
        /// </summary>
        /// <returns>the value of ENDAi</returns>
        public byte EndArea
        {
            get
            {
                // The cast keeps the low eight bits of the register value, which is the full ENDAi
                // field.
                return ((byte)GetRegisterValue());

            }
        }

        /// <summary>
        /// the end of the area in block
        /// </summary>
        /// <returns>return the end area in block</returns>
        public int EndAreaInBlock
        {
            // Example: EndArea 0xFF gives 255*8+7 = 2047; the unsigned conversion keeps values
            // above 127 from going negative.
            get { return (Utils.Helper.ConvertByteToUnsignedInt(EndArea) * 8 + 7); }
        }
    }
}
