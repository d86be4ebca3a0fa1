using MauiLibraryNfc.St25Sdk.Command;
using MauiLibraryNfc.St25Sdk.Utils;

namespace MauiLibraryNfc.St25Sdk.SysFile
{
    /// <summary>
    /// Reads system information with the standard GetSystemInfo command.
    /// </summary>
    class SysFileType5 : SysFile
    {
        // Tag Type 5
        protected byte[] mVICCCommandList = new byte[4];
        protected Iso15693Command mIso15693Command;
        internal bool mVICCCommandListSupported;
        protected bool m2ByteAddressing;
        /// <summary>
        /// Flag values of 0x10 or more mark the extended response layout handled in
        /// SysFileType5Extended.
        /// </summary>
        protected const byte MOI_VALUE = 0x10;
        protected const byte VICC_CMD_LIST_MASK = 0x20;

        public SysFileType5(Iso15693Command iso15693Command) {
            mIso15693Command = iso15693Command;
        }

        /**
         * Return true if the tag supports 2 bytes addressing.
         *
         * @return true if the tag support 2 bytes addressing, false otherwise
         */
        public bool MOI {
            get {
                CheckCache();
                return m2ByteAddressing;
            }

        }

        public byte[] VICCCommandList {
            get {
                CheckCache();
                return mVICCCommandList;
            }
        }

        /**
         * Send the ISO15693 GetSystemInfo and parse its results.
         *
         * The results are then accessible through getter.
         *
         * @throws STException  if the communication fails or if it's an error response
         */
        public override byte[] Read() {
            string cmdName = "Read";

            // The cached buffer is returned unless caching is off or the cache is invalid.
            if (!mCacheActivated || mCacheInvalidated) {
                byte[] result = mIso15693Command.GetSystemInfo();
                // A non-zero first byte is an error status. The status byte is stripped before
                // parsing.
                if (result == null || result[0] != 0)
                {
                    throw new STException(cmdName, STExceptionCode.CMD_FAILED);
                }
                mBuffer = result.ArraysCopyOfRange(1, result.Length);
            }
            return mBuffer;
        }
    }
}
