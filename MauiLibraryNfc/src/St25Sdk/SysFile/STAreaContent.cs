/*
 * Reads and writes the NDEF message stored in one memory area of a multi-area Type 5 tag, and
 * keeps a copy of the last message. The area begins at a byte offset. Its NDEF data follows a CC
 * file at that offset, and the CC file is 4 or 8 bytes long: a write fixes the length, and a read
 * detects it. Writes may first put a CC file on the tag, then pass a block index to
 * NdefType5Command. Reads go through the two cache flags and hand out copies, so callers never
 * hold the cached message itself.
 */
using MauiLibraryNfc.St25Sdk.Command;
using MauiLibraryNfc.St25Sdk.Ndef;
using MauiLibraryNfc.St25Sdk.Tags;
using MauiLibraryNfc.St25Sdk.Utils;

namespace MauiLibraryNfc.St25Sdk.SysFile
{
    internal class STAreaContent : CacheInterface
    {
        private STType5MultiAreaTag mTag;
        private int mMemoryOffsetInBytes;
        private int mAreaSizeInBytes;
        private NDEFMsg mNdefMsg;
        private NdefType5Command mNdefType5Command;
        private int mOffset;

        private bool mCacheActivated;
        private bool mCacheInvalidated;

        /// <summary>
        /// Starts at 0. A CC file write or a cache-missing read sets it to 4 or 8.
        /// </summary>
        private int mCcfileLength;

        public STAreaContent(STType5MultiAreaTag tag, int memoryOffsetInBytes, int areaSizeInBytes, NdefType5Command ndefType5Command)
        {
            this.mTag = tag;
            this.mMemoryOffsetInBytes = memoryOffsetInBytes;
            this.mAreaSizeInBytes = areaSizeInBytes;
            this.mNdefType5Command = ndefType5Command;
            // Starts active but invalid, so the first read always goes to the tag.
            this.mCacheActivated = true;
            this.mCacheInvalidated = true;
        }

        public void WriteNdefMessage(int ccOffsetInBlocks, NDEFMsg msg)
        {
            // 0x22 sets the ISO 15693 high-data-rate and addressed flags, and the tag's UID is
            // used as the address.
            WriteNdefMessage(ccOffsetInBlocks, msg, (byte)0x22, mTag.Uid);
        }


        public void WriteNdefMessage(NDEFMsg msg)
        {
            string cmdName = "WriteNdefMessage";
            // Bytes reserved after the CC file alongside the message. They enter the size check
            // below.
            int sizeOfMagicNumber = 1 + 1;
            int sizeOfLengthOfNDEFMessage = 1;

            int tagByteArea = mAreaSizeInBytes;
            int expectedCCFileLength = mTag.ExpectedCCFileLength;

            int messageLength;

            try
            {
                messageLength = msg.Length;
            }
            catch (Exception e)
            {
                e.PrintStackTrace();
                throw new STException(cmdName, STExceptionCode.INVALID_NDEF_DATA);
            }

            // Example: a 512-byte area with an expected 4-byte CC file allows at most 512 - 4 - 2
            // - 1 = 505 message bytes.
            if (messageLength > tagByteArea - expectedCCFileLength - sizeOfMagicNumber - sizeOfLengthOfNDEFMessage)
            {
                throw new STException(cmdName, STExceptionCode.NDEF_MESSAGE_TOO_BIG);
            }

            // Check if the actual CC file length is different from the expected CC file length
            if (mCcfileLength != expectedCCFileLength)
            {
                // Compute the CC file content
                byte[] tagBufferMb;
                byte actualCCFileLength;
                // 2040 / 8 = 255 is the largest size that fits in one byte. Larger areas use the
                // 8-byte layout, which holds a two-byte size. For example, 8192 bytes gives 1024,
                // written as 0x04 then 0x00 in bytes 6 and 7.
                if (tagByteArea > 2040)
                {
                    sbyte value = unchecked((sbyte)0b11100010); // Magic number '0xE2'
                    tagBufferMb = new byte[] { (byte)value, 0, 0, 0x01, 0x00, 0x00, (byte)(((tagByteArea / 8) & 0xFF00) >> 8), 
                        (byte)((tagByteArea / 8) & 0xFF) };
                    actualCCFileLength = 8;
                }
                else
                {
                    sbyte value = unchecked((sbyte)0b11100001); // Magic number '0xE1'
                    // Example: a 512-byte area stores 64 in byte 2.
                    tagBufferMb = new byte[] { (byte)value, 0, (byte)(tagByteArea / 8), 0x01 };
                    actualCCFileLength = 4;
                }
                // Byte 1 is set to the same value in both layouts after the array is built.
                tagBufferMb[1] = (byte)(0b01000000);
                // Write the MB CC file on tag
                mTag.WriteBytes(mMemoryOffsetInBytes, tagBufferMb);

                // Stored so that later writes skip the CC file while the length matches the
                // expected one.
                mCcfileLength = actualCCFileLength;
            }
            // Converts the CC length to blocks. With 4-byte blocks, an 8-byte CC gives 2 blocks
            // and a 4-byte CC gives 1.
            WriteNdefMessage((byte)(mCcfileLength & 0xFF) / mTag.BlockSizeInBytes, msg);
        }


        public void WriteNdefMessage(int ccOffsetInBlocks, NDEFMsg msg, byte flag, byte[] uid)
        {
            // The area start in blocks plus the CC blocks. Example: offset 512 with 4-byte blocks
            // and a 1-block CC file gives 128 + 1 = 129.
            int ndefMessageReadByteIndex = (mMemoryOffsetInBytes / mTag.BlockSizeInBytes) + ccOffsetInBlocks;
            mNdefType5Command.WriteNdefMessage(ndefMessageReadByteIndex, msg, flag, uid);
            // A copy is cached so that later changes to the caller's msg cannot alter it. The
            // cache is then marked valid without reading the message back.
            mNdefMsg = msg.Copy();
            mCacheInvalidated = false;
        }

        public NDEFMsg ReadNdefMessage()
        {
            return ReadNdefMessage((byte)0x22, mTag.Uid);
        }


        /**
         * Read and return the data written at offset and size.
         *
         * @return the NDEF message .
         * @throws STException    on any error
         */
        public NDEFMsg ReadNdefMessage(byte flag, byte[] uid)
        {
            string cmdName = "ReadNdefMessage";
            // A disabled or invalid cache makes the code read the first 8 area bytes to find the
            // CC file length.
            if (!IsCacheActivated() || !IsCacheValid())
            {
                //Read CCFile
                byte[] res = mTag.ReadBytes(mMemoryOffsetInBytes, 8);
                if (res.Length < 8)
                {
                    throw new STException(cmdName, STExceptionCode.CMD_FAILED);
                }
                // Check the valid CCFile
                if (res[2] == 0)
                {
                    mCcfileLength = 8;
                }
                else
                {
                    mCcfileLength = 4;
                }

                // Integer division: a 4-byte CC file with 4-byte blocks gives 1.
                int ndefMsgReadIndexInBlock = mCcfileLength / mTag.BlockSizeInBytes;
                // The overload's own cache check fails for the same reason, so it reads the
                // message from the tag.
                mNdefMsg = ReadNdefMessage(ndefMsgReadIndexInBlock, flag, uid);
                mCacheInvalidated = false;
            }
            if (mNdefMsg == null)
            {
                return null;
            }
            return mNdefMsg.Copy();
        }

        public NDEFMsg ReadNdefMessage(int nbOfBlocksInCCFile, byte flag, byte[] uid)
        {

            // A hit returns a copy of the cached message (or null) without touching the tag, and
            // nbOfBlocksInCCFile is ignored.
            if (IsCacheActivated() && IsCacheValid())
            {
                if (mNdefMsg == null) {
                    return null;
                }
                return mNdefMsg.Copy();
            }
            // When reading a second area content, the offset to start read at can not be the start the area address
            // the ndef content is always at offset area address +  cc file length
            // This allow the parser to parse CC file if his length is greater than the one used with 1 area
            mNdefMsg = mNdefType5Command.ReadNdefMessage((mMemoryOffsetInBytes / mTag.BlockSizeInBytes) + nbOfBlocksInCCFile, flag, uid);
            // Marked valid even when caching is deactivated. While deactivated, though, every read
            // still goes to the tag.
            mCacheInvalidated = false;
            if (mNdefMsg == null)
            {
                return null;
            }
            return mNdefMsg.Copy();
        }


        public void InvalidateCache()
        {
            mCacheInvalidated = true;
        }


        public void ValidateCache()
        {
            mCacheInvalidated = false;
        }


        public void ActivateCache()
        {
            // Leaves the valid flag unchanged, unlike SysFile.ActivateCache, which also
            // invalidates.
            mCacheActivated = true;
        }


        public void DeactivateCache()
        {
            mCacheActivated = false;
        }


        public void UpdateCache()
        {
            // Only invalidates. The tag is read again on the next ReadNdefMessage call, not here.
            mCacheInvalidated = true;
        }


        public bool IsCacheValid()
        {
            return !mCacheInvalidated;
        }


        public bool IsCacheActivated()
        {
            return mCacheActivated;
        }
    }
}
