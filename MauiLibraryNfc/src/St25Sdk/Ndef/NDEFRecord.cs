/*
 * Models one NDEF record (header flags, a three-bit TNF, type, optional ID and payload) and
 * converts between that model and bytes. The byte-array and stream constructors parse through
 * NdefRecordInit, which reads the header, the type length, a one- or four-byte payload length and
 * an optional ID length, then the type, ID and payload in that order. Serialize writes the same
 * layout back, and GetSize predicts its length. Payload is virtual, so PayloadLength, GetSize,
 * SetSR, Serialize, Equals and GetHashCode all see the bytes a subclass builds rather than the
 * parsed field.
 */
using MauiLibraryNfc.St25Sdk.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MauiLibraryNfc.St25Sdk.Ndef
{
    /// <summary>
    /// Subclasses override Payload to build their payload on demand, while this base class keeps
    /// the parsed bytes in mPayload.
    /// </summary>
    public class NDEFRecord
    {
        /// <summary>
        /// The flags map to header bits MB 0x80, ME 0x40, CF 0x20, SR 0x10 and IL 0x08, with TNF in
        /// the low three bits; a header byte of 0xD1 thus means MB, ME and SR set with TNF 1.
        /// </summary>
        private bool mMB;

        private bool mME;
        private bool mCF;
        private bool mSR;
        private bool mIL;
        /// <summary>
        /// Parsing yields 0 to 7; Serialize ORs this value straight into the header byte.
        /// </summary>
        private short mTnf;
        /// <summary>
        /// Kept apart from mType.Length: the Type setter updates both, but the TypeLength setter
        /// changes only this count, which Serialize writes as the type length byte.
        /// </summary>
        private int mTypeLength;
        private int mIDLength;
        private byte[] mType;
        private byte[] mID;
        /// <summary>
        /// Null until parsed, and it stays null for a zero-length payload under TNF 0 and for
        /// records made by the non-parsing constructors.
        /// </summary>
        private byte[] mPayload;
        /// <summary>
        /// When true, TextRecord's parsing constructor passes the parsed payload to
        /// DbgCheckNdefRecordContent.
        /// </summary>
        public static bool DBG_NDEF_RECORD = false;

        /// <summary>
        /// The defaults describe a lone short record (MB and ME both set) with TNF 0 and an empty
        /// type and ID; mPayload stays null, so PayloadLength is 0.
        /// </summary>
        public NDEFRecord()
        {
            mMB = mME = true;
            mCF = mIL = false;
            mSR = true;
            mTnf = 0x00;
            mTypeLength = mIDLength = 0;
            mType = new byte[0];
            mID = new byte[0];
        }
        /// <summary>
        /// Takes flags, TNF, lengths, type and ID through the source's properties; the Type and ID
        /// getters return the source's own arrays, so those arrays are shared. The payload is not
        /// taken.
        /// </summary>
        public NDEFRecord(NDEFRecord record)
        {
            mMB = record.MB;
            mME = record.ME;
            mCF = record.CF;
            mIL = record.IL;
            mSR = record.SR;
            mTnf = record.Tnf;
            mTypeLength = record.TypeLength;
            mIDLength = record.IDLength;
            mType = record.Type;
            mID = record.ID;
        }
        /// <summary>
        /// Parses one record from the start of the buffer; any bytes after that record are ignored.
        /// </summary>
        public NDEFRecord(byte[] buffer)
        {
            var byteArrayInputStream = new MemoryStream(buffer);
            NdefRecordInit(byteArrayInputStream);
        }

        /// <summary>
        /// Reads one record from the stream's current position and leaves the stream just past its
        /// payload.
        /// </summary>
        public NDEFRecord(Stream inputStream)
        {
            NdefRecordInit(inputStream);
        }
        /// <summary>
        /// Adds the flag and type-length bytes, the type, the ID length byte and ID when IL is set,
        /// the payload, and 1 or 4 payload-length bytes depending on SR. Example for a short record
        /// with a one-byte type, no ID and a 5-byte payload: 2 + 1 + 5 + 1 = 9.
        /// </summary>
        public int GetSize()
        {
            var plength = PayloadLength;
            var size = 2 + mTypeLength;
            if (mIL == true)
            {
                size += (1 + mIDLength);
            }
            if (plength > 255 && mSR)
            {
                throw new Exception("Record bad formatted");
            }
            size += plength;
            if (mSR == false)
            {
                size += 4;
            }
            else
            {
                size += 1;
            }
            return size;
        }

        /// <summary>
        /// Each read goes through ReadNextByte or ReadNextBytes, so a truncated record throws part
        /// way through and leaves the fields read up to that point.
        /// </summary>
        private void NdefRecordInit(Stream byteArrayInputStream)
        {
            byte tmp = ReadNextByte(byteArrayInputStream);

            mMB = (tmp & 0x80) == 0x80;
            mME = (tmp & 0x40) == 0x40;
            mCF = (tmp & 0x20) == 0x20;
            mSR = (tmp & 0x10) == 0x10;
            mIL = (tmp & 0x08) == 0x08;

            // Masking to three bits means each value 0 to 7 maps to itself.
            switch (tmp & 0x07)
            {
                case 0x00:
                    mTnf = 0x00;
                    break;
                case 0x01:
                    mTnf = 0x01;
                    break;
                case 0x02:
                    mTnf = 0x02;
                    break;
                case 0x03:
                    mTnf = 0x03;
                    break;
                case 0x04:
                    mTnf = 0x04;
                    break;
                case 0x05:
                    mTnf = 0x05;
                    break;
                case 0x06:
                    mTnf = 0x06;
                    break;
                case 0x07:
                    mTnf = 0x07;
                    break;
                default:
                    mTnf = 0x07;
                    break;
            }

            // The & 0xFF mask gives a count from 0 to 255.
            mTypeLength = ReadNextByte(byteArrayInputStream) & 0xFF;

            int payloadLength;
            if (mSR)
            {
                payloadLength = ReadNextByte(byteArrayInputStream) & 0xFF;
            }
            else
            {
                // Four bytes, most significant first: 00 00 01 2C gives 300.
                var b1 = ReadNextByte(byteArrayInputStream);
                var b2 = ReadNextByte(byteArrayInputStream);
                var b3 = ReadNextByte(byteArrayInputStream);
                var b4 = ReadNextByte(byteArrayInputStream);
                payloadLength = ((b1 & 0xff) << 24) + ((b2 & 0xff) << 16) + ((b3 & 0xff) << 8) + (b4 & 0xff);
            }

            if (mIL)
            {
                mIDLength = ReadNextByte(byteArrayInputStream) & 0xFF;
            }
            else
            {
                mIDLength = 0;
            }

            // With a zero length, mType keeps its earlier value, which is null for the parsing
            // constructors because they do not run the default constructor.
            if (mTypeLength != 0)
            {
                mType = ReadNextBytes(byteArrayInputStream, 0, mTypeLength);
            }

            if (mIDLength != 0)
            {
                mID = ReadNextBytes(byteArrayInputStream, 0, mIDLength);
            }

            // The declared length is checked against what Available() reports for the stream, so a
            // payload longer than the remaining data throws rather than being read in part.
            if (payloadLength != 0)
            {
                if (payloadLength > byteArrayInputStream.Available())
                {
                    throw new Exception("Payload too long");
                }
                else
                    mPayload = ReadNextBytes(byteArrayInputStream, 0, payloadLength);
            }
            else
            {
                // A zero-length payload becomes an empty array, except under TNF 0, where mPayload
                // stays null.
                if (mTnf != 0x00)
                {
                    mPayload = new byte[0];
                }
            }
        }
        public bool MB
        {
            get
            {
                return mMB;
            }
            set
            {
                mMB = value;
            }
        }
        public bool ME
        {
            get
            {
                return mME;
            }
            set
            {
                mME = value;
            }
        }
        public bool CF
        {
            get
            {
                return mCF;
            }
            set
            {
                mCF = value;
            }
        }
        public bool SR
        {
            get
            {
                return mSR;
            }
            set
            {
                // A short record stores the payload length in one byte, so SR can be turned on
                // only while the payload is at most 255 bytes; turning it off is always allowed.
                if (value == true && PayloadLength > 255)
                {
                    throw new Exception("Payload too long");
                }
                mSR = value;
            }
        }
        public bool IL
        {
            get
            {
                return mIL;
            }
            set
            {
                mIL = value;
            }
        }
        public short Tnf
        {
            get
            {
                return mTnf;
            }
            set
            {
                mTnf = value;
            }
        }
        public int TypeLength
        {
            get
            {
                return mTypeLength;
            }
            set
            {
                mTypeLength = value;
            }
        }
        public int IDLength
        {
            get
            {
                return mIDLength;
            }
            set
            {
                mIDLength = value;
                // A nonzero length also sets IL; setting zero leaves IL as it was.
                if (value != 0)
                {
                    IL = true;
                }
            }
        }
        public byte[] ID
        {
            get
            {
                return mID;
            }
            set
            {
                // Stores a copy and always sets IL, even for an empty array, so Serialize then
                // writes an ID length byte.
                mID = new byte[value.Length];
                value.CopyTo(mID, 0);
                mIDLength = value.Length;
                IL = true;
            }
        }
        /// <summary>
        /// The base class returns the parsed bytes; TextRecord overrides it to rebuild the payload
        /// from its text on each read.
        /// </summary>
        public virtual byte[] Payload
        {
            get
            {
                return mPayload;
            }
        }
        public int PayloadLength
        {
            get
            {
                var payload = Payload;
                // A null payload counts as length 0.
                if (payload == null) return 0;
                return payload.Length;
            }
        }
        public byte[] Type
        {
            get
            {
                return mType;
            }
            set
            {
                // Stores a copy and keeps TypeLength in step with it.
                mType = new byte[value.Length];
                value.CopyTo(mType, 0);
                mTypeLength = value.Length;
            }
        }
        /// <summary>
        /// Chooses the short form exactly when the payload fits a one-byte length. If reading
        /// Payload throws, SR keeps its previous value.
        /// </summary>
        protected void SetSR()
        {
            int plength;
            try
            {
                plength = PayloadLength;
            }
            catch (Exception e)
            {
                e.PrintStackTrace();
                return;
            }
            mSR = plength <= 255;
        }
        /// <summary>
        /// Builds the header byte from the flags and TNF, then writes the type length, the payload
        /// length (one byte when SR is set, otherwise four bytes big-endian), the ID length when IL
        /// is set, and then the type, ID and payload. The size value serves only as the list's
        /// starting capacity.
        /// </summary>
        public byte[] Serialize()
        {
            byte tmp = 0x00;
            byte idlen = 0x00;
            byte typelen = (byte)(mTypeLength & 0xFF);
            int plength;
            int size = 2;

            tmp |= (byte)mTnf;
            var payload = Payload;
            if (payload != null)
            {
                plength = payload.Length;
            }
            else
            {
                plength = 0;
            }

            // This clears SR on the record itself, so later calls to GetSize and ToString also see
            // the long form.
            if (plength > 255)
            {
                mSR = false;
            }

            // Each flag either sets its bit or clears it with the complementary mask; for example,
            // 0x7F clears the MB bit 0x80.
            if (mMB)
            {
                tmp |= 0x80;
            }
            else
            {
                tmp &= 0x7F;
            }

            if (mME)
            {
                tmp |= 0x40;
            }
            else
            {
                tmp &= 0xBF;
            }

            if (mCF)
            {
                tmp |= 0x20;
            }
            else
            {
                tmp &= 0xDF;
            }

            size = 0;
            if (mSR)
            {
                tmp |= 0x10;
                size++;
            }
            else
            {
                tmp &= 0xEF;
                size += 4;
            }

            if (mIL)
            {
                tmp |= 0x08;
                idlen = (byte)mIDLength;
                size++;
            }
            else
            {
                tmp &= 0xF7;
            }

            // A TNF 0 record is written as only the header byte, a zero type length and a zero
            // payload length, whatever its type, ID or payload hold.
            if (mTnf == TNF_EMPTY)
            {
                return new byte[] { tmp, 0x00, 0x00 };
            }

            if (mType != null)
            {
                size += mType.Length;
            }
            if (mID != null)
            {
                size += mID.Length;
            }
            if (payload != null)
            {
                size += plength;
            }

            var tmp_bytes = new List<byte>(size);

            tmp_bytes.Add(tmp);
            tmp_bytes.Add(typelen);
            if (mSR)
            {
                tmp_bytes.Add((byte)(plength & 0xFF));
            }
            else
            {
                // Big-endian split: 300 becomes 00 00 01 2C.
                byte[] bytes = new byte[]{
						(byte)((plength & 0xff000000) >> 24), (byte)((plength & 0x00ff0000) >> 16),
						(byte)((plength & 0x0000ff00) >> 8), (byte)(plength & 0x000000ff)};
                tmp_bytes.AddRange(bytes);
            }

            if (mIL)
            {
                tmp_bytes.Add((byte)(idlen & 0xFF));
            }

            if (mType != null)
            {
                tmp_bytes.AddRange(mType);
            }
            if (mID != null)
            {
                tmp_bytes.AddRange(mID);
            }
            if (payload != null)
            {
                tmp_bytes.AddRange(payload);
            }

            return tmp_bytes.ToArray();
        }
        /// <summary>
        /// Stream.ReadByte returns -1 at end of stream, and that case throws instead of yielding a
        /// byte.
        /// </summary>
        private byte ReadNextByte(Stream byteArrayInputStream)
        {
            int r = byteArrayInputStream.ReadByte();
            if (r == -1)
            {
                throw new Exception("Invalid ndef data");
            }
            return (byte)(r & 0xff);
        }
        /// <summary>
        /// The offset is both the start position in the new array and a term added to length in the
        /// Available() check; every caller passes 0. A read that returns fewer bytes than requested
        /// also throws.
        /// </summary>
        private byte[] ReadNextBytes(Stream byteArrayInputStream, int offset, int length)
        {
            if (length + offset > byteArrayInputStream.Available())
            {
                throw new Exception("Invalid ndef data");
            }
            byte[] r = new byte[length];
            if (byteArrayInputStream.Read(r, offset, length) != length)
            {
                throw new Exception("Invalid ndef data");
            }
            return (r);
        }

        /// <summary>
        /// UTF-8 bytes of type-field values, which NdefRecordFactory compares with a parsed
        /// record's Type to classify it. The arrays are public, static and shared by every caller.
        /// </summary>
        static public byte[] RTD_TEXT = System.Text.Encoding.UTF8.GetBytes("T");
        static public byte[] RTD_URI = System.Text.Encoding.UTF8.GetBytes("U");
        static public byte[] RTD_SMART_POSTER = System.Text.Encoding.UTF8.GetBytes("Sp");
        static public byte[] RTD_COLLISION_RESOLUTION = System.Text.Encoding.UTF8.GetBytes("cr");
        static public byte[] RTD_ALTERNATIVE_CARRIER = System.Text.Encoding.UTF8.GetBytes("ac");
        static public byte[] RTD_HANDOVER_CARRIER = System.Text.Encoding.UTF8.GetBytes("Hc");
        static public byte[] RTD_HANDOVER_REQUEST = System.Text.Encoding.UTF8.GetBytes("Hr");
        static public byte[] RTD_HANDOVER_SELECT = System.Text.Encoding.UTF8.GetBytes("Hs");
        static public byte[] RTD_HANDOVER_MEDIATION = System.Text.Encoding.UTF8.GetBytes("Hm");
        static public byte[] RTD_HANDOVER_INITIATE = System.Text.Encoding.UTF8.GetBytes("Hi");

        static public byte[] RTD_TNEP_SERVICE_PARAMETER = System.Text.Encoding.UTF8.GetBytes("Tp");
        static public byte[] RTD_TNEP_SERVICE_SELECT = System.Text.Encoding.UTF8.GetBytes("Ts");
        static public byte[] RTD_TNEP_STATUS = System.Text.Encoding.UTF8.GetBytes("Te");
        static public byte[] RTD_ANDROID_APP = System.Text.Encoding.UTF8.GetBytes("android.com:pkg");
        static public byte[] RTD_BTLE_APP = System.Text.Encoding.UTF8.GetBytes("application/vnd.bluetooth.le.oob");
        static public byte[] RTD_BT_APP = System.Text.Encoding.UTF8.GetBytes("application/vnd.bluetooth.ep.oob");
        static public byte[] RTD_VCARD_APP = System.Text.Encoding.UTF8.GetBytes("text/vcard");
        static public byte[] RTD_VCARD_APP2 = System.Text.Encoding.UTF8.GetBytes("text/x-vcard");
        static public byte[] RTD_VCARD_APP3 = System.Text.Encoding.UTF8.GetBytes("text/x-vCard");
        static public byte[] RTD_WIFI_APP = System.Text.Encoding.UTF8.GetBytes("application/vnd.wfa.wsc");

        static public byte[] RTD_SMS = System.Text.Encoding.UTF8.GetBytes("sms:");

        /// <summary>
        /// The eight TNF codes that fit the low three bits of the header.
        /// </summary>
        static public short TNF_EMPTY = 0x00;
        static public short TNF_WELLKNOWN = 0x01;
        static public short TNF_MEDIA = 0x02;
        static public short TNF_URI = 0x03;
        static public short TNF_EXTERNAL = 0x04;
        static public short TNF_UNKNOWN = 0x05;
        static public short TNF_UNCHANGED = 0x06;
        static public short TNF_RFU = 0x07;

        /// <summary>
        /// Reads Payload and compares it with originalPayload; any exception is printed rather than
        /// thrown.
        /// </summary>
        protected void DbgCheckNdefRecordContent(byte[] originalPayload)
        {
            var check = new byte[0];
            try
            {
                Payload.SequenceEqual(originalPayload);
            }
            catch (Exception e)
            {
                e.PrintStackTrace();
            }
        }
        /// <summary>
        /// Builds a multi-line summary in which TNF 5 and any value outside 0 to 7 both print as
        /// Unknown. The type is shown in hex only when its length is positive, the ID only when IL
        /// is set, and the payload length comes from the mPayload field rather than the Payload
        /// property.
        /// </summary>
        public override string ToString()
        {
            string ret = "";

            switch (mTnf)
            {
                case 0: ret += "- TNF : Empty"; break;
                case 1: ret += "- TNF : Well Known"; break;
                case 2: ret += "- TNF : Media"; break;
                case 3: ret += "- TNF : URI"; break;
                case 4: ret += "- TNF : External"; break;
                case 5:
                default: ret += "- TNF : Unknown"; break;
                case 6: ret += "- TNF : Unchanged"; break;
                case 7: ret += "- TNF : RFU"; break;
            }

            ret += "\n";
            ret += "- Flags set: ";
            if (mMB == true) ret += "MB ";
            if (mME == true) ret += "ME ";
            if (mCF == true) ret += "CF ";
            if (mSR == true) ret += "SR ";
            if (mIL == true) ret += "IL ";

            ret += "\n";
            ret = ret + "- Type Length: " + mTypeLength + "\n";
            if (mTypeLength > 0) ret = ret + "- Type (hex) : " + Utils.Helper.ConvertHexByteArrayToString(mType) + "\n";
            ret = ret + "- ID Length : " + mIDLength + "\n";

            if (mIL) ret = ret + "- ID : " + Utils.Helper.ConvertHexByteArrayToString(mID) + "\n";
            ret = ret + "- Payload Length : " + (mPayload == null ? 0 : mPayload.Length) + "\n";
            return ret;
        }

        /// <summary>
        /// Equal only for the same runtime type with matching flags, TNF and lengths, and equal
        /// type, ID and payload bytes. Payloads are fetched through Payload, so subclasses compare
        /// their rebuilt bytes; a getter that throws leaves that side null for the comparison.
        /// </summary>
        public override bool Equals(object o)
        {
            if (this == o) return true;
            if (o != null && GetType() == o.GetType())
            {
                NDEFRecord that = (NDEFRecord)o;
                byte[] myPayload = null;
                byte[] thatPayload = null;

                try
                {
                    myPayload = Payload;
                    thatPayload = that.Payload;
                }
                catch (Exception ex)
                {
                    ex.PrintStackTrace();
                }

                return (MB == that.MB &&
                        ME == that.ME &&
                        CF == that.CF &&
                        SR == that.SR &&
                        IL == that.IL &&
                        Tnf == that.Tnf &&
                        TypeLength == that.TypeLength &&
                        IDLength == that.IDLength &&
                        BytesEqual(Type, that.Type) &&
                        BytesEqual(ID, that.ID) &&
                        BytesEqual(myPayload, thatPayload));
            }
            return false;
        }

        private static bool BytesEqual(byte[] a, byte[] b)
        {
            // Two nulls are equal and one null is not; otherwise the contents are compared in
            // order.
            if (a == null || b == null) return a == b;
            return a.SequenceEqual(b);
        }

        /// <summary>
        /// Combines the same fields that Equals compares, multiplying by 31 between terms, so
        /// records that are equal hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            byte[] myPayload = null;

            try
            {
                myPayload = Payload;
            }
            catch (Exception e)
            {
                e.PrintStackTrace();
            }

            int result = Helper.GetHashCode(new object[] { MB, ME, CF, SR, IL, Tnf, TypeLength, IDLength });
            result = 31 * result + Helper.GetHashCode(Type);
            result = 31 * result + Helper.GetHashCode(ID);
            result = 31 * result + Helper.GetHashCode(myPayload);
            return result;
        }
    }
}
