/*
 * Builds, parses and checks the byte packets that read and write a device's base settings. Each
 * packet has a 16-byte header (block size, a 4-byte time value, two fixed bytes and the 8-byte
 * current password), then records made of a code byte and its data, then a CRC_1wire byte.
 * WriteParam writes the codes queued in _bytesNeedUpdate. CheckPacket then matches the device's
 * echo against that same list. The static ParsParamBase reads a reply into a new instance and
 * records each code it found in _bytesNeedUpdatePars. Size, write and check overloads are virtual,
 * so subclasses can add records; GetToWrite and CloneParam copy an instance before a write.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Diagnostics;

namespace PrineraConsts
{
    public partial class DeviceBaseParam
    {
        /// <summary>
        /// Parameter codes queued for writing; WriteParam emits a record for each, and CheckPacket
        /// expects each one echoed back with the same data.
        /// </summary>
        protected List<byte> _bytesNeedUpdate = new List<byte>();

        /// <summary>
        /// Bytes sent under GetSetPass; the record carries exactly 8 data bytes, so WriteParam
        /// skips any other length and CheckPacketBase throws on it.
        /// </summary>
        protected byte[] pass = new byte[8];
        /// <summary>
        /// Codes found by the last parse; TubeLengthType and the IsParsContains properties read
        /// this list, not _bytesNeedUpdate.
        /// </summary>
        protected List<byte> _bytesNeedUpdatePars = new List<byte>();

        /// <summary>
        /// Bit field sent and read under OptionPRINERAMonitor: bit 0 is pinEnabled, bit 1 is
        /// oldAdvertising; other bits are kept as read.
        /// </summary>
        private byte _prineraMonitor;
        protected bool _isConfigRequest;
        protected bool _needCheckPass = false;
        protected bool _onlyCheckPass = false;

        /// <summary>
        /// Padded with '\0' to 8 characters, and its first 8 UTF-8 bytes go into header bytes 8..15
        /// of every write and password-check packet.
        /// </summary>
        protected string _currentPass = "testtest";
        public int numberFW;
        public TypePrefixFw prefixFW;
        /// <summary>
        /// All 16 data bytes of the last version record, including anything after the first zero
        /// byte.
        /// </summary>
        public byte[] RawDataFw = new byte[0];

        public bool pinEnabled
        {
            get => (_prineraMonitor & 0x01) == 0x01;
            set
            {
                // Setting or clearing one bit leaves the other bits of _prineraMonitor as they
                // are; the clear mask unchecked((byte)~0x01) is 0xFE, and unchecked is needed
                // because ~0x01 is the int -2.
                if (value) _prineraMonitor |= 0x01;
                else _prineraMonitor &= unchecked((byte)~0x01);
            }
        }
        public bool oldAdvertising
        {
            get => (_prineraMonitor & 0x02) == 0x02;
            set
            {
                if (value) _prineraMonitor |= 0x02;
                else _prineraMonitor &= unchecked((byte)~0x02);
            }
        }

        public TubeLengthType TubeLengthType
        {
            // Bits 2..4 of devFlags, and only when a DevFlags record was parsed; for example
            // devFlags 0x14 gives (0x14 >> 2) & 0x07 = 5.
            get => NeedUpdateParsContains((int)EParamCommonRespons.DevFlags) ? (TubeLengthType)((devFlags >> 2) & 0x07) : TubeLengthType.Unknown;
        }

        /// <summary>
        /// Decodes all 8 bytes, so a padded password keeps its trailing '\0' characters.
        /// </summary>
        public string NewPassStr => Encoding.UTF8.GetString(pass);
        public byte[] NewPassArray { get => pass; set => pass = value; }

        public bool NeedCheckPass => _needCheckPass;

        public bool IsConfigRequest => _isConfigRequest;
        public List<byte> NeedUpdate => _bytesNeedUpdate;

        public bool IsOnlyCheckPass => _onlyCheckPass;
        public bool IsValidPassword;
        public string CurrentPass => _currentPass;
        public StatusWirelessSensor StateAirSensor;

        public uint serial;
        public uint ProcId;
        public uint status;
        public uint devFlags;
        public sbyte Temperature;
        public byte[] pin = new byte[4]; //если длина не 4 байта, то считаем, что пина нет
        /// <summary>
        /// Seven bytes, matching the 8-byte GetSetBtId record (code plus 7 data bytes).
        /// </summary>
        public byte[] arrayBtId = new byte[7];

        public bool IsParsContainsVersion => NeedUpdateParsContains((byte)EParamCommonRespons.VersoinFW);
        public bool IsParsContainsDevFlags => NeedUpdateParsContains((byte)EParamCommonRespons.DevFlags);
        public bool IsContainsPassBt => NeedUpdateContains((byte)EParamCommonWrite.BluetoothPassword);

        /// <summary>
        /// Keeps the list free of duplicates, so one record per code is written and one removal in
        /// CheckPacket clears it.
        /// </summary>
        public void NeedUpdateAdd(byte flag)
        {
            if (!_bytesNeedUpdate.Contains(flag)) _bytesNeedUpdate.Add(flag);
        }

        public void NeedUpdateRemove(byte flag) => _bytesNeedUpdate.Remove(flag);

        public bool NeedUpdateContains(byte flag) => _bytesNeedUpdate.Contains(flag);

        /// <summary>
        /// True only when this code is the single queued write, e.g. the list built by
        /// OnlyWriteMode.
        /// </summary>
        public bool NeedUpdateContainsOnly(byte flag) => (_bytesNeedUpdate.Count == 1) && _bytesNeedUpdate.Contains(flag);

        public bool NeedUpdateEmpty() => (_bytesNeedUpdate.Count == 0);

        public bool NeedUpdateParsContains(byte flag) => _bytesNeedUpdatePars.Contains(flag);

        /// <summary>
        /// Works on a copy so the queued list survives. Each record whose data matches is removed
        /// from the copy, and true means nothing is left. With nothing queued it returns true
        /// whatever the buffer holds.
        /// </summary>
        public virtual bool CheckPacket(IList<byte> buff, int startOffset, int len)
        {
            var c = new List<byte>(_bytesNeedUpdate);
            var offset = startOffset;
            while ((offset - startOffset) < len)
            {
                // An unknown code has no known length, so jumping by len ends the loop and leaves
                // any later records unchecked.
                if (!CheckPacketBase(buff, ref offset, c)) offset += len;
            }

            return c.Count == 0; //Вернет true, если все параметры записаны
        }

        /// <summary>
        /// Size and content must agree. For example, a queued pass and pin give 17 + 9 + 5 = 31
        /// bytes, with records at 16..24 and 25..29 and the CRC at 30, which is where offsetWr
        /// stops.
        /// </summary>
        public virtual byte[] WriteParam()
        {
            int blockSize = GetBlockSizeBase();
            SetBlockSizeExt(ref blockSize);
            var dataOut = GetArrayWriteParam(blockSize);

            int offsetWr = 16; //реальный размер data
            WriteParamBase(dataOut, ref offsetWr);
            WriteParamExt(dataOut, ref offsetWr);

            // The CRC covers every byte before it, header included, and fills the last slot of the
            // block.
            dataOut[offsetWr] = PRINERAConfigConst.CRC_1wire(dataOut, 0, offsetWr);
            return dataOut;
        }



        /// <summary>
        /// Builds a fixed 18-byte packet that sends only the current password, with the same header
        /// layout as a write but 0xF5 in byte 7 instead of 0xF4. It returns null if encoding
        /// throws, for example when the current password is null.
        /// </summary>
        public byte[] CheckPass()
        {
            byte[] Pass;
            try
            {
                // PadRight guarantees at least 8 bytes. A longer password or multi-byte characters
                // give more, and only the first 8 are sent.
                Pass = Encoding.UTF8.GetBytes(_currentPass.PadRight(8, '\0'));
            }
            catch (Exception ex)
            {
                Console.WriteLine("CheckPass exception: {0}", ex.Message);
                return null;
            }

            var result = new byte[18];
            // 0x12 equals the packet length of 18, in the place where GetArrayWriteParam puts the
            // block size; bytes 1..5 stay zero where that method writes the high size byte and the
            // time value.
            result[0] = 0x12;
            result[1] = 0x00;
            result[2] = 0x00;
            result[3] = 0x00;
            result[4] = 0x00;
            result[5] = 0x00;
            result[6] = 0x82;
            result[7] = 0xF5;
            result[8] = Pass[0];
            result[9] = Pass[1];
            result[10] = Pass[2];
            result[11] = Pass[3];
            result[12] = Pass[4];
            result[13] = Pass[5];
            result[14] = Pass[6];
            result[15] = Pass[7];
            result[16] = 0x12;
            // CRC over bytes 0..16 goes in the final byte 17.
            result[17] = PRINERAConfigConst.CRC_1wire(result, 0, 17);
            return result;
        }

        //Этот метод вызвается в том случаеи, если мы приняли верное значение, и знаем,
        //что верный пароль мы больше не запрашиваем
        //Такая мера применяется для того, чтобы мы запрашивали пароль малое количество раз
        public void ResetNeedCheckPass()
        {
            _needCheckPass = false;
        }

        public string GetStringNumberFW()
        {
            // Splits numberFW into two 2-digit parts; for example prefix LSWL with 312 gives
            // "LSWL-03.12".
            return string.Format("{0}-{1:d2}.{2:d2}", prefixFW.ToString(), numberFW / 100, numberFW % 100);
        }

        public string GetStringBtId()
        {
            return GetStringBtId(arrayBtId, 0);
        }

        public string GetStringBtPin()
        {
            return GetStringBtPin(pin, 0);
        }

        static public string GetStringBtId(byte[] arrayBtId, int offset)
        {
            // Takes up to 7 bytes from offset, stopping at the first zero byte. A leading zero
            // gives an empty string.
            var i = 0;
            while ((i < 7) && (arrayBtId[i + offset] != 0x00)) i++;
            if (i > 0) return Encoding.ASCII.GetString(arrayBtId, offset, i);
            return string.Empty;
        }

        static public TypePrefixFw GetPrefixFwFromStr(string strFW)
        {
            // Prefixes are tested in this order, and the first match wins.
            if (strFW.StartsWith(TypePrefixFw.LSWL.ToString())) return TypePrefixFw.LSWL;
            if (strFW.StartsWith(TypePrefixFw.AGLS.ToString())) return TypePrefixFw.AGLS;
            if (strFW.StartsWith(TypePrefixFw.AMWL.ToString())) return TypePrefixFw.AMWL;
            if (strFW.StartsWith(TypePrefixFw.MKWL.ToString())) return TypePrefixFw.MKWL;
            if (strFW.StartsWith(TypePrefixFw.RDWL.ToString())) return TypePrefixFw.RDWL;
            // Any string without a known prefix, including a PRINERA one, maps to PRINERA.
            return TypePrefixFw.PRINERA;
        }

        /// <summary>
        /// Has no case for AGLS, so that prefix gives "Unknown" even though GetPrefixFwFromStr can
        /// return it.
        /// </summary>
        public static string TypeDeviceFromPrefix(TypePrefixFw prefixFW)
        {
            switch (prefixFW)
            {
                case TypePrefixFw.LSWL: return "PRINERA-Air";
                case TypePrefixFw.AMWL: return "TKAM-Air";
                case TypePrefixFw.PRINERA: return "PRINERA";
                case TypePrefixFw.MKWL: return "TK-Marker-Air";
                case TypePrefixFw.RDWL: return "TK-Reciever-Air";
                default: return "Unknown";
            }
        }

        /// <summary>
        /// Takes the part after the first '-' as "major.minor", so "LSWL-3.12" gives 312; without a
        /// '-' it parses from the start; a missing dot or non-number gives 0.
        /// </summary>
        static public int GetNumberFWFromStr(string strFW)
        {
            var end = strFW.IndexOf('-');
            var arr = strFW.Substring(end + 1).Split('.');
            // Parts after the minor number are ignored, so "LSWL-3.12.5" also gives 312.
            if (arr.Length < 2 || !int.TryParse(arr[0], out var major) || !int.TryParse(arr[1], out var minor)) return 0;
            return (major * 100) + minor;
        }

        /// <summary>
        /// Builds a request that only checks the given password: no codes are queued, so WriteParam
        /// would give just the header and CRC (17 bytes).
        /// </summary>
        public static DeviceBaseParam OnlyCheckPass(string passToWrite)
        {
            return new DeviceBaseParam
            {
                _needCheckPass = true,
                _currentPass = passToWrite,
                _onlyCheckPass = true
            };
        }

        /// <summary>
        /// Builds a request that checks the given password and writes only the air-sensor mode, as
        /// one 2-byte GetSetAirMode record.
        /// </summary>
        public static DeviceBaseParam OnlyWriteMode(string passToWrite, StatusWirelessSensor mode)
        {
            var deviceBaseParam = new DeviceBaseParam
            {
                _needCheckPass = true,
                _currentPass = passToWrite,
                StateAirSensor = mode
            };
            deviceBaseParam.NeedUpdateAdd((int)EParamCommonWrite.GetSetAirMode);
            return deviceBaseParam;
        }

        /// <summary>
        /// Accepts only 8 characters that encode to exactly 8 UTF-8 bytes, and returns null
        /// otherwise or on any exception, including a null argument. The password check stays off.
        /// </summary>
        public static DeviceBaseParam WritePasswordWithoutCheck(string newPassword)
        {
            try
            {
                if (newPassword.Length == 8)
                {
                    var newPass = Encoding.UTF8.GetBytes(newPassword);
                    // Rules out multi-byte characters: an 8-character string containing Cyrillic
                    // letters encodes to more than 8 bytes and is rejected.
                    if (newPass.Length == 8)
                    {
                        var dbp = new DeviceBaseParam();
                        dbp.NeedUpdateAdd((int)EParamCommonWrite.GetSetPass);
                        dbp.NewPassArray = newPass;
                        return dbp;
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Walks the records between startOffset and startOffset + len into a new base instance, so
        /// subclass overrides of the instance parser are not used here. A record that runs past the
        /// end of buff makes the indexer throw.
        /// </summary>
        public static DeviceBaseParam ParsParamBase(IList<byte> buff, int startOffset, int len, bool isConfigRequest = false)
        {
            var offset = startOffset;
            List<byte> bytesNeedUpdatePars = new List<byte>();

            var result = new DeviceBaseParam();
            result._isConfigRequest = isConfigRequest;

            while ((offset - startOffset) < len)
            {
                // An unknown code stops parsing here, because its length cannot be known; values
                // read before it are kept.
                if (!result.ParsParamBase(bytesNeedUpdatePars, buff, ref offset)) offset += len;
            }

            // Assigned after the loop, so the new instance's own list is replaced by the one the
            // reads filled.
            result._bytesNeedUpdatePars = bytesNeedUpdatePars;
            return result;
        }

        protected bool IListCompareWithArray(IList<byte> buff, int offset, byte[] array)
        {
            for (int i = 0; i < array.Length; i++)
                if (array[i] != buff[offset + i]) return false;
            return true;
        }

        /// <summary>
        /// Reads one record at offset, stores its value in a field, adds its code to
        /// bytesNeedUpdatePars and moves offset past it. It returns false only for an unknown code,
        /// and then leaves offset unchanged.
        /// </summary>
        protected virtual bool ParsParamBase(List<byte> bytesNeedUpdatePars, IList<byte> buff, ref int offset)
        {
            switch (buff[offset])
            {
                case (byte)EParamCommonRespons.ProcId: //RESP_PROC_ID
                    ProcId = ReadUInt32FromMainArray(bytesNeedUpdatePars, buff, ref offset, (byte)EParamCommonRespons.ProcId);
                    return true;
                case (byte)EParamCommonRespons.GetSerial: //RESP_PROC_SERIAL_NUMBER_GET
                    serial = ReadUInt32FromMainArray(bytesNeedUpdatePars, buff, ref offset, (byte)EParamCommonRespons.GetSerial);
                    return true;

                case (byte)EParamCommonRespons.Status:
                    status = ReadUInt32FromMainArray(bytesNeedUpdatePars, buff, ref offset, (byte)EParamCommonRespons.Status);
                    return true;

                case (byte)EParamCommonRespons.VersoinFW:
                    // Reads 16 data bytes, cuts them at the first zero byte, decodes them as UTF-8
                    // and trims '\0', ';' and spaces at both ends before deriving prefix and
                    // number.
                    var tmpArray = ReadFromMainArray(bytesNeedUpdatePars, buff, ref offset, (byte)EParamCommonRespons.VersoinFW, 17);
                    var idxNull = Array.IndexOf(tmpArray, (byte)0x00);
                    if (idxNull == -1) idxNull = tmpArray.Length;
                    var strFW = Encoding.UTF8.GetString(tmpArray, 0, idxNull).Trim('\0', ';', ' ');

                    prefixFW = GetPrefixFwFromStr(strFW);
                    numberFW = GetNumberFWFromStr(strFW);
                    RawDataFw = tmpArray;
                    return true;

                case (byte)EParamCommonRespons.DevFlags:
                    devFlags = ReadUInt32FromMainArray(bytesNeedUpdatePars, buff, ref offset, (byte)EParamCommonRespons.DevFlags);
                    return true;

                // The password data is skipped, not read: offset moves past the code and 8 bytes.
                // The code recorded is the write code BluetoothPassword, not the response code.
                case (byte)EParamCommonRespons.BluetoothPassword: //PARAM_PASS_BT
                    IsValidPassword = true;
                    offset += 9;
                    NeedUpdateAdd(bytesNeedUpdatePars, (byte)EParamCommonWrite.BluetoothPassword);
                    return true;

                case (byte)EParamCommonWrite.GetSetAirMode: //PARAM_WIRELESS_SENSOR_MODE
                    StateAirSensor = (StatusWirelessSensor)ReadByteFromMainArray(bytesNeedUpdatePars, buff, ref offset, (byte)EParamCommonWrite.GetSetAirMode);
                    return true;

                case (byte)EParamCommonWrite.GetSetBtId: //PARAM_BT_ID_STR
                    // The 7 data bytes are copied into the existing arrayBtId rather than
                    // replacing it, so any reference to that array sees the new bytes.
                    Array.Copy(ReadFromMainArray(bytesNeedUpdatePars, buff, ref offset, (byte)EParamCommonWrite.GetSetBtId, 8), arrayBtId, arrayBtId.Length);
                    return true;

                case (byte)EParamCommonWrite.GetSetPin: //PARAM_BT_PIN_STR
                    Array.Copy(ReadFromMainArray(bytesNeedUpdatePars, buff, ref offset, (byte)EParamCommonWrite.GetSetPin, 5), pin, pin.Length);
                    return true;

                case (byte)EParamCommonWrite.OptionPRINERAMonitor:
                    _prineraMonitor = ReadByteFromMainArray(bytesNeedUpdatePars, buff, ref offset, (byte)EParamCommonWrite.OptionPRINERAMonitor);
                    return true;

                case (byte)EParamCommonRespons.Temperature:
                    Temperature = ReadSbyteFromMainArray(bytesNeedUpdatePars, buff, ref offset, (byte)EParamCommonRespons.Temperature);
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Compares one echoed record with the value this instance holds and removes its code from
        /// the list only on a full match. Any known code returns true even on a mismatch, so the
        /// scan goes on; a length mismatch between field and record throws.
        /// </summary>
        protected virtual bool CheckPacketBase(IList<byte> buff, ref int offset, List<byte> bytesNeedUpdateCheck)
        {
            switch (buff[offset])
            {
                case (byte)EParamCommonWrite.GetSetPass:
                    CheckParamInMainArray(bytesNeedUpdateCheck, buff, ref offset, (byte)EParamCommonWrite.GetSetPass, 9, pass);
                    return true;

                case (byte)EParamCommonWrite.GetSetBtId:
                    CheckParamInMainArray(bytesNeedUpdateCheck, buff, ref offset, (byte)EParamCommonWrite.GetSetBtId, 8, arrayBtId);
                    return true;

                case (byte)EParamCommonWrite.GetSetPin:
                    CheckParamInMainArray(bytesNeedUpdateCheck, buff, ref offset, (byte)EParamCommonWrite.GetSetPin, 5, pin);
                    return true;

                case (byte)EParamCommonWrite.OptionPRINERAMonitor:
                    CheckParamInMainArray(bytesNeedUpdateCheck, buff, ref offset, (byte)EParamCommonWrite.OptionPRINERAMonitor, _prineraMonitor);
                    return true;

                case (byte)EParamCommonWrite.GetSetAirMode:
                    CheckParamInMainArray(bytesNeedUpdateCheck, buff, ref offset, (byte)EParamCommonWrite.GetSetAirMode, (byte)StateAirSensor);
                    return true;

                default:
                    return false;
            }
        }

        protected virtual void SetBlockSizeExt(ref int blockSize)
        { }

        /// <summary>
        /// 17 is the 16-byte header plus the CRC byte; each queued record adds its code byte plus
        /// data.
        /// </summary>
        protected int GetBlockSizeBase()
        {
            var blockSize = 17; //16 + crc, crc добавляем в любом случае

            // These conditions must stay identical to those in WriteParamBase, or the CRC lands at
            // the wrong index or past the array end.
            if (_bytesNeedUpdate.Contains((byte)EParamCommonWrite.GetSetPass) && (pass.Length == 8)) blockSize += 9;
            if (_bytesNeedUpdate.Contains((byte)EParamCommonWrite.GetSetBtId) && (arrayBtId.Length == 7)) blockSize += 8;
            if (_bytesNeedUpdate.Contains((byte)EParamCommonWrite.GetSetPin)) blockSize += 5;

            if (_bytesNeedUpdate.Contains((byte)EParamCommonWrite.OptionPRINERAMonitor)) blockSize += 2;

            if (_bytesNeedUpdate.Contains((byte)EParamCommonWrite.GetSetAirMode)) blockSize += 2;
            return blockSize;
        }

        /// <summary>
        /// Writes records in a fixed order starting at offsetWr and advances it. A queued pin whose
        /// length is not 4 throws from AddParamForWrite.
        /// </summary>
        protected void WriteParamBase(byte[] wr, ref int offsetWr)
        {
            if (_bytesNeedUpdate.Contains((byte)EParamCommonWrite.GetSetPass) && (pass.Length == 8)) AddParamForWrite(wr, ref offsetWr, (byte)EParamCommonWrite.GetSetPass, 9, pass);
            if (_bytesNeedUpdate.Contains((byte)EParamCommonWrite.GetSetBtId) && (arrayBtId.Length == 7)) AddParamForWrite(wr, ref offsetWr, (byte)EParamCommonWrite.GetSetBtId, 8, arrayBtId);
            if (_bytesNeedUpdate.Contains((byte)EParamCommonWrite.GetSetPin)) AddParamForWrite(wr, ref offsetWr, (byte)EParamCommonWrite.GetSetPin, 5, pin);
            if (_bytesNeedUpdate.Contains((byte)EParamCommonWrite.OptionPRINERAMonitor)) AddParamForWrite(wr, ref offsetWr, (byte)EParamCommonWrite.OptionPRINERAMonitor, _prineraMonitor);
            if (_bytesNeedUpdate.Contains((byte)EParamCommonWrite.GetSetAirMode)) AddParamForWrite(wr, ref offsetWr, (byte)EParamCommonWrite.GetSetAirMode, (byte)StateAirSensor);
        }

        protected virtual void WriteParamExt(byte[] wr, ref int offsetWr)
        { }

        /// <summary>
        /// Allocates the whole block and fills the 16-byte header. It returns null when the current
        /// password cannot be encoded.
        /// </summary>
        protected byte[] GetArrayWriteParam(int blockSize)
        {
            byte[] Pass;
            try
            {
                Pass = Encoding.UTF8.GetBytes(_currentPass.PadRight(8, '\0'));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return null;
            }

            var retValue = new byte[blockSize];
            // Block size is stored little-endian over two bytes, e.g. 31 gives 0x1F, 0x00.
            retValue[0] = (byte)(blockSize & 0xFF);
            retValue[1] = (byte)((blockSize >> 8) & 0xFF);

            // The value from PRINERAConfigConst.GetTimeSpan is written little-endian, using its
            // low 32 bits.
            var timeSpan = PRINERAConfigConst.GetTimeSpan();
            retValue[2] = (byte)(timeSpan & 0xFF);
            retValue[3] = (byte)((timeSpan >> 8) & 0xFF);
            retValue[4] = (byte)((timeSpan >> 16) & 0xFF);
            retValue[5] = (byte)((timeSpan >> 24) & 0xFF);

            retValue[6] = 0x82;
            retValue[7] = 0xF4;
            retValue[8] = Pass[0];
            retValue[9] = Pass[1];
            retValue[10] = Pass[2];
            retValue[11] = Pass[3];
            retValue[12] = Pass[4];
            retValue[13] = Pass[5];
            retValue[14] = Pass[6];
            retValue[15] = Pass[7];
            return retValue;
        }

        /// <summary>
        /// Clones this instance through the virtual CloneParam, so subclass fields come along, and
        /// then sets the check flag, a copy of the codes to write, and the header password.
        /// </summary>
        public virtual DeviceBaseParam GetToWrite(bool needCheckPass, List<byte> btsUpdate, string passToWrite)
        {
            var retValue = CloneParam();
            GetToWriteBase(retValue, needCheckPass, btsUpdate, passToWrite);
            return retValue;
        }

        protected void GetToWriteBase(DeviceBaseParam deviceBaseParam, bool needCheckPass, List<byte> btsUpdate, string passToWrite)
        {
            deviceBaseParam._needCheckPass = needCheckPass;
            deviceBaseParam._bytesNeedUpdate = new List<byte>(btsUpdate);
            deviceBaseParam._currentPass = passToWrite;
        }

        /// <summary>
        /// Compares only device values; the update lists, current password, check flags, config
        /// flag and RawDataFw are ignored, so instances with different pending writes can still be
        /// equal.
        /// </summary>
        public virtual bool EqualsParam(DeviceBaseParam deviceBaseParam)
        {
            return pass.SequenceEqual(deviceBaseParam.pass) &&
                numberFW == deviceBaseParam.numberFW &&
                prefixFW == deviceBaseParam.prefixFW &&
                pin.SequenceEqual(deviceBaseParam.pin) &&
                _prineraMonitor == deviceBaseParam._prineraMonitor && 
                arrayBtId.SequenceEqual(deviceBaseParam.arrayBtId) &&
                IsValidPassword == deviceBaseParam.IsValidPassword &&
                StateAirSensor == deviceBaseParam.StateAirSensor &&
                serial == deviceBaseParam.serial &&
                status == deviceBaseParam.status &&
                devFlags == deviceBaseParam.devFlags &&
                Temperature == deviceBaseParam.Temperature &&
                ProcId == deviceBaseParam.ProcId;
        }

        public virtual DeviceBaseParam CloneParam()
        {
            var retValue = new DeviceBaseParam();
            retValue.CopyFrom(this);
            return retValue;
        }

        static public void IListCopyToArray(IList<byte> buff, int offset, byte[] array)
        {
            for (int i = 0; i < array.Length; i++) array[i] = buff[offset + i];
        }

        /// <summary>
        /// Little-endian: bytes 01 02 03 04 give 0x04030201; a top byte of 0x80 or more gives a
        /// negative result.
        /// </summary>
        static public int ToInt32(IList<byte> buff, int offset) => (buff[offset + 3] << 24) + (buff[offset + 2] << 16) + (buff[offset + 1] << 8) + buff[offset];

        static public uint ToUInt32(IList<byte> buff, int offset) => (uint)(((buff[offset + 3] << 24) + (buff[offset + 2] << 16) + (buff[offset + 1] << 8) + buff[offset]));
        static public ushort ToUInt16(IList<byte> buff, int offset) => (ushort)((buff[offset + 1] << 8) + buff[offset]);

        /// <summary>
        /// Unlike GetNumberFWFromStr, this needs a '-'. A parsed result has two components, while
        /// the fallback is 0.0.0 with three, and Version compares those two forms as different.
        /// </summary>
        static public Version GetVersoinFWFromString(string strFW)
        {
            var startNumberFw = strFW.IndexOf('-');
            if (startNumberFw != -1)
            {
                var numberFw = strFW.Substring(startNumberFw + 1).Split('.');
                if ((numberFw.Length > 1) && int.TryParse(numberFw[0], out var major) && int.TryParse(numberFw[1], out var minor))
                    return new Version(major, minor);
            }
            return new Version(0, 0, 0);
        }

        /// <summary>
        /// Arrays are copied into this instance's existing arrays using this instance's lengths, so
        /// a source array shorter than its target throws.
        /// </summary>
        protected virtual void CopyFrom(DeviceBaseParam deviceBaseParam)
        {
            _needCheckPass = deviceBaseParam._needCheckPass;
            _bytesNeedUpdate = new List<byte>(deviceBaseParam._bytesNeedUpdate);
            _isConfigRequest = deviceBaseParam._isConfigRequest;
            numberFW = deviceBaseParam.numberFW;
            prefixFW = deviceBaseParam.prefixFW;
            IsValidPassword = deviceBaseParam.IsValidPassword;

            _bytesNeedUpdatePars = new List<byte>(deviceBaseParam._bytesNeedUpdatePars);
            _onlyCheckPass = deviceBaseParam._onlyCheckPass;
            _currentPass = deviceBaseParam._currentPass;

            _prineraMonitor = deviceBaseParam._prineraMonitor;
            StateAirSensor = deviceBaseParam.StateAirSensor;
            serial = deviceBaseParam.serial;
            ProcId = deviceBaseParam.ProcId;
            status = deviceBaseParam.status;
            devFlags = deviceBaseParam.devFlags;
            Temperature = deviceBaseParam.Temperature;

            Array.Copy(deviceBaseParam.pass, pass, pass.Length);
            Array.Copy(deviceBaseParam.arrayBtId, arrayBtId, arrayBtId.Length);
            Array.Copy(deviceBaseParam.pin, pin, pin.Length);
        }

        /// <summary>
        /// Each typed overload sets the record length to one code byte plus the data size from
        /// BitConverter, which uses the platform's byte order: double 9, float 5, short and ushort
        /// 3, bool and byte 2.
        /// </summary>
        protected void AddParamForWrite(byte[] wr, ref int offsetWr, byte codeParam, double data)
        {
            AddParamForWrite(wr, ref offsetWr, codeParam, 9, BitConverter.GetBytes(data));
        }

        protected void AddParamForWrite(byte[] wr, ref int offsetWr, byte codeParam, bool data)
        {
            AddParamForWrite(wr, ref offsetWr, codeParam, 2, BitConverter.GetBytes(data));
        }

        protected void AddParamForWrite(byte[] wr, ref int offsetWr, byte codeParam, byte data)
        {
            AddParamForWrite(wr, ref offsetWr, codeParam, 2, new byte[1] { data });
        }

        protected void AddParamForWrite(byte[] wr, ref int offsetWr, byte codeParam, ushort data)
        {
            AddParamForWrite(wr, ref offsetWr, codeParam, 3, BitConverter.GetBytes(data));
        }

        protected void AddParamForWrite(byte[] wr, ref int offsetWr, byte codeParam, float data)
        {
            AddParamForWrite(wr, ref offsetWr, codeParam, 5, BitConverter.GetBytes(data));
        }

        protected void AddParamForWrite(byte[] wr, ref int offsetWr, byte codeParam, short data)
        {
            AddParamForWrite(wr, ref offsetWr, codeParam, 3, BitConverter.GetBytes(data));
        }

        /// <summary>
        /// offsetParam is the full record length, code byte included; the data must be exactly one
        /// byte shorter, or an exception is thrown before offsetWr moves.
        /// </summary>
        protected void AddParamForWrite(byte[] wr, ref int offsetWr, byte codeParam, byte offsetParam, byte[] data)
        {
            wr[offsetWr] = codeParam;
            if (data.Length == offsetParam - 1)
                for (int j = 0; j < data.Length; j++) wr[offsetWr + 1 + j] = data[j];
            else throw new Exception("Invalidate format");
            offsetWr += offsetParam;
        }

        protected void CheckParamInMainArray(List<byte> bytesCheck, IList<byte> buff, ref int offset, byte codeParam, double data)
        {
            CheckParamInMainArray(bytesCheck, buff, ref offset, codeParam, 9, BitConverter.GetBytes(data));
        }

        protected void CheckParamInMainArray(List<byte> bytesCheck, IList<byte> buff, ref int offset, byte codeParam, float data)
        {
            CheckParamInMainArray(bytesCheck, buff, ref offset, codeParam, 5, BitConverter.GetBytes(data));
        }

        protected void CheckParamInMainArray(List<byte> bytesCheck, IList<byte> buff, ref int offset, byte codeParam, ushort data)
        {
            CheckParamInMainArray(bytesCheck, buff, ref offset, codeParam, 3, BitConverter.GetBytes(data));
        }

        protected void CheckParamInMainArray(List<byte> bytesCheck, IList<byte> buff, ref int offset, byte codeParam, short data)
        {
            CheckParamInMainArray(bytesCheck, buff, ref offset, codeParam, 3, BitConverter.GetBytes(data));
        }

        protected void CheckParamInMainArray(List<byte> bytesCheck, IList<byte> buff, ref int offset, byte codeParam, bool data)
        {
            CheckParamInMainArray(bytesCheck, buff, ref offset, codeParam, 2, BitConverter.GetBytes(data));
        }

        protected void CheckParamInMainArray(List<byte> bytesCheck, IList<byte> buff, ref int offset, byte codeParam, byte data)
        {
            CheckParamInMainArray(bytesCheck, buff, ref offset, codeParam, 2, new byte[1] { data });
        }

        /// <summary>
        /// Uses the same record layout and length rule as AddParamForWrite, comparing the bytes
        /// after the code byte instead of writing them.
        /// </summary>
        protected void CheckParamInMainArray(List<byte> bytesCheck, IList<byte> buff, ref int offset, byte codeParam, byte offsetParam, byte[] data)
        {
            if (data.Length == offsetParam - 1)
            {
                var i = 0;
                while (i < data.Length)
                {
                    if (buff[offset + 1 + i] != data[i]) break;
                    i++;
                }
                // A single differing byte leaves the code in the list, so CheckPacket returns
                // false.
                if (i == data.Length) bytesCheck.Remove(codeParam);
            }
            else throw new Exception("Invalidate format");
            // The offset moves past the record whether or not it matched, so later records are
            // still checked.
            offset += offsetParam;
        }

        protected byte ReadByteFromMainArray(List<byte> bytesPars, IList<byte> buff, ref int offset, byte codeParam)
        {
            return ReadFromMainArray(bytesPars, buff, ref offset, codeParam, 2)[0];
        }

        protected sbyte ReadSbyteFromMainArray(List<byte> bytesPars, IList<byte> buff, ref int offset, byte codeParam)
        {
            return (sbyte)ReadFromMainArray(bytesPars, buff, ref offset, codeParam, 2)[0];
        }

        protected bool ReadBoolFromMainArray(List<byte> bytesPars, IList<byte> buff, ref int offset, byte codeParam)
        {
            return BitConverter.ToBoolean(ReadFromMainArray(bytesPars, buff, ref offset, codeParam, 2), 0);
        }

        protected ushort ReadUInt16FromMainArray(List<byte> bytesPars, IList<byte> buff, ref int offset, byte codeParam)
        {
            return BitConverter.ToUInt16(ReadFromMainArray(bytesPars, buff, ref offset, codeParam, 3), 0);
        }

        protected float ReadFloatFromMainArray(List<byte> bytesPars, IList<byte> buff, ref int offset, byte codeParam)
        {
            return BitConverter.ToSingle(ReadFromMainArray(bytesPars, buff, ref offset, codeParam, 5), 0);
        }

        protected double ReadDoubleFromMainArray(List<byte> bytesPars, IList<byte> buff, ref int offset, byte codeParam)
        {
            return BitConverter.ToDouble(ReadFromMainArray(bytesPars, buff, ref offset, codeParam, 9), 0);
        }

        protected uint ReadUInt32FromMainArray(List<byte> bytesPars, IList<byte> buff, ref int offset, byte codeParam)
        {
            return BitConverter.ToUInt32(ReadFromMainArray(bytesPars, buff, ref offset, codeParam, 5), 0);
        }

        protected short ReadInt16FromMainArray(List<byte> bytesPars, IList<byte> buff, ref int offset, byte codeParam)
        {
            return BitConverter.ToInt16(ReadFromMainArray(bytesPars, buff, ref offset, codeParam, 3), 0);
        }

        /// <summary>
        /// Returns a new array of offsetParam - 1 bytes copied from after the code byte, moves
        /// offset past the record and notes the code as parsed.
        /// </summary>
        protected byte[] ReadFromMainArray(List<byte> bytesPars, IList<byte> buff, ref int offset, byte codeParam, byte offsetParam)
        {
            var retValue = new byte[offsetParam - 1];
            for (int j = 0; j < retValue.Length; j++) retValue[j] = buff[offset + 1 + j];
            offset += offsetParam;
            NeedUpdateAdd(bytesPars, codeParam);
            return retValue;
        }

        /// <summary>
        /// Same duplicate guard as the instance NeedUpdateAdd, but on a list passed in, which lets
        /// the parser fill a list before it becomes _bytesNeedUpdatePars.
        /// </summary>
        protected static void NeedUpdateAdd(List<byte> bytesNeedUpdatePars, byte flag)
        {
            if (!bytesNeedUpdatePars.Contains(flag)) bytesNeedUpdatePars.Add(flag);
        }

        /// <summary>
        /// A PIN counts only if all 4 bytes are non-zero; "12" followed by two zero bytes stops at
        /// 2 and gives an empty string.
        /// </summary>
        internal static string GetStringBtPin(byte[] arrayBtPin, int offset)
        {
            var i = 0;
            while ((i < 4) && (arrayBtPin[i + offset] != 0x00)) i++;
            if (i == 4) return Encoding.ASCII.GetString(arrayBtPin, offset, i);
            return string.Empty;
        }
    }
}
