/*
 * Turns raw NDEF bytes into a record object whose class is chosen from the record's TNF and type.
 * GetNdefRecord parses the stream once as a plain NDEFRecord and classifies it with
 * GetNdefRecordType. It then rewinds to position 0 and parses again with the chosen class. Only
 * the text classification gets a subclass here, and every other one yields a plain NDEFRecord.
 */
using System.IO;
using System.Text;

using System;
using System.Linq;

namespace MauiLibraryNfc.St25Sdk.Ndef
{
    class NdefRecordFactory
    {
        static Encoding _defaultCharset = System.Text.Encoding.UTF8;
        /// <summary>
        /// A null buffer throws; otherwise parsing starts at the buffer's first byte.
        /// </summary>
        public static NDEFRecord GetNdefRecord(byte[] buffer)
        {
            if (buffer == null) throw new Exception("Invalid buffer");
            return GetNdefRecord(new MemoryStream(buffer, 0, buffer.Length));
        }
        /// <summary>
        /// The stream must support seeking, because Position is set to 0 before each of the two
        /// parses; the record must begin at the start of the stream, and any earlier position is
        /// discarded.
        /// </summary>
        public static NDEFRecord GetNdefRecord(Stream inputStream)
        {
            inputStream.Position = 0;
            NDEFRecord ndefRecord = new NDEFRecord(inputStream);
            NdefRecordType recordType = GetNdefRecordType(ndefRecord);
            inputStream.Position = 0;
            switch (recordType)
            {
                case NdefRecordType.TEXT_RECORD_TYPE:
                    // TextRecord's constructor parses the bytes again and then decodes the
                    // language code and text from the payload.
                    ndefRecord = new TextRecord(inputStream);
                    break;
                default:
                    ndefRecord = new NDEFRecord(inputStream);
                    break;
            }
            return ndefRecord;
        }
        /// <summary>
        /// TNF 0, 5 and 6 are classified without reading the type. For any other TNF a null Type
        /// throws, which happens after parsing a zero type length. Unmatched well-known types stay
        /// UNKNOWN_TYPE, unmatched media types become MIME_RECORD_TYPE, TNF 3 is always a URI, and
        /// TNF 7 falls to UNKNOWN_TYPE.
        /// </summary>
        static NdefRecordType GetNdefRecordType(NDEFRecord record)
        {
            NdefRecordType ret = NdefRecordType.UNKNOWN_TYPE;
            byte[] type = record.Type;
            short tnf = record.Tnf;
            if (tnf == 0)
            {
                ret = NdefRecordType.EMPTY_RECORD_TYPE;
            }
            else if (tnf == 5)
            {
                ret = NdefRecordType.UNKNOWN_TYPE;
            }
            else if (tnf == 6)
            {
                ret = NdefRecordType.UNCHANGED_TYPE;
            }
            else
            {
                if (type == null)
                {
                    throw new Exception("Invalid ndef data: TYPE field missing");
                }
                switch (tnf)
                {
                    case 1:
                        if (type.SequenceEqual<byte>(NDEFRecord.RTD_URI) == true)
                        {
                            // A well-known URI record is split by the first payload byte: 0x00
                            // followed by UTF-8 text starting with "sms:" gives SMS, 0x06 gives
                            // email, and any other value gives a plain URI. An empty or null
                            // payload gives UNKNOWN_TYPE.
                            var payload = record.Payload;

                            if (payload != null && payload.Length > 0)
                            {
                                if (payload[0] == 0x00 && (_defaultCharset.GetString(payload, 1, payload.Length - 1).StartsWith("sms:")))
                                {
                                    ret = NdefRecordType.SMS_RECORD_TYPE;
                                }
                                else if (payload[0] == 0x06)
                                {
                                    ret = NdefRecordType.EMAIL_RECORD_TYPE;
                                }
                                else
                                {
                                    ret = NdefRecordType.URI_RECORD_TYPE;
                                }
                            }
                            else
                            {
                                ret = NdefRecordType.UNKNOWN_TYPE;
                            }
                        }
                        else if (type.SequenceEqual<byte>(NDEFRecord.RTD_TEXT) == true)
                        {
                            ret = NdefRecordType.TEXT_RECORD_TYPE;
                        }
                        else if (type.SequenceEqual<byte>(NDEFRecord.RTD_TNEP_SERVICE_PARAMETER) == true)
                        {
                            ret = NdefRecordType.TNEP_SERVICE_PARAMETER_RECORD_TYPE;
                        }
                        else if (type.SequenceEqual<byte>(NDEFRecord.RTD_TNEP_SERVICE_SELECT) == true)
                        {
                            ret = NdefRecordType.TNEP_SERVICE_SELECT_RECORD_TYPE;
                        }
                        else if (type.SequenceEqual<byte>(NDEFRecord.RTD_TNEP_STATUS) == true)
                        {
                            ret = NdefRecordType.TNEP_STATUS_RECORD_TYPE;
                        }
                        else if (type.SequenceEqual<byte>(NDEFRecord.RTD_COLLISION_RESOLUTION) == true)
                        {
                            ret = NdefRecordType.COLLISION_RESOLUTION_RECORD;
                        }
                        else if (type.SequenceEqual<byte>(NDEFRecord.RTD_ALTERNATIVE_CARRIER) == true)
                        {
                            ret = NdefRecordType.ALTERNATIVE_CARRIER_RECORD;
                        }
                        else if (type.SequenceEqual<byte>(NDEFRecord.RTD_HANDOVER_CARRIER) == true)
                        {
                            ret = NdefRecordType.HANDOVER_CARRIER_RECORD;
                        }
                        else if (type.SequenceEqual<byte>(NDEFRecord.RTD_HANDOVER_MEDIATION) == true)
                        {
                            ret = NdefRecordType.HANDOVER_MEDIATION_RECORD;
                        }
                        else if (type.SequenceEqual<byte>(NDEFRecord.RTD_HANDOVER_REQUEST) == true)
                        {
                            ret = NdefRecordType.HANDOVER_REQUEST_RECORD;
                        }
                        else if (type.SequenceEqual<byte>(NDEFRecord.RTD_HANDOVER_INITIATE) == true)
                        {
                            ret = NdefRecordType.HANDOVER_INITIATE_RECORD;
                        }
                        break;
                    case 2:
                        // Media types are matched as whole type strings; the three vCard spellings
                        // all map to VCARD_RECORD_TYPE.
                        if (type.SequenceEqual<byte>(NDEFRecord.RTD_SMS) == true)
                        {
                            ret = NdefRecordType.SMS_RECORD_TYPE;
                        }
                        else if (type.SequenceEqual<byte>(NDEFRecord.RTD_VCARD_APP) == true ||
                                 type.SequenceEqual<byte>(NDEFRecord.RTD_VCARD_APP2) == true ||
                                 type.SequenceEqual<byte>(NDEFRecord.RTD_VCARD_APP3) == true)
                        {
                            ret = NdefRecordType.VCARD_RECORD_TYPE;
                        }
                        else if (type.SequenceEqual<byte>(NDEFRecord.RTD_BT_APP) == true)
                        {
                            ret = NdefRecordType.BT_RECORD_TYPE;
                        }
                        else if (type.SequenceEqual<byte>(NDEFRecord.RTD_BTLE_APP) == true)
                        {
                            ret = NdefRecordType.BTLE_RECORD_TYPE;
                        }
                        else if (type.SequenceEqual<byte>(NDEFRecord.RTD_WIFI_APP) == true)
                        {
                            ret = NdefRecordType.WIFI_RECORD_TYPE;
                        }
                        else
                        {
                            ret = NdefRecordType.MIME_RECORD_TYPE;
                        }
                        break;
                    case 3:
                        ret = NdefRecordType.URI_RECORD_TYPE;
                        break;
                    case 4:
                        // An external type equal to the Android package type gives
                        // AAR_RECORD_TYPE, and any other external type gives EXTERNAL_RECORD_TYPE.
                        if (type.SequenceEqual<byte>(NDEFRecord.RTD_ANDROID_APP) == true)
                        {
                            ret = NdefRecordType.AAR_RECORD_TYPE;
                        }
                        else
                        {
                            ret = NdefRecordType.EXTERNAL_RECORD_TYPE;
                        }
                        break;
                    default:
                        ret = NdefRecordType.UNKNOWN_TYPE;
                        break;
                }
            }
            return ret;
        }
    }
}
