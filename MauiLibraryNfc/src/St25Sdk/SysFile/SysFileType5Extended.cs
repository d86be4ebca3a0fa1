using MauiLibraryNfc.St25Sdk.Command;
using MauiLibraryNfc.St25Sdk.Utils;

namespace MauiLibraryNfc.St25Sdk.SysFile
{
    /// <summary>
    /// Reads system information with ExtendedGetSystemInfo, falling back to GetSystemInfo.
    /// </summary>
    class SysFileType5Extended : SysFileType5
    {

        public SysFileType5Extended(Iso15693Command iso15693Command) : base(iso15693Command) { }


        /**
         * Send the ISO15693 ExtendedGetSystemInfo and parse its results.
         *
         * The results are then accessible through getter.
         *
         * @throws STException  if the communication fails or if it's an error response
         */
        public override byte[] Read() {
            string cmdName = "Read";
            if (!mCacheActivated || mCacheInvalidated) {
                byte[] result = mIso15693Command.ExtendedGetSystemInfo();

                // result is indexed without a null check, unlike in the base class.
                if (result[0] != 0) {
                    //ST25DV tags support this custom command if the memory is greater or equal to 256 Bytes.
                    //If the command failed, it may be an ST25DV tag with memory equal to 256 Bytes.
                    result = mIso15693Command.GetSystemInfo();
                    if (result[0] != 0) {
                        throw new STException(cmdName, STExceptionCode.CMD_FAILED);
                    }
                }
                mBuffer = result.ArraysCopyOfRange(1, result.Length);

            }
            return mBuffer;
        }


        /// <summary>
        /// Same field order as the base parser, except that flags of 0x10 and above use a two-byte
        /// block count and add the command list.
        /// </summary>
        protected override void ParseSysFile(byte[] buffer) {
            MemoryStream stream = new MemoryStream(buffer);
            byte flag = (byte)stream.ReadByte();
            stream.Read(mUid, 0, 8);
            mUid = mUid.ReverseByteArray();

            if ((flag & DSFID_MASK) == DSFID_MASK) {
                mDSFIDSupported = true;
                mDSFID = (byte)stream.ReadByte();
            }
            else {
                mDSFIDSupported = false;
            }
            if ((flag & AFI_MASK) == AFI_MASK) {
                mAFISupported = true;
                mAFI = (byte)stream.ReadByte();
            }
            else {
                mAFISupported = false;
            }
            // This compares the whole flag byte, not one bit, so any higher bit counts as the
            // extended layout.
            if (flag >= MOI_VALUE) {
                /*
                 * For ST tags, the MOI value is encoded in block size's MSB.
                 * Some ST tags support 2 byte addressing and others don't.
                 * Since tags don't support 2 byte addressing and 1 byte addressing at the same time,
                 * we can determine if tag supports 2byte addressing or 1byte addressing by checking block size's msb value.
                 *
                 * - If block size = 0x20 -> tag supports 1 byte addressing
                 * - If block size = 0x80 -> tag supports 2 byte addressing
                 */
                if ((flag & VICC_MEM_SIZE_MASK) == VICC_MEM_SIZE_MASK) {
                    mVICCMemSizesupported = true;

                    // Number of blocks is  two bytes
                    mNumberOfBlocks = ((byte)stream.ReadByte()) & 0xFF;
                    // The block count is little endian. Bytes 0x00 and 0x01 give 256 blocks.
                    mNumberOfBlocks += (((byte)stream.ReadByte()) & 0xFF) << 8;
                    mBlockSize = (((byte)stream.ReadByte()) & 0x1F) + 1;
                }
                else {
                    mVICCMemSizesupported = false;
                }
            }
            else {
                if ((flag & VICC_MEM_SIZE_MASK) == VICC_MEM_SIZE_MASK) {
                    mVICCMemSizesupported = true;
                    mNumberOfBlocks = ((byte)stream.ReadByte()).ConvertByteToUnsignedInt();
                    mBlockSize = (((byte)stream.ReadByte()) & 0x1F) + 1;
                }
                else {
                    mVICCMemSizesupported = false;
                }
            }
            if ((flag & ICREF_MASK) == ICREF_MASK) {
                mICRefSupported = true;
                var r = (byte)stream.ReadByte();
                mICRef = r;
            }
            else {
                mICRefSupported = false;
            }
            // The command list, when present, comes after the IC reference, so it is read last.
            if (flag >= MOI_VALUE) {
                // In Fast Mode, MOI is ignored
                m2ByteAddressing = ((buffer[0] & MOI_VALUE) == MOI_VALUE);
                if ((flag & VICC_CMD_LIST_MASK) == VICC_CMD_LIST_MASK) {
                    mVICCCommandListSupported = true;
                    stream.Read(mVICCCommandList, 0, 4);
                    mVICCCommandList = mVICCCommandList.ReverseByteArray();
                }
                else {
                    mVICCCommandListSupported = false;
                }
            }
            // Keep track of all data, some apps require to read special values access or other informations
            mBuffer = stream.ToArray();
            this.mLength = mBuffer.Length;
        }


    }
}
