/*
 * Holds an angle device's parameters, read from and written to byte records that start with a
 * one-byte tag followed by a little-endian payload. ParsParam walks a received block and builds a
 * new instance, recording each tag it saw in _bytesNeedUpdatePars. CheckPacket compares a device
 * reply with this instance and reports true once every tag pending in _bytesNeedUpdate has come
 * back unchanged. SetBlockSizeExt and WriteParamExt cover the same ten writable tags with the same
 * record lengths, so a record added to one must be added to the other. In every path the base
 * class gets each record first, so tags it handles never reach the switches here.
 */
using PrineraConsts;

namespace JalroLio.DevicesParam
{
    public class DeviceAngleParam : DeviceAngleBaseParam
    {
        /// <summary>
        /// Tangage, Roll, AngleVert and VbatMv are set only by ParsParam (tags 31, 30, 57 and 56).
        /// CheckPacket, SetBlockSizeExt and WriteParamExt ignore them, so these values are never
        /// sent back to the device.
        /// </summary>
        public short Tangage;
        public short Roll;
        public short AngleVert;
        public ushort VbatMv;
        /// <summary>
        /// Each output's mode and active flag travel together in one payload byte. The low four
        /// bits hold the mode and bit 7 holds the flag, so 0x83 reads as mode 3, active.
        /// </summary>
        public DeviceAngleOutputMode OutputMode1;
        public DeviceAngleOutputMode OutputMode2;
        public bool ActiveStateOutput1;
        public bool ActiveStateOutput2;
        /// <summary>
        /// Filled from the four-byte payload of tag 27, low byte first; bits 0 to 2 are exposed by
        /// IsFlashErr, IsAccErr and IsNfcErr.
        /// </summary>
        public uint ErrCodes;
        public short Vibration;
        /// <summary>
        /// The level thresholds are signed 16-bit values, so a payload of 0xFF 0xFF reads as -1.
        /// </summary>
        public short LevelUp1;
        public short LevelUp2;
        public short LevelDown1;
        public short LevelDown2;
        /// <summary>
        /// The delays are unsigned 16-bit values, so a payload of 0xFF 0xFF reads as 65535.
        /// </summary>
        public ushort DelayBegin1;
        public ushort DelayBegin2;
        public ushort DelayEnd1;
        public ushort DelayEnd2;

        public override bool CheckPacket(IList<byte> buff, int startOffset, int len)
        {
            // Works on a copy of the pending tags, so _bytesNeedUpdate itself is left unchanged.
            // Each record that matches the current field removes its tag from the copy.
            List<byte> bNU = new List<byte>(_bytesNeedUpdate);
            int offset = startOffset;
            // The loop condition counts bytes consumed from startOffset, so it stops once len
            // bytes of records have been read.
            while (offset - startOffset < len)
            {
                // CheckPacketBase takes offset by ref and returns true when it handled the record,
                // which skips this switch for that record.
                if (CheckPacketBase(buff, ref offset, bNU))
                    continue;
                switch (buff[offset])
                {
                    default:
                        // An unknown tag adds the whole len, which carries offset past the window
                        // and ends the loop. Records after it are never checked, so their tags
                        // stay pending and the method returns false if any were expected.
                        offset += len;
                        break;
                    case TKAMConfigConst.PARAM_OUTPUT_MODE_1:
                        byte b32 = buff[offset + 1];
                        DeviceAngleOutputMode outMode32 = (DeviceAngleOutputMode)(byte)(b32 & 0xF);
                        bool active32 = (b32 & 0x80) == 0x80;
                        // Both the mode nibble and the active bit must match before the tag counts
                        // as confirmed; bits 4 to 6 are not compared.
                        if (OutputMode1 == outMode32 && ActiveStateOutput1 == active32)
                            bNU.Remove(TKAMConfigConst.PARAM_OUTPUT_MODE_1);
                        offset += 2;
                        break;
                    case TKAMConfigConst.PARAM_OUTPUT_MODE_2:
                        byte b33 = buff[offset + 1];
                        DeviceAngleOutputMode outMode33 = (DeviceAngleOutputMode)(byte)(b33 & 0xF);
                        bool active33 = (b33 & 0x80) == 0x80;
                        if (OutputMode2 == outMode33 && ActiveStateOutput2 == active33)
                            bNU.Remove(TKAMConfigConst.PARAM_OUTPUT_MODE_2);
                        offset += 2;
                        break;
                    case TKAMConfigConst.PARAM_LEVEL_UP_1:
                        // The payload is read low byte first: bytes 0x2C 0x01 give 0x012C = 300.
                        // Each of these records takes three bytes: the tag plus two data bytes.
                        short lvlUp1 = (short)((buff[offset + 2] << 8) + buff[offset + 1]);
                        if (LevelUp1 == lvlUp1)
                            bNU.Remove(TKAMConfigConst.PARAM_LEVEL_UP_1);
                        offset += 3;
                        break;
                    case TKAMConfigConst.PARAM_LEVEL_UP_2:
                        short lvlUp2 = (short)((buff[offset + 2] << 8) + buff[offset + 1]);
                        if (LevelUp2 == lvlUp2)
                            bNU.Remove(TKAMConfigConst.PARAM_LEVEL_UP_2);
                        offset += 3;
                        break;
                    case TKAMConfigConst.PARAM_LEVEL_DOWN_1:
                        short lvlDn1 = (short)((buff[offset + 2] << 8) + buff[offset + 1]);
                        if (LevelDown1 == lvlDn1)
                            bNU.Remove(TKAMConfigConst.PARAM_LEVEL_DOWN_1);
                        offset += 3;
                        break;
                    case TKAMConfigConst.PARAM_LEVEL_DOWN_2:
                        short lvlDn2 = (short)((buff[offset + 2] << 8) + buff[offset + 1]);
                        if (LevelDown2 == lvlDn2)
                            bNU.Remove(TKAMConfigConst.PARAM_LEVEL_DOWN_2);
                        offset += 3;
                        break;
                    case TKAMConfigConst.PARAM_DELAY_BEGIN_1:
                        // Read as unsigned, unlike the levels: bytes 0xE8 0x03 give 1000.
                        ushort delayBegin1 = (ushort)((buff[offset + 2] << 8) + buff[offset + 1]);
                        if (DelayBegin1 == delayBegin1)
                            bNU.Remove(TKAMConfigConst.PARAM_DELAY_BEGIN_1);
                        offset += 3;
                        break;
                    case TKAMConfigConst.PARAM_DELAY_BEGIN_2:
                        ushort delayBegin2 = (ushort)((buff[offset + 2] << 8) + buff[offset + 1]);
                        if (DelayBegin2 == delayBegin2)
                            bNU.Remove(TKAMConfigConst.PARAM_DELAY_BEGIN_2);
                        offset += 3;
                        break;
                    case TKAMConfigConst.PARAM_DELAY_END_1:
                        ushort delayEnd1 = (ushort)((buff[offset + 2] << 8) + buff[offset + 1]);
                        if (DelayEnd1 == delayEnd1)
                            bNU.Remove(TKAMConfigConst.PARAM_DELAY_END_1);
                        offset += 3;
                        break;
                    case TKAMConfigConst.PARAM_DELAY_END_2:
                        ushort delayEnd2 = (ushort)((buff[offset + 2] << 8) + buff[offset + 1]);
                        if (DelayEnd2 == delayEnd2)
                            bNU.Remove(TKAMConfigConst.PARAM_DELAY_END_2);
                        offset += 3;
                        break;
                }
            }
            // Also returns true when nothing was pending to begin with.
            return bNU.Count == 0;

        }
        public static DeviceAngleParam ParsParam(IList<byte> buff, int startOffset, int len, bool isConfigRequest)
        {
            // Builds a fresh instance rather than changing this one. Fields whose tags do not
            // appear in the block keep their defaults, zero or false.
            int offset = startOffset;
            List<byte> bytesNeedUpdatePars = new List<byte>();
            DeviceAngleParam deviceBaseParam = new DeviceAngleParam();
            deviceBaseParam._isConfigRequest = isConfigRequest;
            while (offset - startOffset < len)
            {
                // ParsParamBase gets the first chance at each record and moves offset itself when
                // it takes one.
                if (deviceBaseParam.ParsParamBase(bytesNeedUpdatePars, buff, ref offset))
                    continue;
                switch (buff[offset])
                {
                    default:
                        // As in CheckPacket, an unknown tag ends the walk, so records after it are
                        // dropped.
                        offset += len;
                        break;
                    case 31:
                        deviceBaseParam.Tangage = (short)((buff[offset + 2] << 8) + buff[offset + 1]);
                        offset += 3;
                        NeedUpdateAdd(bytesNeedUpdatePars, 31);
                        break;
                    case 30:
                        deviceBaseParam.Roll = (short)((buff[offset + 2] << 8) + buff[offset + 1]);
                        offset += 3;
                        NeedUpdateAdd(bytesNeedUpdatePars, 30);
                        break;
                    case 57:
                        // The offset is passed by ref and not advanced here, so stepping past this
                        // record is left to ReadInt16FromMainArray.
                        deviceBaseParam.AngleVert = deviceBaseParam.ReadInt16FromMainArray(bytesNeedUpdatePars, buff, ref offset, 57);
                        NeedUpdateAdd(bytesNeedUpdatePars, 57);
                        break;
                    case 56:
                        deviceBaseParam.VbatMv = (ushort)((buff[offset + 2] << 8) + buff[offset + 1]);
                        offset += 3;
                        NeedUpdateAdd(bytesNeedUpdatePars, 56);
                        break;
                    case TKAMConfigConst.PARAM_OUTPUT_MODE_1:
                        byte b32 = buff[offset + 1];
                        deviceBaseParam.OutputMode1 = (DeviceAngleOutputMode)(byte)(b32 & 0xF);
                        // Only bit 7 sets the active flag; a payload of 0x05 gives mode 5,
                        // inactive.
                        deviceBaseParam.ActiveStateOutput1 = (b32 & 0x80) == 0x80;
                        offset += 2;
                        NeedUpdateAdd(bytesNeedUpdatePars, TKAMConfigConst.PARAM_OUTPUT_MODE_1);
                        break;
                    case TKAMConfigConst.PARAM_OUTPUT_MODE_2:
                        byte b33 = buff[offset + 1];
                        deviceBaseParam.OutputMode2 = (DeviceAngleOutputMode)(byte)(b33 & 0xF);
                        deviceBaseParam.ActiveStateOutput2 = (b33 & 0x80) == 0x80;
                        offset += 2;
                        NeedUpdateAdd(bytesNeedUpdatePars, TKAMConfigConst.PARAM_OUTPUT_MODE_2);
                        break;
                    // Vibration is read here but is absent from CheckPacket, SetBlockSizeExt and
                    // WriteParamExt, so it is never written back.
                    case TKAMConfigConst.PARAM_VIBRATION:
                        deviceBaseParam.Vibration = (short)((buff[offset + 2] << 8) + buff[offset + 1]);
                        offset += 3;
                        NeedUpdateAdd(bytesNeedUpdatePars, TKAMConfigConst.PARAM_VIBRATION);
                        break;
                    case TKAMConfigConst.PARAM_LEVEL_UP_1:
                        deviceBaseParam.LevelUp1 = (short)((buff[offset + 2] << 8) + buff[offset + 1]);
                        offset += 3;
                        NeedUpdateAdd(bytesNeedUpdatePars, TKAMConfigConst.PARAM_LEVEL_UP_1);
                        break;
                    case TKAMConfigConst.PARAM_LEVEL_UP_2:
                        deviceBaseParam.LevelUp2 = (short)((buff[offset + 2] << 8) + buff[offset + 1]);
                        offset += 3;
                        NeedUpdateAdd(bytesNeedUpdatePars, TKAMConfigConst.PARAM_LEVEL_UP_2);
                        break;
                    case TKAMConfigConst.PARAM_LEVEL_DOWN_1:
                        deviceBaseParam.LevelDown1 = (short)((buff[offset + 2] << 8) + buff[offset + 1]);
                        offset += 3;
                        NeedUpdateAdd(bytesNeedUpdatePars, TKAMConfigConst.PARAM_LEVEL_DOWN_1);
                        break;
                    case TKAMConfigConst.PARAM_LEVEL_DOWN_2:
                        deviceBaseParam.LevelDown2 = (short)((buff[offset + 2] << 8) + buff[offset + 1]);
                        offset += 3;
                        NeedUpdateAdd(bytesNeedUpdatePars, TKAMConfigConst.PARAM_LEVEL_DOWN_2);
                        break;
                    case TKAMConfigConst.PARAM_DELAY_BEGIN_1:
                        deviceBaseParam.DelayBegin1 = (ushort)((buff[offset + 2] << 8) + buff[offset + 1]);
                        offset += 3;
                        NeedUpdateAdd(bytesNeedUpdatePars, TKAMConfigConst.PARAM_DELAY_BEGIN_1);
                        break;
                    case TKAMConfigConst.PARAM_DELAY_BEGIN_2:
                        deviceBaseParam.DelayBegin2 = (ushort)((buff[offset + 2] << 8) + buff[offset + 1]);
                        offset += 3;
                        NeedUpdateAdd(bytesNeedUpdatePars, TKAMConfigConst.PARAM_DELAY_BEGIN_2);
                        break;
                    case TKAMConfigConst.PARAM_DELAY_END_1:
                        deviceBaseParam.DelayEnd1 = (ushort)((buff[offset + 2] << 8) + buff[offset + 1]);
                        offset += 3;
                        NeedUpdateAdd(bytesNeedUpdatePars, TKAMConfigConst.PARAM_DELAY_END_1);
                        break;
                    case TKAMConfigConst.PARAM_DELAY_END_2:
                        deviceBaseParam.DelayEnd2 = (ushort)((buff[offset + 2] << 8) + buff[offset + 1]);
                        offset += 3;
                        NeedUpdateAdd(bytesNeedUpdatePars, TKAMConfigConst.PARAM_DELAY_END_2);
                        break;
                    case 27:
                        // Four payload bytes, low byte first, make a five-byte record. For
                        // example, bytes 05 00 00 00 give 5, which sets bits 0 and 2, so
                        // IsFlashErr and IsNfcErr are true and IsAccErr is false.
                        deviceBaseParam.ErrCodes = (uint)((buff[offset + 4] << 24) + (buff[offset + 3] << 16) + (buff[offset + 2] << 8) + (buff[offset + 1]));
                        offset += 5;
                        NeedUpdateAdd(bytesNeedUpdatePars, 27);
                        break;
                }
            }
            // The list of tags seen is attached only after the whole block is walked, in the order
            // the tags arrived.
            deviceBaseParam._bytesNeedUpdatePars = bytesNeedUpdatePars;
            return deviceBaseParam;
        }
        /// <summary>
        /// Each flag tests one bit of ErrCodes: bit 0 here, bit 1 for IsAccErr and bit 2 for
        /// IsNfcErr.
        /// </summary>
        public bool IsFlashErr => (ErrCodes & 1u) != 0;
        public bool IsAccErr => (ErrCodes & 2u) != 0;
        public bool IsNfcErr => (ErrCodes & 4u) != 0;

        public override bool EqualsParam(DeviceBaseParam deviceBaseParam)
        {
            // Any other type, or null, fails the pattern test and gives false. A match requires
            // the base comparison plus equality of every field of this class.
            if (deviceBaseParam is DeviceAngleParam deviceWeightParam)
            {
                return base.EqualsParam(deviceBaseParam)
                    && Tangage == deviceWeightParam.Tangage
                    && Roll == deviceWeightParam.Roll
                    && AngleVert == deviceWeightParam.AngleVert
                    && VbatMv == deviceWeightParam.VbatMv
                    && OutputMode1 == deviceWeightParam.OutputMode1
                    && OutputMode2 == deviceWeightParam.OutputMode2
                    && ActiveStateOutput1 == deviceWeightParam.ActiveStateOutput1
                    && ActiveStateOutput2 == deviceWeightParam.ActiveStateOutput2
                    && ErrCodes == deviceWeightParam.ErrCodes
                    && Vibration == deviceWeightParam.Vibration
                    && LevelUp1 == deviceWeightParam.LevelUp1
                    && LevelUp2 == deviceWeightParam.LevelUp2
                    && LevelDown1 == deviceWeightParam.LevelDown1
                    && LevelDown2 == deviceWeightParam.LevelDown2
                    && DelayBegin1 == deviceWeightParam.DelayBegin1
                    && DelayBegin2 == deviceWeightParam.DelayBegin2
                    && DelayEnd1 == deviceWeightParam.DelayEnd1
                    && DelayEnd2 == deviceWeightParam.DelayEnd2;
            }
            return false;
        }
        public override DeviceBaseParam CloneParam()
        {
            // Every field of this class is copied in the initializer. CopyFrom(this) is then
            // called on the copy, so any state it carries is handled there rather than here.
            DeviceAngleParam deviceParam = new DeviceAngleParam()
            {
                Tangage = Tangage,
                Roll = Roll,
                VbatMv = VbatMv,
                AngleVert = AngleVert,
                OutputMode1 = OutputMode1,
                ActiveStateOutput1 = ActiveStateOutput1,
                OutputMode2 = OutputMode2,
                ActiveStateOutput2 = ActiveStateOutput2,
                Vibration = Vibration,
                LevelUp1 = LevelUp1,
                LevelUp2 = LevelUp2,
                LevelDown1 = LevelDown1,
                LevelDown2 = LevelDown2,
                DelayBegin1 = DelayBegin1,
                DelayBegin2 = DelayBegin2,
                DelayEnd1 = DelayEnd1,
                DelayEnd2 = DelayEnd2,
                ErrCodes = ErrCodes
            };
            deviceParam.CopyFrom(this);
            return deviceParam;
        }

        #region Properties

        /// <summary>
        /// Output levels come from the inherited status word: bit 0 for output 1 and bit 1 for
        /// output 2, so status 3 reports both outputs high.
        /// </summary>
        public bool LevelOutput1 => (status & 1u) == 1u;
        public bool LevelOutput2 => (status & 2u) == 2u;

        #endregion
        protected override void SetBlockSizeExt(ref int blockSize)
        {
            // The base size is counted first. Each pending mode tag then adds 2 bytes (tag plus
            // one byte) and each pending 16-bit tag adds 3. With all ten pending this adds 2×2 +
            // 8×3 = 28 bytes to the base amount.
            base.SetBlockSizeExt(ref blockSize);
            if (_bytesNeedUpdate.Contains(TKAMConfigConst.PARAM_OUTPUT_MODE_1))
                blockSize += 2;
            if (_bytesNeedUpdate.Contains(TKAMConfigConst.PARAM_OUTPUT_MODE_2))
                blockSize += 2;
            if (_bytesNeedUpdate.Contains(TKAMConfigConst.PARAM_LEVEL_UP_1))
                blockSize += 3;
            if (_bytesNeedUpdate.Contains(TKAMConfigConst.PARAM_LEVEL_UP_2))
                blockSize += 3;
            if (_bytesNeedUpdate.Contains(TKAMConfigConst.PARAM_LEVEL_DOWN_1))
                blockSize += 3;
            if (_bytesNeedUpdate.Contains(TKAMConfigConst.PARAM_LEVEL_DOWN_2))
                blockSize += 3;
            if (_bytesNeedUpdate.Contains(TKAMConfigConst.PARAM_DELAY_BEGIN_1))
                blockSize += 3;
            if (_bytesNeedUpdate.Contains(TKAMConfigConst.PARAM_DELAY_BEGIN_2))
                blockSize += 3;
            if (_bytesNeedUpdate.Contains(TKAMConfigConst.PARAM_DELAY_END_1))
                blockSize += 3;
            if (_bytesNeedUpdate.Contains(TKAMConfigConst.PARAM_DELAY_END_2))
                blockSize += 3;
        }

        /// <summary>
        /// Write concrete parameter
        /// </summary>
        protected override void WriteParamExt(byte[] wr, ref int offsetWr)
        {
            // Base records are written first and offsetWr is advanced by ref, so this class's
            // records follow them. Only tags present in _bytesNeedUpdate are written, always in
            // this order, and each uses the length SetBlockSizeExt counted for it.
            base.WriteParamExt(wr, ref offsetWr);
            if (_bytesNeedUpdate.Contains(TKAMConfigConst.PARAM_OUTPUT_MODE_1))
            {
                wr[offsetWr] = TKAMConfigConst.PARAM_OUTPUT_MODE_1;
                // Packs the mode into the low bits and sets bit 7 when the output is active; mode
                // 2 active becomes 0x82, the layout ParsParam and CheckPacket unpack.
                wr[offsetWr + 1] = (byte)((byte)OutputMode1 | (ActiveStateOutput1 ? 0x80 : 0x00));
                offsetWr += 2;
            }
            if (_bytesNeedUpdate.Contains(TKAMConfigConst.PARAM_OUTPUT_MODE_2))
            {
                wr[offsetWr] = TKAMConfigConst.PARAM_OUTPUT_MODE_2;
                wr[offsetWr + 1] = (byte)((byte)OutputMode2 | (ActiveStateOutput2 ? 0x80 : 0x00));
                offsetWr += 2;
            }
            if (_bytesNeedUpdate.Contains(TKAMConfigConst.PARAM_LEVEL_UP_1))
            {
                wr[offsetWr] = TKAMConfigConst.PARAM_LEVEL_UP_1;
                // Written low byte first, matching the read side. LevelUp1 = -2 writes 0xFE then
                // 0xFF, because the mask and shift take bits 8 to 15 of the sign-extended value.
                wr[offsetWr + 1] = (byte)((LevelUp1 & 0x00FF));
                wr[offsetWr + 1 + 1] = (byte)((LevelUp1 & 0xFF00) >> 8);
                offsetWr += 3;
            }
            if (_bytesNeedUpdate.Contains(TKAMConfigConst.PARAM_LEVEL_UP_2))
            {
                wr[offsetWr] = TKAMConfigConst.PARAM_LEVEL_UP_2;
                wr[offsetWr + 1] = (byte)((LevelUp2 & 0x00FF));
                wr[offsetWr + 1 + 1] = (byte)((LevelUp2 & 0xFF00) >> 8);
                offsetWr += 3;
            }
            if (_bytesNeedUpdate.Contains(TKAMConfigConst.PARAM_LEVEL_DOWN_1))
            {
                wr[offsetWr] = TKAMConfigConst.PARAM_LEVEL_DOWN_1;
                wr[offsetWr + 1] = (byte)((LevelDown1 & 0x00FF));
                wr[offsetWr + 1 + 1] = (byte)((LevelDown1 & 0xFF00) >> 8);
                offsetWr += 3;
            }
            if (_bytesNeedUpdate.Contains(TKAMConfigConst.PARAM_LEVEL_DOWN_2))
            {
                wr[offsetWr] = TKAMConfigConst.PARAM_LEVEL_DOWN_2;
                wr[offsetWr + 1] = (byte)((LevelDown2 & 0x00FF));
                wr[offsetWr + 1 + 1] = (byte)((LevelDown2 & 0xFF00) >> 8);
                offsetWr += 3;
            }
            if (_bytesNeedUpdate.Contains(TKAMConfigConst.PARAM_DELAY_BEGIN_1))
            {
                wr[offsetWr] = TKAMConfigConst.PARAM_DELAY_BEGIN_1;
                // DelayBegin1 = 1000 (0x03E8) writes 0xE8 then 0x03, which ParsParam reads back as
                // 1000.
                wr[offsetWr + 1] = (byte)((DelayBegin1 & 0x00FF));
                wr[offsetWr + 1 + 1] = (byte)((DelayBegin1 & 0xFF00) >> 8);
                offsetWr += 3;
            }
            if (_bytesNeedUpdate.Contains(TKAMConfigConst.PARAM_DELAY_BEGIN_2))
            {
                wr[offsetWr] = TKAMConfigConst.PARAM_DELAY_BEGIN_2;
                wr[offsetWr + 1] = (byte)((DelayBegin2 & 0x00FF));
                wr[offsetWr + 1 + 1] = (byte)((DelayBegin2 & 0xFF00) >> 8);
                offsetWr += 3;
            }
            if (_bytesNeedUpdate.Contains(TKAMConfigConst.PARAM_DELAY_END_1))
            {
                wr[offsetWr] = TKAMConfigConst.PARAM_DELAY_END_1;
                wr[offsetWr + 1] = (byte)((DelayEnd1 & 0x00FF));
                wr[offsetWr + 1 + 1] = (byte)((DelayEnd1 & 0xFF00) >> 8);
                offsetWr += 3;
            }
            if (_bytesNeedUpdate.Contains(TKAMConfigConst.PARAM_DELAY_END_2))
            {
                // The last record written; offsetWr ends just past it, where any caller continues
                // writing.
                wr[offsetWr] = TKAMConfigConst.PARAM_DELAY_END_2;
                wr[offsetWr + 1] = (byte)((DelayEnd2 & 0x00FF));
                wr[offsetWr + 1 + 1] = (byte)((DelayEnd2 & 0xFF00) >> 8);
                offsetWr += 3;
            }
        }
    }
}
