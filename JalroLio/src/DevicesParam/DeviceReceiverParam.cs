/*
 * Holds receiver settings and counters, converts them to and from a parameter-code block, and
 * compares copies of them. ParsParam reads a received block into a new instance and records every
 * code it met. CheckPacket confirms pending writes against a reply. SetBlockSizeExt and
 * WriteParamExt size and then write the pending settings, low byte first. Several settings are
 * bit-packed bytes behind properties: the logic input type is one bit per type, the logic output
 * type is a number above the active-level bit, and there are two LED flags. The six counters are
 * parsed but never written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrineraConsts;
using static PrineraConsts.DeviceBaseParam;

namespace JalroLio.DevicesParam
{
    /// <summary>
    /// Receiver settings held as a parameter packet. Each code must be the same in check, parse,
    /// size and write.
    /// </summary>
    public class DeviceReceiverParam : PrineraConsts.DeviceBaseParam
	{
		/// <summary>
		/// Takes 5 bytes in a block, the code and 4 value bytes. In WriteParamExt 115200
		/// (0x0001C200) is written as 00 C2 01 00.
		/// </summary>
		public uint BaudRate;
		public byte Protocol;
		/// <summary>
		/// The counters can be set only inside this class, by ParsParam and CloneParam. CheckPacket
		/// skips them without comparing, and no size or write entry exists for them.
		/// </summary>
		public  byte TotalLswlCount { get; private set; }
		public  byte CurrentLswlCount { get; private set; }
		public  byte TotalAmwlCount { get; private set; }
		public  byte CurrentAmwlCount { get; private set; }
		public  ushort TotalMkwlCount { get; private set; }
		public  ushort CurrentMkwlCount { get; private set; }

		/// <summary>
		/// Sent, compared and parsed as one whole byte. No property here splits it into flags.
		/// </summary>
		public byte BoolParam;
		public bool ActiveLevelLogicIn 
		{
			// Bit 0 of LogicInSetting, which shares the byte with the input type in bits 1 to 3.
			// 0xfe clears only bit 0.
			get => (LogicInSetting & 0x01) == 1;
			set
			{
				if (value)
					LogicInSetting |= 0x01;
				else
					LogicInSetting &= 0xfe;
			}
		}
        public bool ActiveLevelLogicOut
        {
            get => (LogicOutSetting & 0x01) == 1;
            set
            {
                if (value)
                    LogicOutSetting |= 0x01;
                else
                    LogicOutSetting &= 0xfe;
            }
        }
        public TypeDeviceReceiverLogicIn TypeDeviceLogicIn
		{
			get
			{
                // Tests 0x02, 0x04 and 0x08 in that order, so if several bits are set the lowest
                // wins. With none of them set the result is NO.
                if ((LogicInSetting & 0x02) == 0x02)
                    return TypeDeviceReceiverLogicIn.LSWL;
                if ((LogicInSetting & 0x04) == 0x04)
                    return TypeDeviceReceiverLogicIn.AMWL;
                if ((LogicInSetting & 0x08) == 0x08)
                    return TypeDeviceReceiverLogicIn.MKWL;
                return TypeDeviceReceiverLogicIn.NO;
            }
			set
			{
				// 0xf1 clears bits 1 to 3 and keeps bit 0 and bits 4 to 7, so the active level
				// survives a change of type.
				LogicInSetting &= 0xf1;

                // The enum number is used as a bit index. 0 leaves all three bits clear, and 2
                // sets 0x04, which reads back as AMWL. A number of 4 or more sets a bit that the
                // getter does not test, so it reads back as NO.
                int nn = (int)value;
                if (nn > 0)
                    LogicInSetting |= (byte)(1 << nn);
			}
		}
        private byte LogicInSetting;		
		/// <summary>
		/// Unlike the input type, this stores the enum number itself in bits 1 and up, and bit 0
		/// holds the active level.
		/// </summary>
		public TypeDeviceReceiverLogicIn TypeDeviceLogicOut
		{
			get
			{
				// Shifting right drops the active-level bit: 0x05 gives 2. Any result of 4 or more
				// reads as NO.
				int nn = LogicOutSetting >> 1;
				if (nn < 4)
					return (TypeDeviceReceiverLogicIn)nn;
				else
					return TypeDeviceReceiverLogicIn.NO;
			}
			set
			{
				// Keeps only bit 0, then ORs in the number shifted left by one. With the active
				// level set and a value of 3, the byte becomes 0x07.
				byte nn = (byte)value;
				nn <<= 1;
				LogicOutSetting &= 1;
				LogicOutSetting |= nn;
			}
		}
        private byte LogicOutSetting;
        public bool IsLedStatMarkers
        {
            // Bit 0 is the marker flag and bit 1 the sensor flag. 0xfe and 0xfd each clear one bit
            // and leave the others as parsed.
            get => (LedSettings & 0x01) == 0x01;
            set
            {
                if (value)
                    LedSettings |= 0x01;
                else
                    LedSettings &= 0xfe;
            }
        }
        public bool IsLedStatSensors
        {
            get => (LedSettings & 0x02) == 0x02;
            set
            {
                if (value)
                    LedSettings |= 0x02;
                else
                    LedSettings &= 0xfd;
            }
        }
        private byte LedSettings;
        public byte AddressMarkers;
		/// <summary>
		/// Cast from the raw byte without a range check, and written back as the same byte.
		/// </summary>
		public ModeWorkReceiverWithMarkers MkwlSettings;
        public ushort MkwlDefFixDelayLogicOut;

        public override bool CheckPacket(IList<byte> buff, int startOffset, int len)
		{
			// Works on a copy of the pending codes, and a code is removed when the reply's value
			// equals this instance's field. Example: with PARAM_BAUD and PROTOCOL pending, a reply
			// with a matching Protocol and a different baud leaves PARAM_BAUD, so the result is
			// false. With nothing pending the result is true.
			var bn = new List<byte>(_bytesNeedUpdate);

			int offset = startOffset;
			while (offset - startOffset < len)
			{
                // Inherited codes are checked first. The switch runs only when CheckPacketBase
                // returns false.
                if (!CheckPacketBase(buff, ref offset, bn))
                {
                    switch (buff[offset])//значение поля (код параметра)
                    {
                        case deviceReceiverParam.PARAM_BAUD:
                            if (BaudRate == ToUInt32(buff, offset + 1))
                                bn.Remove(deviceReceiverParam.PARAM_BAUD);
                            // Each step must equal the width that WriteParamExt writes for the
                            // code: 1 code byte plus 4 for baud, 1 for byte fields, and 2 for the
                            // delay.
                            offset += (1 + 4);
                            break;
                        case deviceReceiverParam.PROTOCOL:
                            if (Protocol == buff[offset + 1])
                                bn.Remove(deviceReceiverParam.PROTOCOL);
                            offset += (1 + 1);
                            break;
                        case TKRDConfigConst.PARAM_BOOL_PARAM:
                            if (BoolParam == buff[offset + 1])
                                bn.Remove(TKRDConfigConst.PARAM_BOOL_PARAM);
                            offset += (1 + 1);
                            break;
                        case TKRDConfigConst.PARAM_LOGIC_IN_SETTING:
                            if (LogicInSetting == buff[offset + 1])
                                bn.Remove(TKRDConfigConst.PARAM_LOGIC_IN_SETTING);
                            offset += (1 + 1);
                            break;
                        case TKRDConfigConst.PARAM_LED_SETTINGS:
                            if (LedSettings == buff[offset + 1])
                                bn.Remove(TKRDConfigConst.PARAM_LED_SETTINGS);
                            offset += (1 + 1);
                            break;
                        case TKRDConfigConst.PARAM_LOGIC_OUT_SETTING:
                            if (LogicOutSetting == buff[offset + 1])
                                bn.Remove(TKRDConfigConst.PARAM_LOGIC_OUT_SETTING);
                            offset += (1 + 1);
                            break;
                        case TKRDConfigConst.PARAM_NET_ADDR_MKWL:
                            if (AddressMarkers == buff[offset + 1])
                                bn.Remove(TKRDConfigConst.PARAM_NET_ADDR_MKWL);
                            offset += (1 + 1);
                            break;
                        case TKRDConfigConst.PARAM_MKWL_SETTINGS:
                            if ((byte)MkwlSettings == buff[offset + 1])
                                bn.Remove(TKRDConfigConst.PARAM_MKWL_SETTINGS);
                            offset += (1 + 1);
                            break;
                        case TKRDConfigConst.PARAM_LOGIC_OUT_MKWL_DEF_FIX_DELAY:
                            if (MkwlDefFixDelayLogicOut == ToUInt16(buff, offset + 1))
                                bn.Remove(TKRDConfigConst.PARAM_LOGIC_OUT_MKWL_DEF_FIX_DELAY);
                            offset += (1 + 2);
                            break;
                        // The counters are never written, so they are never confirmed. They are
                        // stepped over by width: 1 + 1 for the LSWL and AMWL counts and 1 + 2 for
                        // the MKWL counts.
                        case deviceReceiverParam.COUNT_LSWL:
                        case deviceReceiverParam.CURRENT_COUNT_LSWL:
                        case deviceReceiverParam.COUNT_AMWL:
                        case deviceReceiverParam.CURRENT_COUNT_AMWL:
                            offset += (1 + 1);
                            break;
                        case deviceReceiverParam.COUNT_MKWL:
                        case deviceReceiverParam.CURRENT_COUNT_MKWL:
                            offset += (1 + 2);
                            break;
                        // An unknown code adds len to offset and ends the loop. Codes after it in
                        // the reply are not compared.
                        default:
                            offset += len;
                            break;
                    }
                }
            }

			// True only when every code that was pending at the start was matched by the reply.
			return (bn.Count == 0);
		}


		/// <summary>
		/// Builds a new instance from len bytes at startOffset. Every code handled, counters
		/// included, is recorded in bytesNeedUpdatePars, which is stored on the result after the
		/// loop.
		/// </summary>
		public static DeviceReceiverParam ParsParam(IList<byte> buff, int startOffset, int len, bool isConfigRequest)
		{
			int offset = startOffset;
			List<byte> bytesNeedUpdatePars = new List<byte>();
			var par = new DeviceReceiverParam();
            // Set before the loop, so it is already in place on par during every ParsParamBase
            // call.
            par._isConfigRequest = isConfigRequest;

            while (offset - startOffset < len)
			{
                if (!par.ParsParamBase(bytesNeedUpdatePars, buff, ref offset))
                {
                    switch (buff[offset])//значение поля (код параметра)
                    {
                        case deviceReceiverParam.PARAM_BAUD:
                            // ToUInt32 reads the 4 bytes that follow the code, and offset then
                            // moves past all 5.
                            par.BaudRate = ToUInt32(buff, offset + 1);
                            NeedUpdateAdd(bytesNeedUpdatePars, deviceReceiverParam.PARAM_BAUD);
                            offset += 5;
                            break;
                        case deviceReceiverParam.PROTOCOL:
                            par.Protocol = buff[offset + 1];
                            NeedUpdateAdd(bytesNeedUpdatePars, deviceReceiverParam.PROTOCOL);
                            offset += 2;
                            break;
                        case deviceReceiverParam.COUNT_LSWL:
                            par.TotalLswlCount = buff[offset + 1];
                            NeedUpdateAdd(bytesNeedUpdatePars, deviceReceiverParam.COUNT_LSWL);
                            offset += 2;
                            break;
                        case deviceReceiverParam.CURRENT_COUNT_LSWL:
                            par.CurrentLswlCount = buff[offset + 1];
                            NeedUpdateAdd(bytesNeedUpdatePars, deviceReceiverParam.CURRENT_COUNT_LSWL);
                            offset += 2;
                            break;
                        case deviceReceiverParam.COUNT_AMWL:
                            par.TotalAmwlCount = buff[offset + 1];
                            NeedUpdateAdd(bytesNeedUpdatePars, deviceReceiverParam.COUNT_AMWL);
                            offset += 2;
                            break;
                        case deviceReceiverParam.CURRENT_COUNT_AMWL:
                            par.CurrentAmwlCount = buff[offset + 1];
                            NeedUpdateAdd(bytesNeedUpdatePars, deviceReceiverParam.CURRENT_COUNT_AMWL);
                            offset += 2;
                            break;
                        case deviceReceiverParam.COUNT_MKWL:
                            par.TotalMkwlCount = ToUInt16(buff, offset + 1);
                            NeedUpdateAdd(bytesNeedUpdatePars, deviceReceiverParam.COUNT_MKWL);
                            offset += 3;
                            break;
                        case deviceReceiverParam.CURRENT_COUNT_MKWL:
                            par.CurrentMkwlCount = ToUInt16(buff, offset + 1);
                            NeedUpdateAdd(bytesNeedUpdatePars, deviceReceiverParam.CURRENT_COUNT_MKWL);
                            offset += 3;
                            break;
                        case TKRDConfigConst.PARAM_BOOL_PARAM:
                            par.BoolParam = buff[offset + 1];
                            NeedUpdateAdd(bytesNeedUpdatePars, TKRDConfigConst.PARAM_BOOL_PARAM);
                            offset += 2;
                            break;
                        case TKRDConfigConst.PARAM_LED_SETTINGS:
                            par.LedSettings = buff[offset + 1];
                            NeedUpdateAdd(bytesNeedUpdatePars, TKRDConfigConst.PARAM_LED_SETTINGS);
                            offset += 2;
                            break;
                        case TKRDConfigConst.PARAM_LOGIC_IN_SETTING:
                            par.LogicInSetting = buff[offset + 1];
                            NeedUpdateAdd(bytesNeedUpdatePars, TKRDConfigConst.PARAM_LOGIC_IN_SETTING);
                            offset += 2;
                            break;
                        case TKRDConfigConst.PARAM_NET_ADDR_MKWL:
                            par.AddressMarkers = buff[offset + 1];
                            NeedUpdateAdd(bytesNeedUpdatePars, TKRDConfigConst.PARAM_NET_ADDR_MKWL);
                            offset += 2;
                            break;
                        case TKRDConfigConst.PARAM_LOGIC_OUT_SETTING:
                            par.LogicOutSetting = buff[offset + 1];
                            NeedUpdateAdd(bytesNeedUpdatePars, TKRDConfigConst.PARAM_LOGIC_OUT_SETTING);
                            offset += 2;
                            break;
                        case TKRDConfigConst.PARAM_MKWL_SETTINGS:
                            par.MkwlSettings = (ModeWorkReceiverWithMarkers)buff[offset + 1];
                            NeedUpdateAdd(bytesNeedUpdatePars, TKRDConfigConst.PARAM_MKWL_SETTINGS);
                            offset += 2;
                            break;
                        case TKRDConfigConst.PARAM_LOGIC_OUT_MKWL_DEF_FIX_DELAY:
                            par.MkwlDefFixDelayLogicOut = ToUInt16(buff, offset + 1);
                            NeedUpdateAdd(bytesNeedUpdatePars, TKRDConfigConst.PARAM_LOGIC_OUT_MKWL_DEF_FIX_DELAY);
                            offset += 3;
                            break;
                        // Stops the parse. Fields after the unknown code keep their defaults and
                        // are not recorded.
                        default:
                            offset += len;
                            break;
                    }
                }
            }

			par._bytesNeedUpdatePars = bytesNeedUpdatePars;
			return par;
		}


        public override bool EqualsParam(DeviceBaseParam deviceBaseParam)
		{
			// Returns false for null and for any other parameter type.
			if (deviceBaseParam is not DeviceReceiverParam par)
				return false;

			// The counters are compared as well, so a stored copy no longer equals a fresh reading
			// once the device's counts change.
			return	base.EqualsParam(par) &&
					BaudRate == par.BaudRate &&
					Protocol == par.Protocol &&
					TotalLswlCount == par.TotalLswlCount &&
					CurrentLswlCount == par.CurrentLswlCount &&
					TotalAmwlCount == par.TotalAmwlCount &&
					CurrentAmwlCount == par.CurrentAmwlCount &&
					TotalMkwlCount == par.TotalMkwlCount &&
					CurrentMkwlCount == par.CurrentMkwlCount &&
					BoolParam == par.BoolParam &&
					AddressMarkers == par.AddressMarkers &&
					LogicInSetting == par.LogicInSetting &&
					LedSettings == par.LedSettings &&
                    LogicOutSetting == par.LogicOutSetting &&
					MkwlSettings == par.MkwlSettings &&
					MkwlDefFixDelayLogicOut == par.MkwlDefFixDelayLogicOut;
		}


		public override DeviceBaseParam CloneParam()
		{
			// The initializer copies the fields of this class, including the counters with private
			// setters, which are reachable here. CopyFrom(this) then runs on the copy.
			DeviceReceiverParam par = new DeviceReceiverParam
			{
				BaudRate = BaudRate,
				Protocol = Protocol,
                CurrentLswlCount = CurrentLswlCount,
				TotalLswlCount = TotalLswlCount,
                CurrentAmwlCount = CurrentAmwlCount,
				TotalAmwlCount = TotalAmwlCount,
                CurrentMkwlCount = CurrentMkwlCount,
				TotalMkwlCount = TotalMkwlCount,
				BoolParam = BoolParam,
				LogicInSetting = LogicInSetting,
				LedSettings = LedSettings,
                LogicOutSetting = LogicOutSetting,
				AddressMarkers = AddressMarkers,
				MkwlSettings = MkwlSettings,
				MkwlDefFixDelayLogicOut = MkwlDefFixDelayLogicOut
			};
			par.CopyFrom(this);
			return par;
		}

		/// <summary>
		/// Adds only this class's writable codes and does not call the base method. Example:
		/// pending PARAM_BAUD and LOGIC_OUT_MKWL_DEF_FIX_DELAY add 5 + 3 = 8. Each size must match
		/// what WriteParamExt writes for the same code.
		/// </summary>
		protected override void SetBlockSizeExt(ref int blockSize)
		{
			if (_bytesNeedUpdate.Contains(deviceReceiverParam.PARAM_BAUD))
				blockSize += (5 + 0);
			if (_bytesNeedUpdate.Contains(deviceReceiverParam.PROTOCOL))
				blockSize += (2 + 0);
			if (_bytesNeedUpdate.Contains(TKRDConfigConst.PARAM_BOOL_PARAM))
				blockSize += (2 + 0);
			if (_bytesNeedUpdate.Contains(TKRDConfigConst.PARAM_NET_ADDR_MKWL))
				blockSize += (2 + 0);
			if (_bytesNeedUpdate.Contains(TKRDConfigConst.PARAM_LOGIC_IN_SETTING))
				blockSize += (2 + 0);
			if (_bytesNeedUpdate.Contains(TKRDConfigConst.PARAM_LED_SETTINGS))
				blockSize += (2 + 0);
			if (_bytesNeedUpdate.Contains(TKRDConfigConst.PARAM_LOGIC_OUT_SETTING))
				blockSize += (2 + 0);
			if (_bytesNeedUpdate.Contains(TKRDConfigConst.PARAM_MKWL_SETTINGS))
				blockSize += (2 + 0);
			if (_bytesNeedUpdate.Contains(TKRDConfigConst.PARAM_LOGIC_OUT_MKWL_DEF_FIX_DELAY))
				blockSize += (3 + 0);
		}

        /// <summary>
        /// Writes each pending code byte followed by its value at offsetWr, and leaves offsetWr
        /// past the last value. It does not call the base method, in step with SetBlockSizeExt.
        /// </summary>
        protected override void WriteParamExt(byte[] wr, ref int offsetWr)
		{
			if (_bytesNeedUpdate.Contains(deviceReceiverParam.PARAM_BAUD))
			{
                wr[offsetWr] = deviceReceiverParam.PARAM_BAUD;
                // Low byte first: each shift by 8 moves the next byte down, and & 0xff keeps only
                // that byte.
                wr[offsetWr + 1] = (byte)((BaudRate) & 0xff);
				wr[offsetWr + 2] = (byte)((BaudRate >> 8) & 0xff);
				wr[offsetWr + 3] = (byte)((BaudRate >> 16) & 0xff);
				wr[offsetWr + 4] = (byte)((BaudRate >> 24) & 0xff);
				offsetWr += 5;
			}
			if (_bytesNeedUpdate.Contains(deviceReceiverParam.PROTOCOL))
			{
                wr[offsetWr] = deviceReceiverParam.PROTOCOL;
                wr[offsetWr + 1] = (byte)((Protocol) & 0xff);
				offsetWr += 2;
			}
			if (_bytesNeedUpdate.Contains(TKRDConfigConst.PARAM_BOOL_PARAM))
			{
				wr[offsetWr] = TKRDConfigConst.PARAM_BOOL_PARAM;
				wr[offsetWr + 1] = BoolParam;
				offsetWr += 2;
			}
			if (_bytesNeedUpdate.Contains(TKRDConfigConst.PARAM_NET_ADDR_MKWL))
			{
				wr[offsetWr] = TKRDConfigConst.PARAM_NET_ADDR_MKWL;
				wr[offsetWr + 1] = AddressMarkers;
				offsetWr += 2;
			}
			if (_bytesNeedUpdate.Contains(TKRDConfigConst.PARAM_LOGIC_IN_SETTING))
			{
				wr[offsetWr] = TKRDConfigConst.PARAM_LOGIC_IN_SETTING;
				// The whole byte is sent, so the active level and the type bits are written
				// together.
				wr[offsetWr + 1] = LogicInSetting;
				offsetWr += 2;
			}
			if (_bytesNeedUpdate.Contains(TKRDConfigConst.PARAM_LED_SETTINGS))
			{
				wr[offsetWr] = TKRDConfigConst.PARAM_LED_SETTINGS;
				wr[offsetWr + 1] = LedSettings;
				offsetWr += 2;
			}
			if (_bytesNeedUpdate.Contains(TKRDConfigConst.PARAM_LOGIC_OUT_SETTING))
			{
				wr[offsetWr] = TKRDConfigConst.PARAM_LOGIC_OUT_SETTING;
				wr[offsetWr + 1] = LogicOutSetting;
				offsetWr += 2;
			}
			if (_bytesNeedUpdate.Contains(TKRDConfigConst.PARAM_MKWL_SETTINGS))
			{
				wr[offsetWr] = TKRDConfigConst.PARAM_MKWL_SETTINGS;
				wr[offsetWr + 1] = (byte)MkwlSettings;
				offsetWr += 2;
			}
			if (_bytesNeedUpdate.Contains(TKRDConfigConst.PARAM_LOGIC_OUT_MKWL_DEF_FIX_DELAY))
			{
				wr[offsetWr] = TKRDConfigConst.PARAM_LOGIC_OUT_MKWL_DEF_FIX_DELAY;
				// Low byte first: 500 (0x01F4) is written as F4 01.
				wr[offsetWr + 1] = (byte)((MkwlDefFixDelayLogicOut) & 0xff);
				wr[offsetWr + 2] = (byte)((MkwlDefFixDelayLogicOut >> 8) & 0xff);
				offsetWr += 3;
			}
		}
	}
}
