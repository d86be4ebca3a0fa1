/*
 * Holds a marker device's settings and readings, converts them to and from a parameter-code block,
 * and compares copies of them. ParsParam walks a received block one code at a time, fills a new
 * instance and records every code it met. CheckPacket walks a reply and tests each value against
 * this instance, to confirm the codes pending in _bytesNeedUpdate. SetBlockSizeExt and
 * WriteParamExt first size and then write an outgoing block: the inherited codes come first, then
 * the pending codes of this class. The output-mode and advertising-format bytes are private and
 * reached through properties.
 */
using JalroLio.Resources.Strings;
using System;
using System.Collections.Generic;
using System.Linq;
using PrineraConsts;
using static PrineraConsts.DeviceBaseParam;

namespace JalroLio.DevicesParam
{
    /// <summary>
    /// A code that is written must have the same value width in CheckPacket, ParsParam,
    /// SetBlockSizeExt and WriteParamExt. VbatMv and AngleVert are only parsed and compared, never
    /// sized or written.
    /// </summary>
    public class  DeviceMarkerParam : DeviceAngleBaseParam
    {
        /// <summary>
        /// Set only by ParsParam from PARAM_VBAT_MV. EqualsParam still compares it, so two readings
        /// that differ only in this value are unequal.
        /// </summary>
        public ushort   VbatMv;
        public ushort   SendInterval;
        public byte     Group;
        public byte     Power;
        public bool     LegacyMode;
        public bool     TurnAccelerometer;
        public ushort   SendIntervalMove;
        public ushort   SendIntervalOutRange;
        public ushort   AveragingTime;
        /// <summary>
        /// Read from PARAM_PITCH16 as a signed 16-bit value. It has no case in CheckPacket and no
        /// write entry.
        /// </summary>
        public short    AngleVert;
        public short    LevelUp;
        public short    LevelDown;
        /// <summary>
        /// Lat and Lng each take 9 bytes in a block: the code and 8 value bytes. They are compared
        /// with ==, so a NaN value makes EqualsParam false even against its own clone.
        /// </summary>
        public double   Lat;
        public double   Lng;

        /// <summary>
        /// Raw byte of ADV_FORMAT. It is sent and compared whole, and AdvertisingBroadcastMode is
        /// its only typed view.
        /// </summary>
        private byte    _advFormat;
        /// <summary>
        /// Bit 0 selects OutRange and bit 1 is the active state. Each setter changes only its own
        /// bit, so other bits stay as parsed and are written back: 0x81 with ActiveStateOutput set
        /// to true becomes 0x83.
        /// </summary>
        private byte    _outputMode;

        /// <summary>
        /// Tests bit 0 of the inherited status field. It has no setter here.
        /// </summary>
        public bool LevelOutput => (status & 1) == 1;

        public bool ActiveStateOutput 
        {
            get => (_outputMode & 2) == 2;
            set
            {
                // 253 is 0xFD, which clears only bit 1 and keeps the OutputMode bit: 0x03 becomes
                // 0x01.
                if(value)
                    _outputMode |= 2;
                else
                    _outputMode &= 253;
            }
        }

        public DeviceAngleOutputMode OutputMode
        {
            // Only two modes can be stored. Bit 0 set reads as OutRange, and anything else reads
            // as NotUse.
            get => ((_outputMode & 1) == 1) ? DeviceAngleOutputMode.OutRange : DeviceAngleOutputMode.NotUse; 
            set
            {
                // Any value other than OutRange clears bit 0 with 254 (0xFE), so a third enum
                // value is stored as NotUse.
                if (value == DeviceAngleOutputMode.OutRange)
                    _outputMode |= 1;
                else
                    _outputMode &= 254;
            }
        }

        /// <summary>
        /// Casts in both directions without a range check. An unknown byte from the device reads
        /// back as an unnamed enum value and is written back unchanged.
        /// </summary>
        public MarkerAdvertisingBroadcastMode AdvertisingBroadcastMode 
        {
            get => (MarkerAdvertisingBroadcastMode)_advFormat;
            set => _advFormat = (byte)value;
        }

        public string GroupToString()
        {
            // Group is a byte, so <= 0 matches only 0: 0 shows the no-group text, and 5 shows "5".
            if (Group <= 0)
                return AGResources.StringWithoutGroup;
            else
                return Group.ToString();
        }
        public string AveragingTimeToString() 
        {
            // AveragingTime is unsigned, so only 0 gives the "no" text. The two send-interval
            // methods below follow the same rule.
            if(AveragingTime <= 0)
                return AGResources.StringNo;
            else
                return AveragingTime.ToString();
        }
        public string SendIntervalMoveToString()
        {
            if (SendIntervalMove <= 0)
                return AGResources.StringNo;
            else
                return SendIntervalMove.ToString();
        }
        public string SendIntervalToString()
        {
            if (SendInterval <= 0)
                return AGResources.StringNo;
            else
                return SendInterval.ToString();
        }

        public override bool CheckPacket(IList<byte> buff, int startOffset, int len)
        {
            // bn is a copy, so codes struck out during the check leave _bytesNeedUpdate unchanged.
            // If nothing is pending, bn starts empty and the result is true whatever the reply
            // holds.
            var bn = new List<byte>(_bytesNeedUpdate);

            int offset = startOffset;
            // offset counts from startOffset across len bytes. The loop ends only because every
            // branch moves offset forward: the base check, the helper through ref, or the default
            // jump.
            while (offset - startOffset < len)
            {
                // Inherited codes are tried first. The switch below runs only when CheckPacketBase
                // returns false for the code at offset.
                if (!CheckPacketBase(buff, ref offset, bn))
                {
                    switch (buff[offset])//значение поля (код параметра)
                    {
                        case deviceMarkerParam.SEND_INTERVAL:
                            CheckParamInMainArray(bn, buff, ref offset, deviceMarkerParam.SEND_INTERVAL, SendInterval);
                            break;
                        case deviceMarkerParam.GROUP:
                            CheckParamInMainArray(bn, buff, ref offset, deviceMarkerParam.GROUP, Group);
                            break;
                        case deviceMarkerParam.POWER:
                            CheckParamInMainArray(bn, buff, ref offset, deviceMarkerParam.POWER, Power);
                            break;
                        case deviceMarkerParam.ADV_FORMAT:
                            CheckParamInMainArray(bn, buff, ref offset, deviceMarkerParam.ADV_FORMAT, _advFormat);
                            break;
                        case deviceMarkerParam.LEGACY_MODE:
                            CheckParamInMainArray(bn, buff, ref offset, deviceMarkerParam.LEGACY_MODE, LegacyMode);
                            break;
                        case deviceMarkerParam.TURN_ACCELEROMETR:
                            CheckParamInMainArray(bn, buff, ref offset, deviceMarkerParam.TURN_ACCELEROMETR, TurnAccelerometer);
                            break;
                        case deviceMarkerParam.SEND_INTERVAL_MOVE:
                            CheckParamInMainArray(bn, buff, ref offset, deviceMarkerParam.SEND_INTERVAL_MOVE, SendIntervalMove);
                            break;
                        case deviceMarkerParam.SEND_INTERVAL_OUTRANGE:
                            CheckParamInMainArray(bn, buff, ref offset, deviceMarkerParam.SEND_INTERVAL_OUTRANGE, SendIntervalOutRange);
                            break;
                        case deviceMarkerParam.AVERAGING_TIME:
                            CheckParamInMainArray(bn, buff, ref offset, deviceMarkerParam.AVERAGING_TIME, AveragingTime);
                            break;
                        case deviceMarkerParam.OUT_MODE:
                            CheckParamInMainArray(bn, buff, ref offset, deviceMarkerParam.OUT_MODE, _outputMode);
                            break;
                        case deviceMarkerParam.LEVEL_UP:
                            CheckParamInMainArray(bn, buff, ref offset, deviceMarkerParam.LEVEL_UP, LevelUp);
                            break;
                        case deviceMarkerParam.LEVEL_DOWN:
                            CheckParamInMainArray(bn, buff, ref offset, deviceMarkerParam.LEVEL_DOWN, LevelDown);
                            break;
                        case deviceMarkerParam.PARAM_LATITUDE:
                            CheckParamInMainArray(bn, buff, ref offset, deviceMarkerParam.PARAM_LATITUDE, Lat);
                            break;
                        case deviceMarkerParam.PARAM_LONGITUDE:
                            CheckParamInMainArray(bn, buff, ref offset, deviceMarkerParam.PARAM_LONGITUDE, Lng);
                            break;
                        // These listed codes and every code without a case, VBAT and PITCH16
                        // included, add len to offset. That ends the loop, so no code after them
                        // in the reply is compared.
                        case 33:
                        case 35:
                        case 55:
                        case 56:
                        case 57:
                        default:
                            offset += len;
                            break;
                    }
                }
            }

            // True only when every code that was pending at the start has been struck out.
            return (bn.Count == 0);
        }

        /// <summary>
        /// Builds a fresh instance from len bytes at startOffset. Each code read goes into
        /// bytesNeedUpdatePars, so the result records which codes the device sent. Fields whose
        /// code is absent keep their default values.
        /// </summary>
        public static DeviceMarkerParam ParsParam(IList<byte> buff, int startOffset, int len, bool isConfigRequest)
        {
            int offset = startOffset;
            List<byte> bytesNeedUpdatePars = new List<byte>();
            var par = new DeviceMarkerParam();
            // Set before the loop, so it is already in place on par during every ParsParamBase
            // call.
            par._isConfigRequest = isConfigRequest;

            while (offset - startOffset < len)
            {
                // Inherited codes are read by ParsParamBase. Only codes it does not take reach the
                // switch.
                if (!par.ParsParamBase(bytesNeedUpdatePars, buff, ref offset))
                {
                    switch (buff[offset])
                    {
                        // A reading that is parsed here but has no case in CheckPacket and no size
                        // or write entry.
                        case deviceMarkerParam.PARAM_VBAT_MV:
                            par.VbatMv = par.ReadUInt16FromMainArray(bytesNeedUpdatePars, buff, ref offset, deviceMarkerParam.PARAM_VBAT_MV);
                            break;
                        case deviceMarkerParam.SEND_INTERVAL:
                            par.SendInterval = par.ReadUInt16FromMainArray(bytesNeedUpdatePars, buff, ref offset, deviceMarkerParam.SEND_INTERVAL);
                            break;
                        case deviceMarkerParam.GROUP:
                            par.Group = par.ReadByteFromMainArray(bytesNeedUpdatePars, buff, ref offset, deviceMarkerParam.GROUP);
                            break;
                        case deviceMarkerParam.POWER:
                            par.Power = par.ReadByteFromMainArray(bytesNeedUpdatePars, buff, ref offset, deviceMarkerParam.POWER);
                            break;
                        case deviceMarkerParam.ADV_FORMAT:
                            par._advFormat = par.ReadByteFromMainArray(bytesNeedUpdatePars, buff, ref offset, deviceMarkerParam.ADV_FORMAT);
                            break;
                        case deviceMarkerParam.LEGACY_MODE:
                            par.LegacyMode = par.ReadBoolFromMainArray(bytesNeedUpdatePars, buff, ref offset, deviceMarkerParam.LEGACY_MODE);
                            break;
                        case deviceMarkerParam.TURN_ACCELEROMETR:
                            par.TurnAccelerometer = par.ReadBoolFromMainArray(bytesNeedUpdatePars, buff, ref offset, deviceMarkerParam.TURN_ACCELEROMETR);
                            break;
                        case deviceMarkerParam.SEND_INTERVAL_MOVE:
                            par.SendIntervalMove = par.ReadUInt16FromMainArray(bytesNeedUpdatePars, buff, ref offset, deviceMarkerParam.SEND_INTERVAL_MOVE);
                            break;
                        case deviceMarkerParam.SEND_INTERVAL_OUTRANGE:
                            par.SendIntervalOutRange = par.ReadUInt16FromMainArray(bytesNeedUpdatePars, buff, ref offset, deviceMarkerParam.SEND_INTERVAL_OUTRANGE);
                            break;
                        case deviceMarkerParam.AVERAGING_TIME:
                            par.AveragingTime = par.ReadUInt16FromMainArray(bytesNeedUpdatePars, buff, ref offset, deviceMarkerParam.AVERAGING_TIME);
                            break;
                        // The PITCH16 code fills AngleVert, the signed vertical angle.
                        case deviceMarkerParam.PARAM_PITCH16:
                            par.AngleVert = par.ReadInt16FromMainArray(bytesNeedUpdatePars, buff, ref offset, deviceMarkerParam.PARAM_PITCH16);
                            break;
                        case deviceMarkerParam.OUT_MODE:
                            // Stores the whole byte, including bits that no property reads. They
                            // survive a write-back through OUT_MODE.
                            par._outputMode = par.ReadByteFromMainArray(bytesNeedUpdatePars, buff, ref offset, deviceMarkerParam.OUT_MODE);
                            break;
                        case deviceMarkerParam.LEVEL_UP:
                            par.LevelUp = par.ReadInt16FromMainArray(bytesNeedUpdatePars, buff, ref offset, deviceMarkerParam.LEVEL_UP);
                            break;
                        case deviceMarkerParam.LEVEL_DOWN:
                            par.LevelDown = par.ReadInt16FromMainArray(bytesNeedUpdatePars, buff, ref offset, deviceMarkerParam.LEVEL_DOWN);
                            break;
                        case deviceMarkerParam.PARAM_LATITUDE:
                            par.Lat = par.ReadDoubleFromMainArray(bytesNeedUpdatePars, buff, ref offset, deviceMarkerParam.PARAM_LATITUDE);
                            break;
                        case deviceMarkerParam.PARAM_LONGITUDE:
                            par.Lng = par.ReadDoubleFromMainArray(bytesNeedUpdatePars, buff, ref offset, deviceMarkerParam.PARAM_LONGITUDE);
                            break;
                        // An unknown code makes offset jump by len and ends the parse. Fields
                        // after it keep their defaults and are not recorded as present.
                        case 33:
                        case 35:
                        case 55:
                        default:
                            offset += len;
                            break;
                    }
                }
            }

            // Assigned only after the loop, so it lists exactly the codes met before the parse
            // ended.
            par._bytesNeedUpdatePars = bytesNeedUpdatePars;
            return par;
        }



        public override bool EqualsParam(DeviceBaseParam deviceBaseParam)
        {
            // The type pattern returns false for null and for any other parameter type.
            if (deviceBaseParam is not DeviceMarkerParam par)
                return false;

            // Inherited fields come first, then every field of this class, including VbatMv and
            // AngleVert, which are never written.
            return  base.EqualsParam(par) &&
                    VbatMv == par.VbatMv &&
                    SendInterval == par.SendInterval &&
                    Group == par.Group &&
                    Power == par.Power &&
                    _advFormat == par._advFormat &&
                    LegacyMode == par.LegacyMode &&
                    TurnAccelerometer == par.TurnAccelerometer &&
                    SendIntervalMove == par.SendIntervalMove &&
                    AveragingTime == par.AveragingTime &&
                    _outputMode == par._outputMode &&
                    LevelUp == par.LevelUp &&
                    LevelDown == par.LevelDown &&
                    SendIntervalOutRange == par.SendIntervalOutRange &&
                    AngleVert == par.AngleVert &&
                    Lat == par.Lat &&
                    Lng == par.Lng;
        }


        public override DeviceBaseParam CloneParam()
        {
            // The initializer copies only the fields declared in this class. A new field must be
            // added here as well, or clones lose it.
            DeviceMarkerParam par = new DeviceMarkerParam
            {
                VbatMv = VbatMv,
                SendInterval = SendInterval,
                Group = Group,
                Power = Power,
                _advFormat = _advFormat,
                LegacyMode = LegacyMode,
                TurnAccelerometer = TurnAccelerometer,
                SendIntervalMove = SendIntervalMove,
                AveragingTime = AveragingTime,
                _outputMode = _outputMode,
                LevelUp = LevelUp,
                LevelDown = LevelDown,
                SendIntervalOutRange = SendIntervalOutRange,
                AngleVert = AngleVert,
                Lat = Lat,
                Lng = Lng
            };
            // Called on the new copy with this instance as the source. Inherited state depends on
            // CopyFrom.
            par.CopyFrom(this);
            return par;
        }

        /// <summary>
        /// Adds one code byte plus the value width for each pending code: 2 for byte and bool, 3
        /// for 16-bit values, 9 for double. Pending SEND_INTERVAL, GROUP and PARAM_LATITUDE add 3 +
        /// 2 + 9 = 14. Each size must equal what WriteParamExt writes for that code, or the writes
        /// do not fit the sized array.
        /// </summary>
        protected override void SetBlockSizeExt(ref int blockSize)
        {
            // Base sizes are added first, in step with WriteParamExt, which also writes the base
            // codes first.
            base.SetBlockSizeExt(ref blockSize);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.SEND_INTERVAL))
                blockSize += (3 + 0);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.GROUP))
                blockSize += (2 + 0);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.POWER))
                blockSize += (2 + 0);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.ADV_FORMAT))
                blockSize += (2 + 0);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.LEGACY_MODE))
                blockSize += (2 + 0);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.TURN_ACCELEROMETR))
                blockSize += (2 + 0);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.SEND_INTERVAL_MOVE))
                blockSize += (3 + 0);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.SEND_INTERVAL_OUTRANGE))
                blockSize += (3 + 0);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.AVERAGING_TIME))
                blockSize += (3 + 0);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.OUT_MODE))
                blockSize += (2 + 0);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.LEVEL_UP))
                blockSize += (3 + 0);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.LEVEL_DOWN))
                blockSize += (3 + 0);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.PARAM_LATITUDE))
                blockSize += (9 + 0);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.PARAM_LONGITUDE))
                blockSize += (9 + 0);
        }

        /// <summary>
        /// Appends each pending code after the base codes, through the AddParamForWrite overload
        /// chosen by the field's type. Changing a field's type therefore changes the bytes written,
        /// and the size in SetBlockSizeExt must change with it.
        /// </summary>
        protected override void WriteParamExt(byte[] wr, ref int offsetWr)
        {
            base.WriteParamExt(wr, ref offsetWr);
            if(_bytesNeedUpdate.Contains(deviceMarkerParam.SEND_INTERVAL))
                AddParamForWrite(wr, ref offsetWr,deviceMarkerParam.SEND_INTERVAL, SendInterval);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.GROUP))
                AddParamForWrite(wr, ref offsetWr, deviceMarkerParam.GROUP, Group);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.POWER))
                AddParamForWrite(wr, ref offsetWr, deviceMarkerParam.POWER, Power);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.ADV_FORMAT))
                AddParamForWrite(wr, ref offsetWr, deviceMarkerParam.ADV_FORMAT, _advFormat);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.LEGACY_MODE))
                AddParamForWrite(wr, ref offsetWr, deviceMarkerParam.LEGACY_MODE, LegacyMode);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.TURN_ACCELEROMETR))
                AddParamForWrite(wr, ref offsetWr, deviceMarkerParam.TURN_ACCELEROMETR, TurnAccelerometer);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.SEND_INTERVAL_MOVE))
                AddParamForWrite(wr, ref offsetWr, deviceMarkerParam.SEND_INTERVAL_MOVE, SendIntervalMove);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.SEND_INTERVAL_OUTRANGE))
                AddParamForWrite(wr, ref offsetWr, deviceMarkerParam.SEND_INTERVAL_OUTRANGE, SendIntervalOutRange);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.AVERAGING_TIME))
                AddParamForWrite(wr, ref offsetWr, deviceMarkerParam.AVERAGING_TIME, AveragingTime);
            // Writes the whole _outputMode byte, so bits that no property sets go back to the
            // device as they were parsed.
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.OUT_MODE))
                AddParamForWrite(wr, ref offsetWr, deviceMarkerParam.OUT_MODE, _outputMode);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.LEVEL_UP))
                AddParamForWrite(wr, ref offsetWr, deviceMarkerParam.LEVEL_UP, LevelUp);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.LEVEL_DOWN))
                AddParamForWrite(wr, ref offsetWr, deviceMarkerParam.LEVEL_DOWN, LevelDown);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.PARAM_LATITUDE))
                AddParamForWrite(wr, ref offsetWr, deviceMarkerParam.PARAM_LATITUDE, Lat);
            if (_bytesNeedUpdate.Contains(deviceMarkerParam.PARAM_LONGITUDE))
                AddParamForWrite(wr, ref offsetWr, deviceMarkerParam.PARAM_LONGITUDE, Lng);
        }
    }
}
