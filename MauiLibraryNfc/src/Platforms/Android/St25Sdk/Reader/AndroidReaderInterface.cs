/*
 * Wraps one discovered Android Tag as the SDK's reader. NewInstance binds it to NfcV, and
 * Transceive sends each command under a lock and turns failures into STException; in the recording
 * modes it also keeps every request and reply in order. The Id, tag type and size queries read
 * straight from the Android tag, while inventory and the ISO 14443 selects are refused as
 * NOT_SUPPORTED.
 */
using Android.Nfc;
using Android.Nfc.Tech;
using MauiLibraryNfc.St25Sdk;
using MauiLibraryNfc.St25Sdk.Reader;

namespace MauiLibraryNfc.Platforms.Android.St25Sdk.Reader
{
    /// <summary>
    /// RFReaderInterface over Android's NfcV technology: frames go to the tag as built (Android adds
    /// and checks the CRC) and come back with their status byte first.
    /// </summary>
    internal class AndroidReaderInterface : RFReaderInterface
    {
        private readonly Tag _tag;
        private readonly NfcV _nfcV;
        /// <summary>
        /// In RECORD or EVAL_RECORD mode this grows by one request and its reply on each call, in
        /// pairs; nothing here clears it.
        /// </summary>
        private readonly List<byte[]> _transceivedData = new List<byte[]>();
        /// <summary>
        /// Serialises Transceive, so callers on different threads don't interleave frames on the
        /// single NfcV connection.
        /// </summary>
        private readonly object _lock = new object();

        private AndroidReaderInterface(Tag tag)
        {
            _tag = tag;
            // NfcV.Get gives null for a tag without that technology, and Transceive then reports
            // NOT_SUPPORTED.
            _nfcV = NfcV.Get(tag);
        }

        public static RFReaderInterface NewInstance(Tag tag)
        {
            return new AndroidReaderInterface(tag);
        }

        /// <summary>
        /// Connects on first use. A tag that left the field, or any other I/O failure, gives
        /// CONNECTION_ERROR.
        /// </summary>
        public byte[] Transceive(object obj, string commandName, byte[] data)
        {
            lock (_lock)
            {
                if (_nfcV == null)
                {
                    throw new STException(commandName, STExceptionCode.NOT_SUPPORTED);
                }
                byte[] response;
                try
                {
                    // The connection is left open after each exchange, so later calls skip
                    // Connect.
                    if (!_nfcV.IsConnected)
                    {
                        _nfcV.Connect();
                    }
                    response = _nfcV.Transceive(data);
                }
                catch (Exception)
                {
                    // The frame that was sent goes with the exception, so the caller can tell
                    // which command failed.
                    throw new STException(commandName, STExceptionCode.CONNECTION_ERROR, data);
                }
                if (TransceiveMode == TransceiveMode.RECORD || TransceiveMode == TransceiveMode.EVAL_RECORD)
                {
                    _transceivedData.Add(data);
                    _transceivedData.Add(response);
                }
                // Kept in every mode, so the latest reply is available without recording.
                LastTransceivedData = response;
                return response;
            }
        }

        public TransceiveMode TransceiveMode { get; set; } = TransceiveMode.NORMAL;

        public List<byte[]> TransceivedData => _transceivedData;

        public byte[] LastTransceivedData { get; private set; }

        /// <summary>
        /// The UID as Android gives it, least significant byte first.
        /// </summary>
        public byte[] Id => _tag.GetId();

        public NfcTagTypes DecodeTagType(byte[] uid)
        {
            // Any tag that yielded NfcV is reported as Type V, without looking at the uid.
            return _nfcV != null ? NfcTagTypes.NFC_TAG_TYPE_V : NfcTagTypes.NFC_TAG_TYPE_UNKNOWN;
        }

        public string[] GetTechList(byte[] uid)
        {
            return _tag.GetTechList();
        }

        public int GetMaxTransmitLengthInBytes()
        {
            // NfcV has one limit for both directions, so send and receive report the same number.
            return _nfcV.MaxTransceiveLength;
        }

        public int GetMaxReceiveLengthInBytes()
        {
            return _nfcV.MaxTransceiveLength;
        }

        /// <summary>
        /// NfcV returns whatever the tag answers, so no length is set in advance.
        /// </summary>
        public void SetTagResponseLengthInBytes(int responseDataLengthInBytes)
        {
        }

        /// <summary>
        /// Android hands over a single tag that was already discovered, so reader-level inventory
        /// and the selects below are refused.
        /// </summary>
        public List<byte[]> Inventory(InventoryMode mode)
        {
            throw new STException(nameof(Inventory), STExceptionCode.NOT_SUPPORTED);
        }

        public byte Iso14443aSelectTag(byte[] uid)
        {
            throw new STException(nameof(Iso14443aSelectTag), STExceptionCode.NOT_SUPPORTED);
        }

        public byte Iso14443aDeSelectTag(byte[] uid)
        {
            throw new STException(nameof(Iso14443aDeSelectTag), STExceptionCode.NOT_SUPPORTED);
        }

        public byte Iso14443bSelectTag(byte[] pupi)
        {
            throw new STException(nameof(Iso14443bSelectTag), STExceptionCode.NOT_SUPPORTED);
        }

        public byte Iso14443bDeSelectTag(byte[] pupi)
        {
            throw new STException(nameof(Iso14443bDeSelectTag), STExceptionCode.NOT_SUPPORTED);
        }
    }
}
