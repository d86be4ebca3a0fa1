/*
 * Carries outcomes of NFC operations back to callers: ResultBase holds success, any STException
 * and a message, and the subclasses add payload. InitError fills the error fields from a caught
 * exception but leaves IsOk untouched, so results built with the default constructor stay failed.
 * ResultReadEeprom can decode its raw bytes into an NfcGaltevioEeprom, checking a length field and
 * a trailing checksum before walking id-tagged records.
 */
using MauiLibraryNfc.St25Sdk;
using MauiLibraryNfc.CoreGaltevio;
using System;
using PrineraConsts;

namespace MauiLibraryNfc
{
    public class ResultBase
    {
        public bool IsOk;
        public STException STException;
        public string MessageError = string.Empty;
        internal ResultBase() { }
        internal ResultBase(bool isOk)
        {
            this.IsOk = isOk;
        }
        internal ResultBase(STException sTException, string messageError)
        {
            InitError(sTException, messageError);
        }
        /// <summary>
        /// An STException keeps its own ToString as the message; any other exception gives only
        /// Message and leaves STException null.
        /// </summary>
        internal void InitError(Exception exp)
        {
            STException = exp as STException;
            if (STException != null)
            {
                MessageError = STException.ToString();
            }
            else
            {
                MessageError = exp.Message;
            }
        }
        internal void InitError(STException sTException, string messageError)
        {
            this.STException = sTException;
            this.MessageError = messageError;
        }

        /// <summary>
        /// Reports "OK" for success, otherwise the stored message, which is empty if no error was
        /// recorded.
        /// </summary>
        public override string ToString()
        {
            if (!IsOk) return MessageError;
            return "OK";
        }
    }

    public class ResultMailboxEnabled : ResultBase
    {
        internal ResultMailboxEnabled() : base() { }
        internal ResultMailboxEnabled(bool isOk) : base(isOk) { }
    }

    public class ResultReadEeprom : ResultBase
    {
        public byte[] Data;

        /// <summary>
        /// Problems are reported in ELoaderCmd instead of being thrown: data too short or a bad
        /// length gives CMD_INVALID_EEPROM, and a checksum mismatch gives CMD_INVALID_CRC.
        /// </summary>
        public NfcGaltevioEeprom ParseNfcGaltevioEeprom()
        {
            NfcGaltevioEeprom nfcGaltevioEeprom = new NfcGaltevioEeprom();
            if (Data != null && Data.Length > 8)
            {
                int i = 4;
                // Bytes 4 and 5 give num in the platform's byte order, counted from the start of
                // Data and including the checksum byte.
                short num = BitConverter.ToInt16(Data, i);        // length = 4
                i += 2;

                if (num > 0 && Data.Length >= num)
                {
                    // Example with num 12: the byte at index 11 must equal CRC_1wire called with
                    // 0xFF, Data, i - 6 (here 0) and 11. The version is byte 6, and records fill
                    // bytes 7 to 10, because num is lowered by one so the loop stops before the
                    // checksum.
                    if (Data[num - 1] == PRINERAConfigConst.CRC_1wire(0xFF, Data, i - 6, num - 1))
                    {
                        nfcGaltevioEeprom.Version = Data[i];
                        i++;
                        num--;

                        while (i < num)
                        {
                            switch ((EEpromCfgId)Data[i])
                            {
                                // An unknown id marks the data invalid and pushes i past num to
                                // end the loop; fields read earlier stay set.
                                default:
                                    nfcGaltevioEeprom.ELoaderCmd = ELoaderCmd.CMD_INVALID;
                                    i += num;
                                    break;

                                case EEpromCfgId.FIRMWARE:    // length = 16
                                    {
                                        // The 16 text bytes after the id are cut at the first zero
                                        // byte and trimmed of zero, ';' and space at both ends
                                        // before prefix and number are taken from the text.
                                        int nbByteFw = 16;
                                        byte[] buffFirmware = new byte[nbByteFw];
                                        Array.Copy(Data, i + 1, buffFirmware, 0, buffFirmware.Length);
                                        int nLine = 0;
                                        for (int j = 0; j < buffFirmware.Length; j++)
                                        {
                                            if (buffFirmware[j] == 0) break;
                                            nLine++;
                                        }
                                        string firmware = (System.Text.Encoding.UTF8.GetString(buffFirmware, 0, nLine)).Trim('\0', ';', ' ');
                                        nfcGaltevioEeprom.Firmware = firmware;
                                        nfcGaltevioEeprom.PrefixFW = DeviceBaseParam.GetPrefixFwFromStr(firmware);
                                        nfcGaltevioEeprom.NumberFW = DeviceBaseParam.GetNumberFWFromStr(firmware);
                                        i += (nbByteFw + 1);
                                    }
                                    break;

                                case EEpromCfgId.DEV_ID:        // length = 4
                                    {
                                        // The four bytes come lowest first: 0x78, 0x56, 0x34, 0x12
                                        // give serial 0x12345678.
                                        uint serialNumber = ((uint)Data[i + 4] << 24) + ((uint)Data[i + 3] << 16) + ((uint)Data[i + 2] << 8) + Data[i + 1];
                                        nfcGaltevioEeprom.Serial = serialNumber;
                                        nfcGaltevioEeprom.SerialName = PRINERAConfigConst.NameDeviceFromSerial((int)serialNumber);
                                        i += 5;
                                    }
                                    break;

                                case EEpromCfgId.STATE_SENSOR:     // length = 1
                                    {
                                        nfcGaltevioEeprom.State = (StatusWirelessSensor)Data[i + 1];
                                        i += 2;
                                    }
                                    break;

                                case EEpromCfgId.CONNECTABLE:  // length = 1
                                    {
                                        // The value is inverted: a zero byte means connectable,
                                        // and any other value means not.
                                        nfcGaltevioEeprom.IsConnectable = !BitConverter.ToBoolean(Data, i + 1);
                                        i += 2;
                                    }
                                    break;
                            }
                        }
                    }
                    else
                    {
                        nfcGaltevioEeprom.ELoaderCmd = ELoaderCmd.CMD_INVALID_CRC;
                    }
                }
                else
                {
                    nfcGaltevioEeprom.ELoaderCmd = ELoaderCmd.CMD_INVALID_EEPROM;
                }
            }
            else
            {
                nfcGaltevioEeprom.ELoaderCmd = ELoaderCmd.CMD_INVALID_EEPROM;
            }

            return nfcGaltevioEeprom;
        }
    }

    public class ResultWriteMailbox : ResultBase
    {
        public ResultWriteMailbox() : base() { }
    }
}
