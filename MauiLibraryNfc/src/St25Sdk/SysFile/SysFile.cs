/*
 * Keeps ISO 15693 system information that subclasses fetch through the abstract Read and that
 * ParseSysFile decodes. Every getter calls CheckCache first. With caching on, a stale cache makes
 * UpdateCache read and parse once, and later getters return the stored fields. With caching off,
 * each getter call reads and parses again. Subclasses supply Read and may override ParseSysFile
 * for other layouts.
 */
using MauiLibraryNfc.St25Sdk.Command;
using MauiLibraryNfc.St25Sdk.Utils;

namespace MauiLibraryNfc.St25Sdk.SysFile
{
    abstract class SysFile : CacheInterface
    { // ISO 15693
        /// <summary>
        /// Replaced by a reversed copy on every parse.
        /// </summary>
        protected byte[] mUid = new byte[8];
        protected int mLength;
        // Since DSFID, AFI and IC Ref are optional parameters, we have to save if they are supported or not
        protected bool mDSFIDSupported;
        protected bool mAFISupported;
        protected bool mVICCMemSizesupported;
        protected bool mICRefSupported;
        /// <summary>
        /// Starts active but invalid, so the first getter call triggers a read.
        /// </summary>
        protected bool mCacheActivated = true;
        protected bool mCacheInvalidated = true;
        // Offset of the flags we have to use to know the optional parameter supported or not
        protected const byte DSFID_MASK = 0x01;
        protected const byte AFI_MASK = 0x02;
        protected const byte VICC_MEM_SIZE_MASK = 0x04;
        protected const byte ICREF_MASK = 0x08;
        protected byte mDSFID;
        protected byte mAFI;
        protected byte mICRef;
        protected int mNumberOfBlocks;
        protected int mBlockSize;
        protected TagAddressingMode mAddressingMode;
        protected byte[] mBuffer;

        public byte[] Uid {
            get {
                CheckCache();
                return mUid;
            }
        }

        public byte DSFID {
            get {
                CheckCache();
                return mDSFID;
            }
            // Changes only the stored value and sends nothing to the tag. The next parse
            // overwrites it.
            set {
                this.mDSFID = value;
            }
        }

        public byte AFI {
            get {
                CheckCache();
                return mAFI;
            }
            set {
                this.mAFI = value;
            }
        }

        public byte ICRef {
            get {
                CheckCache();
                return mICRef;
            }
        }

        public int NumberOfBlocks {
            get {
                CheckCache();
                return mNumberOfBlocks;
            }
        }

        public int BlockSizeInBytes {
            get {
                CheckCache();
                return mBlockSize;
            }
        }

        public int SysLength {
            get {
                CheckCache();
                return this.mLength;
            }
        }

        public void InvalidateCache() {
            mCacheInvalidated = true;
        }

        public void ValidateCache() {
            mCacheInvalidated = false;
        }

        public void ActivateCache() {
            // Activation also invalidates, so data gathered while caching was off is read again
            // before use.
            mCacheActivated = true;
            mCacheInvalidated = true;
        }

        public void DeactivateCache() {
            mCacheActivated = false;
        }

        public void UpdateCache() {
            if (mCacheActivated) {
                InvalidateCache();
                // Invalidating first makes Read implementations that skip the command when the
                // cache is valid, such as SysFileType5, fetch fresh data.
                byte[] buffer = (Read());
                ParseSysFile(buffer);
                // Set only after parsing succeeds. If Read throws, the cache stays invalid and the
                // next getter tries again.
                mCacheInvalidated = false;
            }
        }

        public bool IsCacheValid() {
            return !mCacheInvalidated;
        }

        public bool IsCacheActivated() {
            return mCacheActivated;
        }

        protected void CheckCache() {
            // With caching off, each call reads and parses, and the cache flags are left as they
            // are.
            if (!IsCacheActivated()) {
                byte[] buffer = Read();
                ParseSysFile(buffer);
            }
            else {
                if (!IsCacheValid()) {
                    UpdateCache();
                }
            }
        }

        public abstract byte[] Read();

        protected virtual void ParseSysFile(byte[] buffer) {
            var stream = new MemoryStream(buffer);
            // Layout: a flags byte, then 8 UID bytes sent least significant first, then DSFID,
            // AFI, memory size and IC reference in that order. Each of the last four is present
            // only when its flag bit is set.
            byte flag = (byte)stream.ReadByte();
            stream.Read(mUid, 0, 8);
            mUid = mUid.ReverseByteArray();
            if ((flag & DSFID_MASK) == DSFID_MASK) {
                mDSFIDSupported = true;
                mDSFID = ((byte)stream.ReadByte());
            }
            else {
                mDSFIDSupported = false;
            }
            if ((flag & AFI_MASK) == AFI_MASK) {
                mAFISupported = true;
                mAFI = ((byte)stream.ReadByte());
            }
            else {
                mAFISupported = false;
            }
            if ((flag & VICC_MEM_SIZE_MASK) == VICC_MEM_SIZE_MASK) {
                mVICCMemSizesupported = true;
                mNumberOfBlocks = ((byte)stream.ReadByte()).ConvertByteToUnsignedInt();
                // The low five bits hold the block size minus one. For example, 0x03 gives 4
                // bytes.
                mBlockSize = (((byte)stream.ReadByte()) & 0x1F) + 1;
            }
            else {
                mVICCMemSizesupported = false;
            }
            if ((flag & ICREF_MASK) == ICREF_MASK) {
                mICRefSupported = true;
                mICRef = ((byte)stream.ReadByte());
            }
            else {
                mICRefSupported = false;
            }

            // Keep track of all data, some apps require to read special values access or other informations
            mBuffer = stream.ToArray();
            this.mLength = mBuffer.Length;
        }


    }

}
