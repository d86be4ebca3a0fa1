/*
 * Exchanges messages with a tag mailbox of mMailboxSize bytes through an Iso15693CustomCommand, in
 * normal and fast variants. Callers give real byte counts. The class checks address and size
 * against the mailbox size and converts counts into the length-minus-one byte that the custom
 * commands take. Short overloads take the flag from mIso15693CustomCommand.Flag, and every command
 * carries the UID stored at construction. A one-byte read at address 0 first asks for the message
 * length through ReadMailboxMessageLength.
 */
namespace MauiLibraryNfc.St25Sdk.FastTransfer
{
    using STException = MauiLibraryNfc.St25Sdk.STException;
    using STExceptionCode = MauiLibraryNfc.St25Sdk.STExceptionCode;
    using Helper = MauiLibraryNfc.St25Sdk.Utils.Helper;
    using Iso15693CustomCommand = MauiLibraryNfc.St25Sdk.Command.Iso15693CustomCommand;

    /// <summary>
    /// FastTransferModeCommand class contains command for fast transfer mode in ISO 15693.
    /// </summary>
    class FastTransferModeCommand : FastTransferModeInterface
    {
        protected Iso15693CustomCommand mIso15693CustomCommand;
        protected byte[] mUid;
        protected int mMailboxSize;

        /// <summary>
        /// uid must not be null, because its Length is read while the UID is stored.
        /// </summary>
        public FastTransferModeCommand(Iso15693CustomCommand cmd, byte[] uid, int mailboxSize)
        {
            mIso15693CustomCommand = cmd;
            mUid = Helper.ArraysCopyOf(uid, uid.Length);
            mMailboxSize = mailboxSize;
        }


        /// <summary>
        /// Writes the whole buffer. A null buffer throws here, before its length is read.
        /// </summary>
        public byte[] WriteMailboxMessage(byte[] buffer)
	    {
            string MethodName = "WriteMailboxMessage";

            if (buffer == null)
            {
                throw new STException(MethodName, STExceptionCode.BAD_PARAMETER);
            }

            return WriteMailboxMessage(buffer.Length, buffer);
        }


        public byte[] WriteMailboxMessage(int size, byte[] buffer)
	    {
	        return WriteMailboxMessage(size, buffer, mIso15693CustomCommand.Flag);
	    }
	
        public byte[] WriteMailboxMessage(int size, byte[] buffer, byte flag)
        {
            string MethodName = "WriteMailboxMessage";

            // size must be between 1 and mMailboxSize, and buffer must be at least size bytes
            // long. Only size bytes are passed on, with size - 1 as the length byte. Example: size
            // 16 sends length byte 15.
            if (size >= 1 && size <= mMailboxSize)
            {
                if (buffer != null && buffer.Length >= size)
                {
                    return mIso15693CustomCommand.WriteMsg((byte)(size - 1), Helper.ArraysCopyOf(buffer, size), flag, mUid);
                }
                else
                {
                    throw new STException(MethodName, STExceptionCode.BAD_PARAMETER);
                }
            }
            else
            {
                throw new STException(MethodName, STExceptionCode.BAD_PARAMETER);
            }
        }
	
		
        public byte[] ReadMailboxMessage(int mbAddress, int size)
	    {
	        return ReadMailboxMessage(mbAddress, size, mIso15693CustomCommand.Flag);
	    }
	
        public byte[] ReadMailboxMessage(int mbAddress, int size, byte flag)
        {
            string MethodName = "ReadMailboxMessage";

            // mbAddress must be between 0 and mMailboxSize - 2, and size between 0 and
            // mMailboxSize.
            if (mbAddress >= 0 && mbAddress < mMailboxSize - 1)
            {
                if (size >= 0 && size <= mMailboxSize)
                {
                    // A one-byte read at address 0 first costs an extra ReadMsgLength exchange.
                    // When the reported length is positive, two bytes are requested (length byte
                    // 1), and the first two bytes of the response are returned.
                    if (size == 1 && mbAddress == 0 && ReadMailboxMessageLength() > 0)
                    {
                        return Helper.ArraysCopyOf(mIso15693CustomCommand.ReadMsg((byte)mbAddress, ComputeMsgLengthParam(2), flag, mUid), 2);
                    }
                    else
                    {
                        // Other reads pass ComputeMsgLengthParam(size), so size 0 and size 1 both
                        // request length byte 0.
                        return mIso15693CustomCommand.ReadMsg((byte)mbAddress, ComputeMsgLengthParam(size), flag, mUid);
                    }
                }
                else
                {
                    throw new STException(MethodName, STExceptionCode.BAD_PARAMETER);
                }
            }
            else
            {
                throw new STException(MethodName, STExceptionCode.BAD_PARAMETER);
            }
        }
	
        public int ReadMailboxMessageLength()
        {
            string MethodName = "ReadMailboxMessageLength";

            // Byte 1 of the response holds the message length minus one. A response shorter than
            // two bytes throws CMD_FAILED with the raw response attached. Example: 0x0F in byte 1
            // gives 16.
            byte[] resBuffer = mIso15693CustomCommand.ReadMsgLength();
            if (resBuffer.Length < 2)
            {
                throw new STException(MethodName, STExceptionCode.CMD_FAILED, resBuffer);
            }
            
            return Helper.ConvertByteToUnsignedInt(resBuffer[1]) + 1;
        }
	
	
        public byte FastWriteMailboxMessage(byte[] buffer)
        {
            string MethodName = "FastWriteMailboxMessage";

            if (buffer == null)
            {
                throw new STException(MethodName, STExceptionCode.BAD_PARAMETER);
            }
            
            return FastWriteMailboxMessage(buffer.Length, buffer);
        }
	
        public byte FastWriteMailboxMessage(int size, byte[] buffer)
	    {
	        return FastWriteMailboxMessage(size, buffer, mIso15693CustomCommand.Flag);
	    }
	
        public byte FastWriteMailboxMessage(int size, byte[] buffer, byte flag)
        {
            string MethodName = "FastWriteMailboxMessage";

            // Uses the same checks and length encoding as WriteMailboxMessage, but goes through
            // FastWriteMsg and returns a single byte.
            if (size >= 1 && size <= mMailboxSize)
            {
                if (buffer != null && buffer.Length >= size)
                {
                    return mIso15693CustomCommand.FastWriteMsg((byte)(size - 1), Helper.ArraysCopyOf(buffer, size), flag, mUid);
                }
                else
                {
                    throw new STException(MethodName, STExceptionCode.BAD_PARAMETER);
                }
            }
            else
            {
                throw new STException(MethodName, STExceptionCode.BAD_PARAMETER);
            }
        }
	
        public byte[] FastReadMailboxMessage(int mbAddress, int size)
        {
            return FastReadMailboxMessage(mbAddress, size, mIso15693CustomCommand.Flag);
        }
	
        public byte[] FastReadMailboxMessage(int mbAddress, int size, byte flag)
        {
            string MethodName = "FastReadMailboxMessage";

            if (mbAddress >= 0 && mbAddress < mMailboxSize - 1)
            {
                // Unlike ReadMailboxMessage, size here must be strictly below mMailboxSize.
                if (size >= 0 && size < mMailboxSize)
                {
                    // The length check before this fast read uses ReadMailboxMessageLength, the
                    // normal length query, not the fast one.
                    if (size == 1 && mbAddress == 0 && ReadMailboxMessageLength() > 0)
                    {
                        return Helper.ArraysCopyOf(mIso15693CustomCommand.FastReadMsg((byte)mbAddress, ComputeMsgLengthParam(2), flag, mUid), 2);
                    }
                    else
                    {
                        return mIso15693CustomCommand.FastReadMsg((byte)mbAddress, ComputeMsgLengthParam(size), flag, mUid);
                    }
                }
                else
                {
                    throw new STException(MethodName, STExceptionCode.BAD_PARAMETER);
                }
            }
            else
            {
                throw new STException(MethodName, STExceptionCode.BAD_PARAMETER);
            }
        }
	
        public int FastReadMailboxMessageLength()
        {
            string MethodName = "FastReadMailboxMessageLength";

            // Parses the response the same way as ReadMailboxMessageLength, but the data come from
            // FastReadMsgLength.
            byte[] resBuffer = mIso15693CustomCommand.FastReadMsgLength();
            if (resBuffer.Length < 2)
            {
                throw new STException(MethodName, STExceptionCode.CMD_FAILED, resBuffer);
            }
            
            return Helper.ConvertByteToUnsignedInt(resBuffer[1]) + 1;
        }
	
	    /**
	     * Compute the length parameter corresponding to the given length.<br>
	     * The real length parameter is a length - 1.
	     * 
	     * @param size Length of the raw data.
	     * @return Length parameter corresponding. 
	     * <li>If the size is greater than 0, returns the length - 1.<br>
	     * <li>Else, returns 0.
	     */
        private byte ComputeMsgLengthParam(int size)
	    {
	        // Example: size 10 gives 9. A size of 0 or less gives 0, the same value as size 1.
	        byte result = 0;
	        
	        if (size > 0)
	        {
	            result = (byte) (size - 1);
	        }
	        
	        return result;
	    }
    }
}
