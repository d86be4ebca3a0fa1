/*
 * Keeps one process-wide cache, reached through Current, of tag replies and of whether the mailbox
 * of the last seen tag was found enabled. Each of the three reply kinds has a Check method that
 * returns stored bytes or null and a Set method that stores them. Both are keyed by a header
 * object holding the command parameter, the flag byte and the UID. Set uses Dictionary.Add, so
 * storing a key that Check would already find throws ArgumentException. ClearCache drops every
 * entry and the mailbox state together.
 */
using MauiLibraryNfc.St25Sdk.Utils;
using System.Collections.Generic;
using System.Linq;

namespace MauiLibraryNfc
{
    class NfcCacheManager
    {
        internal static NfcCacheManager Current { get; } = new NfcCacheManager();

        #region MailBox
        /// <summary>
        /// Meaningful only together with UidString: it records that the mailbox of the tag with
        /// that UID was found enabled.
        /// </summary>
        internal bool IsMailboxEnabled = false;
        /// <summary>
        /// After this, CheckMailboxEnabled with the same UID answers true without asking the tag.
        /// </summary>
        internal void SetMailboxEnabled(string uidString)
        {
            UidString = uidString;
            IsMailboxEnabled = true;
        }

        /// <summary>
        /// Answers from cache only for the UID stored last; any other UID replaces the stored one
        /// and clears the flag. Example: after SetMailboxEnabled("A"), a call with "A" returns
        /// true, then a call with "B" returns false, and a following call with "A" also returns
        /// false. An empty UID never hits.
        /// </summary>
        internal bool CheckMailboxEnabled(string uidString)
        {
            if (UidString == uidString && !string.IsNullOrEmpty(UidString))
            {
                return IsMailboxEnabled;
            }
            UidString = uidString;
            IsMailboxEnabled = false;
            return false;
        }
        #endregion

        #region Cache
        internal void ClearCache()
        {
            UidString = string.Empty;
            IsMailboxEnabled = false;
            _cacheExtendedGetSystemInfo.Clear();
            _cacheReadSingleBlock.Clear();
            _cacheReadConfig.Clear();
        }

        /// <summary>
        /// Returns null when caching is off or nothing was stored for this configId, flag and UID.
        /// A hit returns the stored array itself, so a caller changing it changes the cached entry.
        /// </summary>
        internal byte[] CheckReadConfig(byte configId, byte flag, byte[] uid)
        {
            if(EnabledCacheReadConfig)
            {
                HeaderReadConfig header = new HeaderReadConfig(configId, flag, uid);
                if (_cacheReadConfig.ContainsKey(header))
                {
                    return _cacheReadConfig[header];
                }
            }
            return null;
        }

        internal void SetReadConfig(byte configId, byte flag, byte[] uid, byte[] data)
        {
            // Null or empty data or UID is silently not stored.
            if (EnabledCacheReadConfig && data != null && data.Length > 0 && uid != null && uid.Length > 0)
            {
                HeaderReadConfig header = new HeaderReadConfig(configId, flag, uid);
                _cacheReadConfig.Add(header, data);
            }
        }
        /// <summary>
        /// Switching this off makes Check return null and Set do nothing, but keeps entries already
        /// stored.
        /// </summary>
        internal bool EnabledCacheReadConfig = true;

        internal byte[] CheckReadSingleBlock(byte blockAddress, byte flag, byte[] uid)
        {
            if (EnabledCacheReadSingleBlock)
            {
                HeaderReadSingleBlock header = new HeaderReadSingleBlock(blockAddress, flag, uid);
                if (_cacheReadSingleBlock.ContainsKey(header))
                {
                    return _cacheReadSingleBlock[header];
                }
            }
            return null;
        }

        internal void SetReadSingleBlock(byte blockAddress, byte flag, byte[] uid, byte[] data)
        {
            if (EnabledCacheReadSingleBlock && data != null && data.Length > 0 && uid != null && uid.Length > 0)
            {
                HeaderReadSingleBlock header = new HeaderReadSingleBlock(blockAddress, flag, uid);
                _cacheReadSingleBlock.Add(header, data);
            }
        }
        internal bool EnabledCacheReadSingleBlock = true;


        internal byte[] CheckExtendedGetSystemInfo(byte parameters, byte flag, byte[] uid)
        {
            if (EnabledCacheExtendedGetSystemInfo)
            {
                HeaderExtendedGetSystemInfo header = new HeaderExtendedGetSystemInfo(parameters, flag, uid);
                if (_cacheExtendedGetSystemInfo.ContainsKey(header))
                {
                    return _cacheExtendedGetSystemInfo[header];
                }
            }
            return null;
        }

        internal void SetExtendedGetSystemInfo(byte parameters, byte flag, byte[] uid, byte[] data)
        {
            if (EnabledCacheExtendedGetSystemInfo && data != null && data.Length > 0 && uid != null && uid.Length > 0)
            {
                HeaderExtendedGetSystemInfo header = new HeaderExtendedGetSystemInfo(parameters, flag, uid);
                _cacheExtendedGetSystemInfo.Add(header, data);
            }
        }      
        internal bool EnabledCacheExtendedGetSystemInfo = true;


        /// <summary>
        /// Entry counts in the order single-block reads, system-info reads, config reads.
        /// </summary>
        public override string ToString()
        {
            return $"NfcCacheManager: {_cacheReadSingleBlock.Count}, {_cacheExtendedGetSystemInfo.Count}, {_cacheReadConfig.Count}";
        }



        private Dictionary<HeaderExtendedGetSystemInfo, byte[]> _cacheExtendedGetSystemInfo = new Dictionary<HeaderExtendedGetSystemInfo, byte[]>();
        private Dictionary<HeaderReadSingleBlock, byte[]> _cacheReadSingleBlock = new Dictionary<HeaderReadSingleBlock, byte[]>();
        private Dictionary<HeaderReadConfig, byte[]> _cacheReadConfig = new Dictionary<HeaderReadConfig, byte[]>();
        /// <summary>
        /// UID of the tag whose mailbox state IsMailboxEnabled describes; empty after ClearCache.
        /// </summary>
        internal string UidString = string.Empty;


        class HeaderExtendedGetSystemInfo : HeaderBase
        {
            internal byte parameters;

            internal HeaderExtendedGetSystemInfo(byte parameters, byte flag, byte[] uid)
            {
                this.parameters = parameters;
                this.flag = flag;
                this.uid = uid;
            }

            public override bool Equals(object obj)
            {
                HeaderExtendedGetSystemInfo paramObj = obj as HeaderExtendedGetSystemInfo;
                return base.Equals(obj) && paramObj.parameters == parameters;
            }

            public override int GetHashCode()
            {
                // Hashes the concatenated decimal parameter, decimal flag and hex UID text, so
                // equal headers give equal hashes. Different keys can build the same text:
                // parameters 1 with flag 23 and parameters 12 with flag 3 both start with "123".
                // Equals still tells them apart.
                return (parameters.ToString() + flag.ToString() + Helper.ConvertHexByteArrayToString(uid)).GetHashCode();
            }
        }

        class HeaderReadSingleBlock : HeaderBase
        {
            internal byte blockAddress;

            internal HeaderReadSingleBlock(byte blockAddress, byte flag, byte[] uid)
            {
                this.blockAddress = blockAddress;
                this.flag = flag;
                this.uid = uid;
            }

            public override bool Equals(object obj)
            {
                HeaderReadSingleBlock paramObj = obj as HeaderReadSingleBlock;
                return base.Equals(obj) && paramObj.blockAddress == blockAddress;
            }

            public override int GetHashCode()
            {
                return (blockAddress.ToString() + flag.ToString() + Helper.ConvertHexByteArrayToString(uid)).GetHashCode();
            }
        }

        class HeaderReadConfig : HeaderBase
        {
            internal byte configId;

            internal HeaderReadConfig(byte configId, byte flag, byte[] uid)
            {
                this.configId = configId;
                this.flag = flag;
                this.uid = uid;
            }

            public override bool Equals(object obj)
            {
                HeaderReadConfig paramObj = obj as HeaderReadConfig;
                return base.Equals(obj) && paramObj.configId == configId;
            }

            public override int GetHashCode()
            {
                return (configId.ToString() + flag.ToString() + Helper.ConvertHexByteArrayToString(uid)).GetHashCode();
            }
        }

        /// <summary>
        /// UID equality is by content through SequenceEqual, so separate arrays with the same bytes
        /// match; the array reference given to a constructor is kept as is.
        /// </summary>
        class HeaderBase
        {
            internal byte flag;
            internal byte[] uid;
            public override bool Equals(object obj)
            {
                var paramObj = obj as HeaderBase;
                return paramObj.flag == flag && Enumerable.SequenceEqual(paramObj.uid, uid);
            }

            public override int GetHashCode()
            {
                return (flag.ToString() + Helper.ConvertHexByteArrayToString(uid)).GetHashCode();
            }
        }
        #endregion
    }
}
