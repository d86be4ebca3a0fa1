/*
 * Wraps one ST25DV tag behind INfcDevice. InitDevice builds the tag object from the reader
 * interface and records either success or the error text. The Async methods run mailbox and EEPROM
 * operations through the task factory and turn any exception into a result object instead of
 * throwing. Mailbox read and write can first confirm the mailbox is enabled through
 * IsMailboxEnabled, which answers from NfcCacheManager for a tag already seen and otherwise polls
 * the tag. Both transfers split data into chunks sized from the reader's limits and check a status
 * byte at the start of each tag reply.
 */
using MauiLibraryNfc.St25Sdk.Reader;
using MauiLibraryNfc.St25Sdk.Tags;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using MauiLibraryNfc.St25Sdk;
using MauiLibraryNfc.Resources.Strings;

namespace MauiLibraryNfc
{
    public class NfcDeviceBase : INfcDevice
    {
        private RFReaderInterface _readerInterface;

        private ST25DVTag _tag;

        private STException _stExp = null;
        private bool _isOk = false;
        private string _messageError = null;
        /// <summary>
        /// Seconds to poll for an enabled mailbox in each of the three mailbox checks.
        /// </summary>
        const double TIMEOUT_MAILBOX_ENABLED = 1.5;

        public NfcDeviceBase(RFReaderInterface readerInterface)
        {
            _readerInterface = readerInterface;
        }

        /// <summary>
        /// Any exception from building the tag leaves _isOk false and is not rethrown; an
        /// STException is kept and its ToString becomes MessageError, while other exceptions give
        /// only their Message.
        /// </summary>
        public void InitDevice()
        {
            try
            {
                Trace.WriteLine(NfcCacheManager.Current.ToString());
                Stopwatch stopWatch = Stopwatch.StartNew();

                _tag = new ST25DVTag(_readerInterface, _readerInterface.Id);
                _isOk = true;

                Trace.WriteLine("NfcDeviceBase.InitDevice (ms): " + stopWatch.ElapsedMilliseconds.ToString());
                Trace.WriteLine(NfcCacheManager.Current.ToString());
            }
            catch (Exception e)
            {
                _stExp = e as STException;
                if (_stExp != null)
                {
                    _messageError = _stExp.ToString();
                }
                else
                {
                    _messageError = e.Message;
                }
            }
        }

        /// <summary>
        /// The task completes normally even when initialisation fails, so callers read IsOk
        /// afterwards.
        /// </summary>
        public Task InitDeviceAsync()
        {
            return Task.Factory.StartNew(() =>
            {
                InitDevice();
            });
        }

        #region INfcDevice
        public RFReaderInterface ReaderInterface
        {
            get
            {
                return _readerInterface;
            }
        }

        public bool IsOk
        {
            get
            {
                return _isOk;
            }
        }

        public string MessageError
        {
            get
            {
                return _messageError;
            }
        }

        public STException STException
        {
            get
            {
                return _stExp;
            }
        }
        public string ManufacturerName
        {
            get
            {
                return _tag?.ManufacturerName;
            }
        }
        public string UidString
        {
            get
            {
                if (_tag == null) return string.Empty;
                return _tag.UidString;
            }
        }       

        /// <summary>
        /// If InitDevice failed, _tag is null; the resulting exception lands in the result's
        /// MessageError with IsOk false.
        /// </summary>
        public Task<ResultReadEeprom> ReadBytesEepromAsync(int byteAddress, int sizeInBytes)
        {
            Trace.WriteLine("NFC: ReadBytesEepromAsync()");

            return Task<ResultReadEeprom>.Factory.StartNew(() =>
            {
                var result = new ResultReadEeprom();
                try
                {
                    result.Data = _tag.ReadBytes(byteAddress, sizeInBytes);
                    result.IsOk = true;
                }
                catch (Exception exp)
                {
                    result.InitError(exp);
                }
                return result;
            });
        }

        public Task<ResultWriteMailbox> WriteMailboxMessageAsync(byte[] buffer, bool checkMailbox)
        {
            Trace.WriteLine("NFC: WriteMailboxMessageAsync()");

            return Task<ResultWriteMailbox>.Factory.StartNew(() =>
            {
                var result = new ResultWriteMailbox();
                try
                {
                    result.IsOk = WriteMailboxMessage(buffer, checkMailbox);
                }
                catch (Exception exp)
                {
                    result.InitError(exp);
                }
                return result;
            });
        }
        public Task<ResultReadMailbox> ReadMailboxMessageAsync(bool checkMailbox)
        {
            Trace.WriteLine("NFC: ReadMailboxMessageAsync()");

            return Task<ResultReadMailbox>.Factory.StartNew(() =>
            {
                var result = new ResultReadMailbox();
                try
                {
                    // Waits up to one second for a host message, on top of up to 1.5 seconds for
                    // the mailbox check.
                    result.Data = ReadMailboxMessage(TimeSpan.FromSeconds(1), checkMailbox);
                    result.IsOk = true;
                }
                catch (Exception exp)
                {
                    result.InitError(exp);
                }
                return result;
            });
        }

        public Task<ResultMailboxEnabled> IsMailboxEnabledAsync()
        {
            Trace.WriteLine("NFC: IsMailboxEnabledAsync()");

            return Task<ResultMailboxEnabled>.Factory.StartNew(() =>
            {
                var result = new ResultMailboxEnabled();
                try
                {
                    string funcName = nameof(IsMailboxEnabledAsync);

                    if (IsMailboxEnabled(TimeSpan.FromSeconds(TIMEOUT_MAILBOX_ENABLED)))
                    {
                        result.IsOk = true;
                    }
                    else
                    {
                        // A mailbox that stays disabled for the whole timeout becomes a
                        // DISABLE_MAILBOX STException, so the result carries the same error as a
                        // refused read or write.
                        throw new STException(funcName, STExceptionCode.DISABLE_MAILBOX);
                    }
                }
                catch (Exception exp)
                {
                    result.InitError(exp);
                }
                return result;
            });
        }
        #endregion

        #region Private 
        /// <summary>
        /// Polls HasHostPutMsg without pausing until the host has put a message or timeOut passes.
        /// It then reads the message length and returns null when that is 0 or less.
        /// </summary>
        private byte[] ReadMailboxMessage(TimeSpan timeOut, bool checkMailbox)
        {
            string funcName = nameof(ReadMailboxMessage);

            if (!checkMailbox || IsMailboxEnabled(TimeSpan.FromSeconds(TIMEOUT_MAILBOX_ENABLED)))
            {
                Stopwatch stopWatch = Stopwatch.StartNew();
                while (!_tag.HasHostPutMsg(true))
                {
                    if (stopWatch.ElapsedMilliseconds > timeOut.TotalMilliseconds)
                    {
                        throw new STException(funcName, STExceptionCode.HOST_NOT_PUT_MSG);
                    }
                }

                int dataLength = _tag.ReadMailboxMessageLength();
                byte[] data = null;
                if(dataLength > 0)
                {
                    // Chunks are at most the reader's receive limit and never above 256 bytes.
                    // Example: 300 bytes with a 256-byte limit are read as 256 bytes at offset 0,
                    // then 44 at offset 256.
                    int maxReadLength = Math.Min(_readerInterface.GetMaxReceiveLengthInBytes(), 256);
                    data = new byte[dataLength];
                    int offset = 0;

                    while (offset < dataLength)
                    {
                        int rem = dataLength - offset;
                        int toRead = rem > maxReadLength ? maxReadLength : rem;

                        byte[] readData = _tag.ReadMailboxMessage(offset, toRead);
                        // Each reply has a status byte before the payload, so it must hold at
                        // least toRead + 1 bytes and start with FAST_TRANSFER_OK. The payload is
                        // copied without that first byte.
                        if (readData.Length < toRead + 1 || readData[0] != FAST_TRANSFER_OK)
                            throw new STException(funcName, STExceptionCode.CMD_FAILED);
                        Array.Copy(readData, 1, data, offset, readData.Length - 1);
                        offset += (readData.Length - 1);
                    }
                }

                return data;
            }
            else
            {
                throw new STException(funcName, STExceptionCode.DISABLE_MAILBOX);
            }
        }

        /// <summary>
        /// Returns true or throws; an empty buffer sends no command and still returns true.
        /// </summary>
        private bool WriteMailboxMessage(byte[] buffer, bool checkMailbox)
        {
            string funcName = nameof(WriteMailboxMessage);

            if (!checkMailbox || IsMailboxEnabled(TimeSpan.FromSeconds(TIMEOUT_MAILBOX_ENABLED)))
            {
                // Example: a 256-byte transmit limit gives min(252, 256) - 13 - 8 - 3 = 228, so a
                // 500-byte buffer goes out as chunks of 228, 228 and 44.
                int maxWriteLength = Math.Min(_readerInterface.GetMaxTransmitLengthInBytes() - 4, 256) - CHAINED_HEADER_SIZE - 8 - 3;
                // One buffer is reused for every chunk, with each chunk copied to its start and
                // its length passed separately as toWrite.
                Byte[] chainHeader = new Byte[maxWriteLength + SIMPLE_HEADER_SIZE];

                int offset = 0;
                while (offset < buffer.Length)
                {
                    int rem = buffer.Length - offset;
                    int toWrite = rem > maxWriteLength ? maxWriteLength : rem;

                    Array.Copy(buffer, offset, chainHeader, 0, toWrite);

                    byte[] readData = _tag.WriteMailboxMessage(toWrite, chainHeader);

                    // A non-zero status byte stops the loop and attaches the full reply to the
                    // exception.
                    if (readData[0] != FAST_TRANSFER_OK)
                    {
                        throw new STException(funcName, STExceptionCode.INVALID_ERROR_CODE, readData);
                    }
                    offset += toWrite;
                }

                return true;
            }
            else
            {
                throw new STException(funcName, STExceptionCode.DISABLE_MAILBOX);
            }
        }

        /// <summary>
        /// A cached true for the current UID returns at once. Otherwise this polls the tag without
        /// pause until it reports the mailbox enabled or timeOut passes. Only a positive answer is
        /// cached, so a tag found disabled is polled again on the next call.
        /// </summary>
        bool IsMailboxEnabled(TimeSpan timeOut)
        {
            if (NfcCacheManager.Current.CheckMailboxEnabled(_tag.UidString)) return true;

            Stopwatch stopWatch = Stopwatch.StartNew();
            while (!_tag.IsMailboxEnabled(true))
            {
                if (stopWatch.ElapsedMilliseconds > timeOut.TotalMilliseconds)
                {
                    return false;
                }
            }
            NfcCacheManager.Current.SetMailboxEnabled(_tag.UidString);

            return true;
        }
        #endregion

        #region const
        const int CHAINED_HEADER_SIZE = 13;
        const int SIMPLE_HEADER_SIZE = 5;

        /// <summary>
        /// Status value required in the first byte of each mailbox read and write reply.
        /// </summary>
        const byte FAST_TRANSFER_OK = 0;

        const int ERROR = -1;
        const int TRY_AGAIN = 0;              //also OK
        const int OK = 1;

        #endregion
    }
}
