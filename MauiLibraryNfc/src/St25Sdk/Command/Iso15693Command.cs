/*
 * Builds ISO 15693 request frames byte by byte and sends each one through the inherited
 * Transceive, tagged with a name string. Every frame starts with the flag byte and a command code.
 * When UidNeeded(flag) holds, the tag UID is written from index 2, and GetIso15693HeaderSize(flag)
 * gives the index where the command's own parameters begin. Most commands come in pairs: a short
 * overload that uses the stored mFlag and mUid, and a full overload that takes flag and uid
 * explicitly. Commands returning byte[] hand back the whole response, while those returning byte
 * keep only its first byte; ExtendedGetSystemInfo can also be answered from NfcCacheManager
 * without talking to the tag.
 */
using System;

namespace MauiLibraryNfc.St25Sdk.Command
{
    using RFReaderInterface = MauiLibraryNfc.St25Sdk.Reader.RFReaderInterface;
    using STException = MauiLibraryNfc.St25Sdk.STException;
    using STExceptionCode = MauiLibraryNfc.St25Sdk.STExceptionCode;

    /// <summary>
    /// Command class for ISO 15693 technology.
    /// </summary>
    class Iso15693Command : Iso15693Protocol, Iso15693CommandInterface
    {
        /// <summary>
        /// Defaults to flag 0x22 and 4 bytes per block. The other three constructors replace one or
        /// both of these defaults, and all of them forward to Iso15693Protocol.
        /// </summary>
        public Iso15693Command(RFReaderInterface reader, byte[] uid) : base(reader, uid, (byte)0x22, 4)
        {
        }
        public Iso15693Command(RFReaderInterface reader, byte[] uid, byte flag) : base(reader, uid, flag, 4)
        {
        }
        public Iso15693Command(RFReaderInterface reader, byte[] uid, int nbrOfBytesPerBlock) : base(reader, uid, (byte)0x22, nbrOfBytesPerBlock)
        {
        }
        public Iso15693Command(RFReaderInterface reader, byte[] uid, byte flag, int nbrOfBytesPerBlock) : base(reader, uid, flag, nbrOfBytesPerBlock)
        {
        }

        
        /// <summary>
        /// Command codes written into byte 1 of every frame built here, one for each basic
        /// operation.
        /// </summary>
        public static byte ISO15693_CMD_INVENTORY = 0x01;
	    public static byte ISO15693_CMD_STAY_QUIET = 0x02;
	    public static byte ISO15693_CMD_READ_SINGLE_BLOCK = 0x20;
	    public static byte ISO15693_CMD_WRITE_SINGLE_BLOCK = 0x21;
	    public static byte ISO15693_CMD_LOCK_BLOCK = 0x22;
	    public static byte ISO15693_CMD_READ_MULTIPLE_BLOCK = 0x23;
	    public static byte ISO15693_CMD_WRITE_MULTIPLE_BLOCK = 0x24;
	    public static byte ISO15693_CMD_SELECT = 0x25;
	    public static byte ISO15693_CMD_RESET_TO_READY = 0x26;
	    public static byte ISO15693_CMD_WRITE_AFI = 0x27;
	    public static byte ISO15693_CMD_LOCK_AFI = 0x28;
	    public static byte ISO15693_CMD_WRITE_DSFID = 0x29;
	    public static byte ISO15693_CMD_LOCK_DSFID = 0x2A;
	    public static byte ISO15693_CMD_GET_SYSTEM_INFO = 0x2B;
	    public static byte ISO15693_CMD_GET_MULTIPLE_BLOCK_SEC_STATUS = 0x2C;
	    
	    /// <summary>
	    /// Extended command codes. In this class these commands take two-byte block addresses and
	    /// counts instead of single bytes.
	    /// </summary>
	    public static byte ISO15693_CMD_EXTENDED_READ_SINGLE_BLOCK = 0x30;
	    public static byte ISO15693_CMD_EXTENDED_WRITE_SINGLE_BLOCK = 0x31;
	    public static byte ISO15693_CMD_EXTENDED_LOCK_SINGLE_BLOCK = 0x32;
	    public static byte ISO15693_CMD_EXTENDED_READ_MULTIPLE_BLOCK = 0x33;
	    public static byte ISO15693_CMD_EXTENDED_WRITE_MULTIPLE_BLOCK = 0x34;
	    public static byte ISO15693_CMD_EXTENDED_GET_SYSTEM_INFO = 0x3B;
	    public static byte ISO15693_CMD_EXTENDED_GET_MULTIPLE_BLOCK_SEC_STATUS = 0x3C;
	
        /// <summary>
        /// This call resolves to the three-argument overload with mask length 0 and no mask, so no
        /// AFI byte is sent and the frame is just flag, 0x01 and 0.
        /// </summary>
        public byte[] Inventory(byte flag)
        {
            return Inventory(flag, (byte)0, null);
        }

        /// <summary>
        /// Filters on AFI only: mask length is 0 and there are no mask bytes, so the frame is four
        /// bytes long.
        /// </summary>
        public byte[] Inventory(byte flag, byte afiField)
        {
            return BuildInventoryFrame(flag, 0, null, true, afiField);
        }

        public byte[] Inventory(byte flag, byte maskLengthInBits, byte[] maskValue)
        {
            return BuildInventoryFrame(flag, maskLengthInBits, maskValue, false, 0);
        }

        public byte[] Inventory(byte flag, byte maskLengthInBits, byte[] maskValue, byte afiField)
        {
            return BuildInventoryFrame(flag, maskLengthInBits, maskValue, true, afiField);
        }

        /// <summary>
        /// The frame layout is flag, command code, optional AFI byte, mask length, then the mask
        /// bytes. No UID is ever added. maskLengthInBits is sent as given and is not checked
        /// against maskValue. Example: a 2-byte mask with AFI set gives 3 + 2 + 1 = 6 bytes, laid
        /// out as flag, 0x01, afi, length, m0, m1.
        /// </summary>
        private byte[] BuildInventoryFrame(byte flag, byte maskLengthInBits, byte[] maskValue, bool isAFISet, byte afiField)
        {
            int extraLength = 0;
            int offset = 0;

            if (maskValue != null)
            {
                extraLength += maskValue.Length;
            }

            if (isAFISet)
            {
                extraLength++;
            }

            // The three fixed bytes are flag, command code and mask length; extraLength adds room
            // for the mask bytes and the AFI byte.
            byte[] uFrame = new byte[3 + extraLength];

            uFrame[offset++] = flag;
            uFrame[offset++] = ISO15693_CMD_INVENTORY;

            // The AFI byte has to sit before the mask length, so it is written while offset is
            // still at 2.
            if (isAFISet)
            {
                uFrame[offset++] = afiField;
            }

            uFrame[offset++] = maskLengthInBits;

            if (maskValue != null)
            {
                // At this point offset points just past the mask length byte, so the mask fills
                // the remaining bytes of the frame exactly.
                Array.Copy(maskValue, 0, uFrame, offset, maskValue.Length);
            }

            // The raw inventory response is returned without parsing.
            return Transceive("inventory", uFrame);
        }

        /// <summary>
        /// Uses the flag and UID held by the base class, as the other short overloads do.
        /// </summary>
        public byte StayQuiet()
        {
            return StayQuiet(mFlag, mUid);
        }

        public byte StayQuiet(byte flag, byte[] uid)
        {
            // This is a fixed 10-byte frame: flag, command code, then the UID in the remaining 8
            // bytes. The UID is sent whatever the flag says, unlike the commands that test
            // UidNeeded.
            byte[] uFrame = new byte[10];

            uFrame[0] = flag;
            uFrame[1] = ISO15693_CMD_STAY_QUIET;
            AddUidToFrame(uFrame, 2, uid);
            // Only byte 0 of the response reaches the caller.
            return Transceive("stayQuiet", uFrame)[0];
        }

        public byte[] ReadSingleBlock(byte blockAddress)
        {
            return ReadSingleBlock(blockAddress, mFlag, mUid);
        }

        public byte[] ReadSingleBlock(byte blockAddress, byte flag, byte[] uid)
        {
            // The header size depends on flag, and the block address goes right after it. For
            // instance, if GetIso15693HeaderSize returns 10, the frame is 11 bytes with the
            // address at index 10; if it returns 2, the frame is 3 bytes with the address at index
            // 2.
            int offset = GetIso15693HeaderSize(flag);
            byte[] uFrame = new byte[offset + 1];

            uFrame[0] = flag;
            uFrame[1] = ISO15693_CMD_READ_SINGLE_BLOCK;

            // The UID is written only when the flag calls for it. Otherwise index 2 is already the
            // header end, and parameters follow directly.
            if (UidNeeded(flag))
            {
                AddUidToFrame(uFrame, 2, uid);
            }

            uFrame[offset] = blockAddress;

            return Transceive("readSingleBlock", uFrame);
        }

        public byte WriteSingleBlock(byte blockAddress, byte[] buffer)
        {
            return WriteSingleBlock(blockAddress, buffer, mFlag, mUid);
        }

        public byte WriteSingleBlock(byte blockAddress, byte[] buffer, byte flag, byte[] uid)
        {
            string MethodName = "WriteSingleBlock";

            // A null buffer is rejected before any frame is built. Its length is not compared with
            // the block size.
            if (buffer == null)
            {
                throw new STException(MethodName, STExceptionCode.BAD_PARAMETER);
            }

            int offset = GetIso15693HeaderSize(flag);
            // The frame is the header, one address byte, then the data bytes copied as they are.
            byte[] uFrame = new byte[offset + 1 + buffer.Length];

            uFrame[0] = flag;
            uFrame[1] = ISO15693_CMD_WRITE_SINGLE_BLOCK;

            if (UidNeeded(flag))
            {
                AddUidToFrame(uFrame, 2, uid);
            }

            uFrame[offset] = blockAddress;
            Array.Copy(buffer, 0, uFrame, offset + 1, buffer.Length);

            // Only the first response byte is returned, so any further response bytes are dropped.
            return Transceive("writeSingleBlock", uFrame)[0];
        }

        public byte LockBlock(byte blockAddress)
        {
            return LockBlock(blockAddress, mFlag, mUid);
        }

        public byte LockBlock(byte blockAddress, byte flag, byte[] uid)
        {
            int offset = GetIso15693HeaderSize(flag);
            // This frame has the same shape as a single-block read: the header plus one address
            // byte.
            byte[] uFrame = new byte[offset + 1];

            uFrame[0] = flag;
            uFrame[1] = ISO15693_CMD_LOCK_BLOCK;

            if (UidNeeded(flag))
            {
                AddUidToFrame(uFrame, 2, uid);
            }

            uFrame[offset] = blockAddress;

            return Transceive("lockBlock", uFrame)[0];
        }

        public byte[] ReadMultipleBlock(byte blockAddress, byte nbrOfBlocks)
        {
            return ReadMultipleBlock(blockAddress, nbrOfBlocks, mFlag, mUid);
        }

        public byte[] ReadMultipleBlock(byte blockAddress, byte nbrOfBlocks, byte flag, byte[] uid)
        {
            int offset = GetIso15693HeaderSize(flag);
            // There are two parameter bytes after the header: the first block address, then the
            // block count, both sent as given.
            byte[] uFrame = new byte[offset + 1 + 1];

            uFrame[0] = flag;
            uFrame[1] = ISO15693_CMD_READ_MULTIPLE_BLOCK;

            if (UidNeeded(flag))
            {
                AddUidToFrame(uFrame, 2, uid);
            }

            uFrame[offset] = blockAddress;
            uFrame[offset + 1] = nbrOfBlocks;

            return Transceive("readMultipleBlock", uFrame);
        }

        public byte WriteMultipleBlock(byte blockAddress, byte nbrOfBlocks, byte[] buffer)
        {
            return WriteMultipleBlock(blockAddress, nbrOfBlocks, buffer, mFlag, mUid);
        }

        public byte WriteMultipleBlock(byte blockAddress, byte nbrOfBlocks, byte[] buffer, byte flag, byte[] uid)
        {
            string MethodName = "WriteMultipleBlock";

            if (buffer == null)
            {
                throw new STException(MethodName, STExceptionCode.BAD_PARAMETER);
            }

            int offset = GetIso15693HeaderSize(flag);
            // The frame is the header, address, count and data. The length of buffer is not
            // compared with nbrOfBlocks or the block size.
            byte[] uFrame = new byte[offset + 2 + buffer.Length];

            uFrame[0] = flag;
            uFrame[1] = ISO15693_CMD_WRITE_MULTIPLE_BLOCK;

            if (UidNeeded(flag))
            {
                AddUidToFrame(uFrame, 2, uid);
            }

            uFrame[offset] = blockAddress;
            uFrame[offset + 1] = nbrOfBlocks;
            Array.Copy(buffer, 0, uFrame, offset + 2, buffer.Length);

            return Transceive("writeMultipleBlock", uFrame)[0];
        }

        public byte Select()
        {
            return Select(mFlag, mUid);
        }

        public byte Select(byte flag, byte[] uid)
        {
            // Like StayQuiet, this always carries the UID in a fixed 10-byte frame, whatever the
            // flag is.
            byte[] uFrame = new byte[10];

            uFrame[0] = flag;
            uFrame[1] = ISO15693_CMD_SELECT;
            AddUidToFrame(uFrame, 2, uid);

            return Transceive("select", uFrame)[0];
        }

        public byte ResetToReady()
        {
            return ResetToReady(mFlag, mUid);
        }

        public byte ResetToReady(byte flag, byte[] uid)
        {
            // No parameters follow the header, so the frame is exactly the header size. LockAFI,
            // LockDSFID and GetSystemInfo have the same header-only shape.
            byte[] uFrame = new byte[GetIso15693HeaderSize(flag)];

            uFrame[0] = flag;
            uFrame[1] = ISO15693_CMD_RESET_TO_READY;

            if (UidNeeded(flag))
            {
                AddUidToFrame(uFrame, 2, uid);
            }

            return Transceive("resetToReady", uFrame)[0];
        }

        public byte WriteAFI(byte value)
        {
            return WriteAFI(value, mFlag, mUid);
        }

        public byte WriteAFI(byte value, byte flag, byte[] uid)
        {
            int offset = GetIso15693HeaderSize(flag);

            // One value byte follows the header; WriteDSFID builds the same shape with its own
            // command code.
            byte[] uFrame = new byte[offset + 1];
            uFrame[0] = flag;
            uFrame[1] = ISO15693_CMD_WRITE_AFI;

            if (UidNeeded(flag))
            {
                AddUidToFrame(uFrame, 2, uid);
            }

            uFrame[offset] = value;

            return Transceive("writeAFI", uFrame)[0];
        }

        public byte LockAFI()
        {
            return LockAFI(mFlag, mUid);
        }

        public byte LockAFI(byte flag, byte[] uid)
        {
            byte[] uFrame = new byte[GetIso15693HeaderSize(flag)];

            uFrame[0] = flag;
            uFrame[1] = ISO15693_CMD_LOCK_AFI;

            if (UidNeeded(flag))
            {
                AddUidToFrame(uFrame, 2, uid);
            }

            return Transceive("lockAFI", uFrame)[0];
        }

        public byte WriteDSFID(byte value)
        {
            return WriteDSFID(value, mFlag, mUid);
        }

        public byte WriteDSFID(byte value, byte flag, byte[] uid)
        {
            int offset = GetIso15693HeaderSize(flag);

            byte[] uFrame = new byte[offset + 1];
            uFrame[0] = flag;
            uFrame[1] = ISO15693_CMD_WRITE_DSFID;

            if (UidNeeded(flag))
            {
                AddUidToFrame(uFrame, 2, uid);
            }

            uFrame[offset] = value;

            return Transceive("writeDSFID", uFrame)[0];
        }

        public byte LockDSFID()
        {
            return LockDSFID(mFlag, mUid);
        }

        public byte LockDSFID(byte flag, byte[] uid)
        {
            byte[] uFrame = new byte[GetIso15693HeaderSize(flag)];

            uFrame[0] = flag;
            uFrame[1] = ISO15693_CMD_LOCK_DSFID;

            if (UidNeeded(flag))
            {
                AddUidToFrame(uFrame, 2, uid);
            }

            return Transceive("lockDSFID", uFrame)[0];
        }

        public byte[] GetSystemInfo()
        {
            return GetSystemInfo(mFlag, mUid);
        }

        public byte[] GetSystemInfo(byte flag, byte[] uid)
        {
            byte[] uFrame = new byte[GetIso15693HeaderSize(flag)];

            uFrame[0] = flag;
            uFrame[1] = ISO15693_CMD_GET_SYSTEM_INFO;

            if (UidNeeded(flag))
            {
                AddUidToFrame(uFrame, 2, uid);
            }

            // The whole response is returned for the caller to parse.
            return Transceive("getSystemInfo", uFrame);
        }

        public byte[] GetMultipleBlockSecStatus(byte firstBlock, byte nbOfBlocks)
        {
            return GetMultipleBlockSecStatus(firstBlock, nbOfBlocks, mFlag, mUid);
        }

        public byte[] GetMultipleBlockSecStatus(byte firstBlock, byte nbOfBlocks, byte flag, byte[] uid)
        {
            int offset = GetIso15693HeaderSize(flag);
            // firstBlock and nbOfBlocks fill the two bytes after the header.
            byte[] uFrame = new byte[offset + 1 + 1];

            uFrame[0] = flag;
            uFrame[1] = ISO15693_CMD_GET_MULTIPLE_BLOCK_SEC_STATUS;

            if (UidNeeded(flag))
            {
                AddUidToFrame(uFrame, 2, uid);
            }

            uFrame[offset] = firstBlock;
            uFrame[offset + 1] = nbOfBlocks;

            return Transceive("getMultipleBlockSecStatus", uFrame);
        }

        public byte[] ExtendedReadSingleBlock(byte[] blockAddress)
        {
            return ExtendedReadSingleBlock(blockAddress, mFlag, mUid);
        }

        public byte[] ExtendedReadSingleBlock(byte[] blockAddress, byte flag, byte[] uid)
        {
            string MethodName = "ExtendedReadSingleBlock";

            // blockAddress must be exactly two bytes long. Anything else, including null, throws
            // BAD_PARAMETER before any radio exchange.
            if (blockAddress != null && blockAddress.Length == 2)
            {
                int offset = GetIso15693HeaderSize(flag);
                byte[] uFrame = new byte[offset + 2];

                uFrame[0] = flag;
                uFrame[1] = ISO15693_CMD_EXTENDED_READ_SINGLE_BLOCK;

                if (UidNeeded(flag))
                {
                    AddUidToFrame(uFrame, 2, uid);
                }

                // The two address bytes are swapped, with blockAddress[1] going first. Example:
                // {0x01, 0x02} goes out as 0x02, 0x01.
                uFrame[offset] = blockAddress[1];
                uFrame[offset + 1] = blockAddress[0];

                return Transceive("extendedReadSingleBlock", uFrame);
            }
            else
            {
                throw new STException(MethodName, STExceptionCode.BAD_PARAMETER);
            }
        }

        public byte ExtendedLockSingleBlock(byte[] blockAddress)
        {
            return ExtendedLockSingleBlock(blockAddress, mFlag, mUid);
        }

        public byte ExtendedLockSingleBlock(byte[] blockAddress, byte flag, byte[] uid)
        {
            string MethodName = "ExtendedLockSingleBlock";

            // Uses the same two-byte check and byte swap as ExtendedReadSingleBlock, but returns
            // only the first response byte.
            if (blockAddress != null && blockAddress.Length == 2)
            {
                int offset = GetIso15693HeaderSize(flag);
                byte[] uFrame = new byte[offset + 2];

                uFrame[0] = flag;
                uFrame[1] = ISO15693_CMD_EXTENDED_LOCK_SINGLE_BLOCK;

                if (UidNeeded(flag))
                {
                    AddUidToFrame(uFrame, 2, uid);
                }

                uFrame[offset] = blockAddress[1];
                uFrame[offset + 1] = blockAddress[0];

                return Transceive("extendedLockSingleBlock", uFrame)[0];
            }
            else
            {
                throw new STException(MethodName, STExceptionCode.BAD_PARAMETER);
            }
        }

        public byte ExtendedWriteSingleBlock(byte[] blockAddress, byte[] buffer)
        {
            return ExtendedWriteSingleBlock(blockAddress, buffer, mFlag, mUid);
        }

        public byte ExtendedWriteSingleBlock(byte[] blockAddress, byte[] buffer, byte flag, byte[] uid)
        {
            string MethodName = "ExtendedWriteSingleBlock";

            // Needs both a non-null buffer and a two-byte blockAddress. The data follow the
            // swapped address at offset + 2.
            if (buffer != null && blockAddress != null && blockAddress.Length == 2)
            {
                int offset = GetIso15693HeaderSize(flag);
                byte[] uFrame = new byte[offset + 2 + buffer.Length];

                uFrame[0] = flag;
                uFrame[1] = ISO15693_CMD_EXTENDED_WRITE_SINGLE_BLOCK;

                if (UidNeeded(flag))
                {
                    AddUidToFrame(uFrame, 2, uid);
                }

                uFrame[offset] = blockAddress[1];
                uFrame[offset + 1] = blockAddress[0];
                Array.Copy(buffer, 0, uFrame, offset + 2, buffer.Length);

                return Transceive("extendedWriteSingleBlock", uFrame)[0];
            }
            else
            {
                throw new STException(MethodName, STExceptionCode.BAD_PARAMETER);
            }
        }

        public byte[] ExtendedReadMultipleBlock(byte[] blockAddress, byte[] nbrOfBlocks)
        {
            return ExtendedReadMultipleBlock(blockAddress, nbrOfBlocks, mFlag, mUid);
        }

        public byte[] ExtendedReadMultipleBlock(byte[] blockAddress, byte[] nbrOfBlocks, byte flag, byte[] uid)
        {
            string MethodName = "ExtendedReadMultipleBlock";

            // Address and count must each be exactly two bytes. If either check fails, the method
            // throws BAD_PARAMETER.
            if (blockAddress != null && blockAddress.Length == 2)
            {
                if (nbrOfBlocks != null && nbrOfBlocks.Length == 2)
                {
                    int offset = GetIso15693HeaderSize(flag);
                    byte[] uFrame = new byte[offset + blockAddress.Length + nbrOfBlocks.Length];

                    uFrame[0] = flag;
                    uFrame[1] = ISO15693_CMD_EXTENDED_READ_MULTIPLE_BLOCK;

                    if (UidNeeded(flag))
                    {
                        AddUidToFrame(uFrame, 2, uid);
                    }

                    // Each two-byte field is swapped on its own. Example: address {0x00, 0x10} and
                    // count {0x00, 0x03} go out as 0x10, 0x00, 0x03, 0x00.
                    uFrame[offset] = blockAddress[1];
                    uFrame[offset + 1] = blockAddress[0];
                    uFrame[offset + 2] = nbrOfBlocks[1];
                    uFrame[offset + 3] = nbrOfBlocks[0];

                    return Transceive("extendedReadMultipleBlock", uFrame);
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

        public byte ExtendedWriteMultipleBlock(byte[] blockAddress, byte[] nbrOfBlocks, byte[] buffer)
        {
            return ExtendedWriteMultipleBlock(blockAddress, nbrOfBlocks, buffer, mFlag, mUid);
        }

        public byte ExtendedWriteMultipleBlock(byte[] blockAddress, byte[] nbrOfBlocks, byte[] buffer, byte flag, byte[] uid)
        {
            string MethodName = "ExtendedWriteMultipleBlock";

            if (blockAddress != null && blockAddress.Length == 2)
            {
                if (nbrOfBlocks != null && nbrOfBlocks.Length == 2)
                {
                    int offset = GetIso15693HeaderSize(flag);
                    // The frame is the header plus 4 plus buffer.Length. The data start at offset
                    // + 4, after the swapped address and count.
                    byte[] uFrame = new byte[offset + blockAddress.Length + nbrOfBlocks.Length + buffer.Length];

                    uFrame[0] = flag;
                    uFrame[1] = ISO15693_CMD_EXTENDED_WRITE_MULTIPLE_BLOCK;

                    if (UidNeeded(flag))
                    {
                        AddUidToFrame(uFrame, 2, uid);
                    }

                    uFrame[offset] = blockAddress[1];
                    uFrame[offset + 1] = blockAddress[0];
                    uFrame[offset + 2] = nbrOfBlocks[1];
                    uFrame[offset + 3] = nbrOfBlocks[0];
                    Array.Copy(buffer, 0, uFrame, offset + 4, buffer.Length);

                    return Transceive("extendedWriteMultipleBlock", uFrame)[0];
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

        public byte[] ExtendedGetSystemInfo()
        {
            // Uses parameter byte 0x7F and goes through the cached overload below.
            return ExtendedGetSystemInfo((byte)0x7F);
        }

        /// <summary>
        /// First looks for a buffer stored in NfcCacheManager under this parameters, mFlag and mUid
        /// key. On a miss, it sends the command and stores the response, so later calls with the
        /// same key can return without a radio exchange. The three-argument overload bypasses this
        /// cache.
        /// </summary>
        public byte[] ExtendedGetSystemInfo(byte parameters)
	    {
	        byte[] buffer = NfcCacheManager.Current.CheckExtendedGetSystemInfo(parameters, mFlag, mUid);
	        
	        if (buffer == null)
	        {
	            buffer = ExtendedGetSystemInfo(parameters, mFlag, mUid);
	            NfcCacheManager.Current.SetExtendedGetSystemInfo(parameters, mFlag, mUid, buffer);
	        }
	        
	        return buffer;
	    }

        public byte[] ExtendedGetSystemInfo(byte parameters, byte flag, byte[] uid)
        {
            // Unlike every other command here, the parameter byte sits at index 2, before the UID.
            // The UID is therefore written from index 3, and the frame is one byte longer than the
            // header.
            byte[] uFrame = new byte[GetIso15693HeaderSize(flag) + 1];

            uFrame[0] = flag;
	        uFrame[1] = ISO15693_CMD_EXTENDED_GET_SYSTEM_INFO;
	        uFrame[2] = parameters;

            if (UidNeeded(flag))
	        {
	            AddUidToFrame(uFrame, 3, uid);
	        }

	        return Transceive("extendedGetSystemInfo", uFrame);
	    }

        public byte[] ExtendedGetMultipleBlockSecStatus(byte[] firstBlock, byte[] nbOfBlocks)
        {
            return ExtendedGetMultipleBlockSecStatus(firstBlock, nbOfBlocks, mFlag, mUid);
        }

        /// <summary>
        /// Applies the same validation and per-field byte swap as ExtendedReadMultipleBlock, this
        /// time to firstBlock and nbrOfBlocks.
        /// </summary>
        public byte[] ExtendedGetMultipleBlockSecStatus(byte[] firstBlock, byte[] nbrOfBlocks, byte flag, byte[] uid)
        {
            string MethodName = "ExtendedGetMultipleBlockSecStatus";

            if (firstBlock != null && firstBlock.Length == 2)
            {
                if (nbrOfBlocks != null && nbrOfBlocks.Length == 2)
                {
                    int offset = GetIso15693HeaderSize(flag);
                    byte[] uFrame = new byte[offset + 2 + 2];

                    uFrame[0] = flag;
                    uFrame[1] = ISO15693_CMD_EXTENDED_GET_MULTIPLE_BLOCK_SEC_STATUS;

                    if (UidNeeded(flag))
                    {
                        AddUidToFrame(uFrame, 2, uid);
                    }

                    uFrame[offset] = firstBlock[1];
                    uFrame[offset + 1] = firstBlock[0];
                    uFrame[offset + 2] = nbrOfBlocks[1];
                    uFrame[offset + 3] = nbrOfBlocks[0];

                    return Transceive("extendedGetMultipleBlockSecStatus", uFrame);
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
    }
}
