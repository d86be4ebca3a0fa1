/*
 * Reads and writes ISO 15693 tag memory in blocks or bytes, splitting each transfer into chunks
 * that fit the reader's receive and transmit limits and a per-tag multi-block limit. Byte-level
 * calls turn an address range into whole blocks and delegate to the block-level loops, which try
 * multi-block commands first and fall back to one-block commands. The first multi-block attempt's
 * outcome is kept in fields, so later calls on the same instance skip a command found unsupported.
 * Addresses above 0xFF switch to extended commands on the inner Iso15693Command, and each
 * ReadBlocks call clears and refills one shared MemoryStream whose length drives its progress.
 */
using MauiLibraryNfc.St25Sdk.Reader;
using MauiLibraryNfc.St25Sdk.Utils;

namespace MauiLibraryNfc.St25Sdk.Command;

/// <summary>
/// Builds every frame through an Iso15693Command that it creates itself and whose flag it keeps
/// equal to its own.
/// </summary>
internal class Type5MemoryCommand : Iso15693Protocol, Type5MemoryCommandInterface
{
    private Iso15693Command mIso15693Command;
    /// <summary>
    /// Cap on blocks per multi-block read; starts at 32 and is combined with the reader's receive
    /// limit in GetReadMultipleBlockMaxLengthInBlocks.
    /// </summary>
    private int mTagMaxReadMultipleBlockLength;
    /// <summary>
    /// Starts unknown; ReadBlocks sets it from the first multi-block attempt, and any state other
    /// than COMMAND_NOT_SUPPORTED still lets multi-block reads be tried.
    /// </summary>
    private CommandSupport isReadMultipleBlockSupported;
    /// <summary>
    /// Same three-state rule as the read flag, driven by WriteBlocks.
    /// </summary>
    private CommandSupport isWriteMultipleBlockSupported;
    /// <summary>
    /// Largest chunk for one multi-block write; starts at 4, drops by one after each failed attempt
    /// while above 2, and the lowered value stays for later writes.
    /// </summary>
    private int mWriteMultipleBlocksMaxLength;
    /// <summary>
    /// Collects response payloads during ReadBlocks; its length divided by the block size counts
    /// the blocks read so far.
    /// </summary>
    private MemoryStream mByteArrayOutputStream;

    /// <summary>
    /// Defaults to flag 0x22 and 4 bytes per block; Init repeats the base arguments so the inner
    /// command gets the same settings.
    /// </summary>
    public Type5MemoryCommand(RFReaderInterface reader, byte[] uid) : base(reader, uid, (byte)0x22, 4)
    {
        Init(reader, uid, (byte)0x22, 4);
    }

    public Type5MemoryCommand(RFReaderInterface reader, byte[] uid, byte flag) : base(reader, uid, flag, 4)
    {
        Init(reader, uid, flag, 4);
    }

    public Type5MemoryCommand(RFReaderInterface reader, byte[] uid, int nbrOfBytesPerBlock) : base(reader, uid, (byte)0x22, nbrOfBytesPerBlock)
    {
        Init(reader, uid, (byte)0x22, nbrOfBytesPerBlock);
    }

    public Type5MemoryCommand(RFReaderInterface reader, byte[] uid, byte flag, int nbrOfBytesPerBlock) : base(reader, uid, flag, nbrOfBytesPerBlock)
    {
        Init(reader, uid, flag, nbrOfBytesPerBlock);
    }

    /// <summary>
    /// Every constructor runs this, because all reads and writes rely on these defaults and on the
    /// inner command built with the same reader, UID, flag and block size as the base.
    /// </summary>
    private void Init(RFReaderInterface reader, byte[] uid, byte flag, int nbrOfBytesPerBlock)
    {
        this.mTagMaxReadMultipleBlockLength = 32;
        this.isReadMultipleBlockSupported = CommandSupport.INFORMATION_NOT_AVAILABLE_YET;
        this.isWriteMultipleBlockSupported = CommandSupport.INFORMATION_NOT_AVAILABLE_YET;
        this.mWriteMultipleBlocksMaxLength = 4;
        this.mIso15693Command = new Iso15693Command(reader, uid, flag, nbrOfBytesPerBlock);
        this.mByteArrayOutputStream = new MemoryStream();
    }

    public override byte Flag
    {
        get => mFlag;
        // Updating the inner command as well keeps the frames it builds on the same flag as this
        // object's later calls.
        set
        {
            mFlag = value;
            mIso15693Command.Flag = value;
        }
    }

    /// <summary>
    /// The reader's receive limit can still lower the chunk below this value.
    /// </summary>
    public void SetTagMaxReadMultipleBlockLength(int tagMaxReadMultipleBlockLength)
    {
        mTagMaxReadMultipleBlockLength = tagMaxReadMultipleBlockLength;
    }

    public ReadBlockResult ReadBlocks(int firstBlockAddress, int sizeInBlocks)
    {
        return ReadBlocks(firstBlockAddress, sizeInBlocks, mFlag, mUid!);
    }

    /// <summary>
    /// Returns sizeInBlocks blocks from firstBlockAddress; when sizeInBlocks is 0 or negative the
    /// loop reads nothing and CMD_FAILED is thrown.
    /// </summary>
    public ReadBlockResult ReadBlocks(int firstBlockAddress, int sizeInBlocks, byte flag, byte[] uid)
    {
        String TAG = "ReadBlocks";
        int nbOfReadBlocks = 0;
        int blockSize = mNbrOfBytesPerBlock;
        // Bit 0x40 makes each block arrive with one security status byte in front, so each block
        // takes one more byte in the stream; 4-byte blocks take 5.
        if ((flag & 0x40) == 0x40)
        {
            blockSize++;
        }

        int READ_MULTIPLE_BLOCK_MAX_LENGTH_in_blocks = GetReadMultipleBlockMaxLengthInBlocks(blockSize);

        // Clears data from an earlier call, since progress below is counted from this stream's
        // length.
        mByteArrayOutputStream!.SetLength(0);

        int modulo;
        bool readWithChunk;
        int nbBlocks, offset;
        byte[] readArray;

        while (nbOfReadBlocks < sizeInBlocks)
        {
            readWithChunk = false;
            offset = firstBlockAddress + nbOfReadBlocks;
            modulo = sizeInBlocks - nbOfReadBlocks;
            nbBlocks = 1;

            // A multi-block read is tried while support is unknown or confirmed and more than one
            // block remains; a single remaining block always goes through ReadSingleBlock.
            if (IsReadMultipleBlockSupported() && modulo > 1)
            {
                try
                {
                    // Example: a 32-block limit with 70 blocks left gives chunks of 32, 32 and 6.
                    nbBlocks = Math.Min(READ_MULTIPLE_BLOCK_MAX_LENGTH_in_blocks, modulo);
                    readArray = ReadMultipleBlock(offset, nbBlocks, flag, uid);
                    if (readArray != null)
                    {
                        // Skips the leading response byte, keeping only block bytes, with their
                        // status bytes when 0x40 is set.
                        AppendDataToByteArrayOutputStream(readArray, 1, readArray.Length - 1);
                    }

                    readWithChunk = true;
                    if (isReadMultipleBlockSupported == CommandSupport.INFORMATION_NOT_AVAILABLE_YET)
                    {
                        isReadMultipleBlockSupported = CommandSupport.COMMAND_SUPPORTED;
                    }
                }
                catch (STException e)
                {
                    // Any STException sends this chunk to single-block reads below.
                    // ReadMultipleBlock also raises CMD_FAILED for a response of the wrong length,
                    // so on a first attempt that case marks multi-block reads unsupported too.
                    readWithChunk = false;
                    // if error code is CMD_FAILED, the command was failed because command not supported, block not available,
                    // incertain error from TAG.
                    // but if error code is a bad parameter from STM32WB chip, we try to read with other way that use compatible command.
                    if (e.Error == STExceptionCode.ISO15693_CMD_NOT_SUPPORTED || e.Error == STExceptionCode.CMD_FAILED)
                    {
                        if (isReadMultipleBlockSupported == CommandSupport.INFORMATION_NOT_AVAILABLE_YET)
                        {
                            isReadMultipleBlockSupported = CommandSupport.COMMAND_NOT_SUPPORTED;
                        }
                    }
                }
            }

            if (!readWithChunk)
            {
                // Reads the same nbBlocks chunk one block at a time; a failure there throws with
                // the bytes gathered so far.
                ReadSingleBlocks(offset, nbBlocks, flag, uid);
            }

            // Recomputed from the bytes actually stored rather than incremented, so the loop
            // advances by what was appended.
            nbOfReadBlocks = (int)(mByteArrayOutputStream!.Length / blockSize);
        }

        if (nbOfReadBlocks == 0)
        {
            throw new STException(TAG, STExceptionCode.CMD_FAILED);
        }

        // Data is sized from the blocks read and the plain block size, without status bytes.
        ReadBlockResult resultOfRead = new ReadBlockResult(nbOfReadBlocks, mNbrOfBytesPerBlock);

        byte[] readBytesFromOutputStream = mByteArrayOutputStream!.ToArray();
        if ((flag & 0x40) == 0x40)
        {
            // With 4-byte blocks, block i's status is at i*5 and its data at i*5+1 to i*5+4,
            // copied into Data at i*4.
            for (int i = 0; i < nbOfReadBlocks; ++i)
            {
                resultOfRead.BlockSecurityStatus[i] = readBytesFromOutputStream[i * blockSize];
                Array.Copy(readBytesFromOutputStream, i * blockSize + 1, resultOfRead.Data!, i * mNbrOfBytesPerBlock,
                    mNbrOfBytesPerBlock);
            }
        }
        else
        {
            Array.Copy(readBytesFromOutputStream, 0, resultOfRead.Data!, 0, resultOfRead.Data!.Length);
        }

        return resultOfRead;
    }

    private void AppendDataToByteArrayOutputStream(byte[] data, int offset, int length)
    {
        if (mByteArrayOutputStream != null && data != null)
        {
            mByteArrayOutputStream.Write(data, offset, length);
        }
    }

    /// <summary>
    /// Attaches the stream's current contents to the exception so callers can recover the blocks
    /// read before the failure.
    /// </summary>
    private void RaiseExceptionWithIncompleteData(STExceptionCode errorCode)
    {
        string TAG = "RaiseExceptionWithIncompleteData";
        byte[]? buffer = null;
        if (mByteArrayOutputStream != null)
        {
            buffer = mByteArrayOutputStream.ToArray();
        }

        throw new STException(TAG, errorCode, buffer);
    }

    /// <summary>
    /// Receive limit minus 3 bytes, divided by blockSize, capped by the tag limit; a 256-byte limit
    /// with 4-byte blocks gives 253/4 = 63, capped to 32.
    /// </summary>
    private int GetReadMultipleBlockMaxLengthInBlocks(int blockSize)
    {
        return Math.Min(
            (mReaderInterface!.GetMaxReceiveLengthInBytes() - 3) / blockSize,
            mTagMaxReadMultipleBlockLength);
    }

    public void WriteBlocks(int firstBlockAddress, byte[] data)
    {
        WriteBlocks(firstBlockAddress, data, mFlag, mUid!);
    }

    /// <summary>
    /// Rounds data up to whole blocks and pads with 0xFF; 10 bytes with 4-byte blocks become 3
    /// blocks whose last two bytes are 0xFF.
    /// </summary>
    public void WriteBlocks(int firstBlockAddress, byte[] data, byte flag, byte[] uid)
    {
        String TAG = "WriteBlocks";

        int nbOfWrittenBlocks = 0;

        int nbOfBlocksToUpdate = Helper.DivisionRoundedUp(data.Length, mNbrOfBytesPerBlock);
        byte[] fullBytesArray = new byte[nbOfBlocksToUpdate * mNbrOfBytesPerBlock];
        Helper.ArraysFill(fullBytesArray, 0xFF);
        Array.Copy(data, 0, fullBytesArray, 0, data.Length);

        while (nbOfWrittenBlocks < nbOfBlocksToUpdate)
        {
            bool writeWithChunk = false;
            int offset = firstBlockAddress + nbOfWrittenBlocks;
            byte[]? dataToWrite;
            int modulo = nbOfBlocksToUpdate - nbOfWrittenBlocks;
            int nbBlocks = 1;

            if (IsWriteMultipleBlockSupported() && modulo > 1)
            {
                try
                {
                    // Example: a 64-byte transmit limit with 4-byte blocks gives 16 blocks; with
                    // bit 0x20 set, 8 bytes (2 blocks) are set aside for the UID carried in the
                    // frame, and the result is then capped by the remaining blocks and
                    // mWriteMultipleBlocksMaxLength.
                    nbBlocks = mReaderInterface!.GetMaxTransmitLengthInBytes() / mNbrOfBytesPerBlock;
                    if ((flag & 0x20) == 0x20)
                    {
                        nbBlocks -= 8 / mNbrOfBytesPerBlock;
                        if (nbBlocks <= 0)
                        {
                            nbBlocks = 1;
                            // Thrown so that a transmit limit too small for one block goes through
                            // the same catch as a failed command.
                            throw new STException(TAG, STExceptionCode.RFREADER_FAILURE);
                        }
                    }

                    nbBlocks = Math.Min(nbBlocks, modulo);
                    nbBlocks = Math.Min(nbBlocks, mWriteMultipleBlocksMaxLength);

                    dataToWrite = new byte[nbBlocks * mNbrOfBytesPerBlock];
                    Array.Copy(fullBytesArray, nbOfWrittenBlocks * mNbrOfBytesPerBlock, dataToWrite, 0,
                        dataToWrite.Length);

                    WriteMultipleBlock(offset, nbBlocks, dataToWrite, flag, uid);
                    nbOfWrittenBlocks += nbBlocks;
                    writeWithChunk = true;
                    if (isWriteMultipleBlockSupported == CommandSupport.INFORMATION_NOT_AVAILABLE_YET)
                    {
                        isWriteMultipleBlockSupported = CommandSupport.COMMAND_SUPPORTED;
                    }
                }
                catch (STException e)
                {
                    writeWithChunk = false;

                    // if error code is CMD_FAILED, the command was failed because command not supported, block not available,
                    // incertain error from TAG.
                    // but if error code is a bad parameter from STM32WB chip, we try to write with other way that use compatible command.
                    if (mWriteMultipleBlocksMaxLength <= 2)
                    {
                        if (e.Error == STExceptionCode.ISO15693_CMD_NOT_SUPPORTED ||
                            e.Error == STExceptionCode.CMD_FAILED)
                        {
                            if (isWriteMultipleBlockSupported == CommandSupport.INFORMATION_NOT_AVAILABLE_YET)
                            {
                                isWriteMultipleBlockSupported = CommandSupport.COMMAND_NOT_SUPPORTED;
                            }
                        }
                    }
                    else
                    {
                        // Above 2, a failure only lowers the limit and retries the same blocks;
                        // from the start value of 4, two failures occur before single-block writes
                        // are used.
                        mWriteMultipleBlocksMaxLength -= 1;
                        continue;
                    }
                }
            }

            // Writes nbBlocks blocks one at a time; nbBlocks is 1 unless a multi-block attempt
            // computed a chunk before failing.
            if (!writeWithChunk)
            {
                dataToWrite = new byte[nbBlocks * mNbrOfBytesPerBlock];
                Array.Copy(fullBytesArray, nbOfWrittenBlocks * mNbrOfBytesPerBlock, dataToWrite, 0,
                    dataToWrite.Length);

                WriteSingleBlocks(offset, nbBlocks, dataToWrite, flag, uid);
                nbOfWrittenBlocks += nbBlocks;
            }
        }
    }

    public byte[] ReadBytes(int byteAddress, int sizeInBytes)
    {
        return ReadBytes(byteAddress, sizeInBytes, mFlag, mUid!);
    }

    /// <summary>
    /// Example: byteAddress 6 and sizeInBytes 5 with 4-byte blocks give first block 1, offset 2 and
    /// last block 10/4 = 2, so 2 blocks are read and bytes 2 to 6 of their 8 are returned.
    /// </summary>
    public byte[] ReadBytes(int byteAddress, int sizeInBytes, byte flag, byte[] uid)
    {
        string TAG = "ReadBytes";

        int blockSize = mNbrOfBytesPerBlock;

        if (byteAddress < 0 || sizeInBytes <= 0)
        {
            throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
        }

        int firstBlockToRead = byteAddress / mNbrOfBytesPerBlock;
        int byteOffsetInBlock = byteAddress % mNbrOfBytesPerBlock;
        int nbOfBlocksToRead = ((byteAddress + sizeInBytes - 1) / mNbrOfBytesPerBlock) - firstBlockToRead + 1;

        ReadBlockResult result;
        result = ReadBlocks(firstBlockToRead, nbOfBlocksToRead, flag, uid);

        if (result != null && result.Data != null)
        {
            // A result whose length doesn't match the requested blocks throws CMD_FAILED with that
            // partial data attached.
            if (result.Data.Length == (nbOfBlocksToRead * blockSize))
            {
                byte[] data = new byte[sizeInBytes];
                Array.Copy(result.Data, byteOffsetInBlock, data, 0, data.Length);
                return data;
            }
        }
        else
        {
            throw new STException(TAG, STExceptionCode.CMD_FAILED);
        }


        throw new STException(TAG, STExceptionCode.CMD_FAILED, result!.Data);
    }

    public void WriteBytes(int byteAddress, byte[] data)
    {
        WriteBytes(byteAddress, data, mFlag, mUid!);
    }

    /// <summary>
    /// Read-modify-write: partial first and last blocks are read from the tag, so the bytes around
    /// the range are written back unchanged. With byteAddress 6, 3 bytes and 4-byte blocks, blocks
    /// 1 and 2 are read, data lands at offsets 2 to 4 of the 8-byte buffer, and both blocks are
    /// rewritten.
    /// </summary>
    public void WriteBytes(int byteAddress, byte[] data, byte flag, byte[] uid)
    {
        String TAG = "WriteBytes";

        int dataLength = data.Length;

        if (byteAddress < 0)
        {
            throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
        }

        int firstBlockToWrite = byteAddress / mNbrOfBytesPerBlock;
        int byteOffsetInBlock = byteAddress % mNbrOfBytesPerBlock;
        int lastByteAddress = byteAddress + dataLength - 1;
        int lastBlockToWrite = lastByteAddress / mNbrOfBytesPerBlock;
        // One-based position of the last byte in its block; it equals the block size when the
        // range ends on a block boundary, and then the last block isn't read.
        int lastByteOffsetInBlock = 1 + lastByteAddress % mNbrOfBytesPerBlock;
        byte[] bytesToValidate = new byte[(lastBlockToWrite - firstBlockToWrite + 1) * mNbrOfBytesPerBlock];
        Helper.ArraysFill(bytesToValidate, 0xFF);

        // PREPARE BYTES ARRAY TO VALIDATE
        if (byteOffsetInBlock != 0)
        {
            // add firstBlock in the array
            Array.Copy(ReadBlocks(firstBlockToWrite, 1, flag, uid).Data!, 0, bytesToValidate, 0,
                mNbrOfBytesPerBlock);
        }

        if (lastByteOffsetInBlock != mNbrOfBytesPerBlock)
        {
            // add lastBlock in the array
            Array.Copy(ReadBlocks(lastBlockToWrite, 1, flag, uid).Data!, 0, bytesToValidate,
                bytesToValidate.Length - mNbrOfBytesPerBlock,
                mNbrOfBytesPerBlock);
        }

        Array.Copy(data, 0, bytesToValidate, byteOffsetInBlock, data.Length);
        WriteBlocks(firstBlockToWrite, bytesToValidate, flag, uid);
    }

    /// <summary>
    /// The first failing block stops the loop through RaiseExceptionWithIncompleteData, which keeps
    /// the original error code.
    /// </summary>
    private void ReadSingleBlocks(int blockOffset, int nbrOfBlocks, byte flag, byte[] uid)
    {
        for (int i = 0; i < nbrOfBlocks; i++)
        {
            int blockIndex = blockOffset + i;
            try
            {
                byte[] dataRead = ReadSingleBlock(blockIndex, flag, uid);
                if (dataRead != null)
                {
                    AppendDataToByteArrayOutputStream(dataRead, 1, dataRead.Length - 1);
                }
            }
            catch (STException e)
            {
                RaiseExceptionWithIncompleteData(e.Error);
            }
        }
    }

    /// <summary>
    /// Slices buffer into block-sized pieces written in order; an exception stops the loop and
    /// leaves earlier blocks written.
    /// </summary>
    private void WriteSingleBlocks(int blockOffset, int nbrOfBlocks, byte[] buffer, byte flag, byte[] uid)
    {
        for (int i = 0; i < nbrOfBlocks; i++)
        {
            int blockIndex = blockOffset + i;
            byte[] dataToWrite = new byte[mNbrOfBytesPerBlock];
            Array.Copy(buffer, i * mNbrOfBytesPerBlock, dataToWrite, 0, mNbrOfBytesPerBlock);
            WriteSingleBlock(blockIndex, dataToWrite, flag, uid);
        }
    }

    /// <summary>
    /// Blocks 0 to 0xFF use the one-byte standard command and 0x100 to 0xFFFF the extended command
    /// with a two-byte address (block 300, for instance). The response is returned with its leading
    /// byte.
    /// </summary>
    public byte[] ReadSingleBlock(int blockOffset, byte flag, byte[] uid)
    {
        string TAG = "ReadSingleBlock";

        byte[] response;

        if (blockOffset < 0 || blockOffset > 0xFFFF)
        {
            throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
        }

        if (blockOffset > 0xFF)
        {
            response = mIso15693Command.ExtendedReadSingleBlock(Helper.ConvertIntTo2BytesHexaFormat(blockOffset), flag,
                uid);
        }
        else
        {
            byte blockAddress = (byte)blockOffset;
            response = mIso15693Command.ReadSingleBlock(blockAddress, flag, uid);
        }

        return response;
    }

    /// <summary>
    /// The count goes into the frame as nbrOfBlocks minus one, so 4 blocks are sent as 3.
    /// </summary>
    private byte[] ReadMultipleBlock(int blockOffset, int nbrOfBlocks, byte flag, byte[] uid)
    {
        string TAG = "ReadMultipleBlock";

        if (nbrOfBlocks <= 0 || blockOffset < 0)
        {
            throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
        }

        int expectedLength;
        if ((flag & 0x40) == 0x40)
        {
            // One leading byte plus block bytes: 4 blocks of 4 bytes expect 17, or 21 when 0x40
            // adds a status byte per block.
            expectedLength = (nbrOfBlocks * (mNbrOfBytesPerBlock + 1)) + 1;
        }
        else
        {
            expectedLength = (nbrOfBlocks * mNbrOfBytesPerBlock) + 1;
        }

        byte[] response;
        // Standard or Extended command has to be chose
        if ((blockOffset + nbrOfBlocks) > 0xFF)
        {
            // Extended frame coding required
            if ((blockOffset + nbrOfBlocks) > 0xFFFF)
            {
                throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
            }

            // The choice rests on offset plus count, so offset 250 with 10 blocks (260) uses
            // extended coding although the start fits in one byte.
            response = mIso15693Command.ExtendedReadMultipleBlock(Helper.ConvertIntTo2BytesHexaFormat(blockOffset),
                Helper.ConvertIntTo2BytesHexaFormat(nbrOfBlocks - 1), flag, uid);
        }
        else
        {
            if ((blockOffset + nbrOfBlocks) > 0xFF)
            {
                throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
            }

            byte blockAddress = (byte)blockOffset;
            byte numberOfBlock = (byte)(nbrOfBlocks - 1);
            response = mIso15693Command.ReadMultipleBlock(blockAddress, numberOfBlock, flag, uid);
        }

        if (response != null)
        {
            // A response of any other length is rejected with CMD_FAILED and attached to the
            // exception.
            if (response.Length == expectedLength)
            {
                return response;
            }
        }

        throw new STException(TAG, STExceptionCode.CMD_FAILED, response);
    }

    /// <summary>
    /// Same standard or extended split as ReadSingleBlock; returns the response byte from the inner
    /// command.
    /// </summary>
    public byte WriteSingleBlock(int blockOffset, byte[] buffer, byte flag, byte[] uid)
    {
        string TAG = "WriteSingleBlock";
        byte response;

        if (blockOffset < 0 || blockOffset > 0xFFFF)
        {
            throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
        }

        if (blockOffset > 0xFF)
        {
            // Extended frame coding required
            if (blockOffset > 0xFFFF)
            {
                throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
            }

            response = mIso15693Command.ExtendedWriteSingleBlock(Helper.ConvertIntTo2BytesHexaFormat(blockOffset),
                buffer, flag, uid);
        }
        else
        {
            // Standard frame coding required
            if (blockOffset > 0xFF)
            {
                throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
            }

            byte blockAddress = (byte)blockOffset;
            response = mIso15693Command.WriteSingleBlock(blockAddress, buffer, flag, uid);
        }

        return response;
    }

    /// <summary>
    /// Same range rules and count-minus-one encoding as ReadMultipleBlock; no response length is
    /// checked here.
    /// </summary>
    private byte WriteMultipleBlock(int blockOffset, int nbrOfBlocks, byte[] buffer, byte flag, byte[] uid)
    {
        string TAG = "WriteMultipleBlock";

        if (nbrOfBlocks <= 0 || blockOffset < 0)
        {
            throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
        }

        byte response;

        // Standard or Extended command has to be chose
        if ((blockOffset + nbrOfBlocks) > 0xFF)
        {
            // Extended frame coding required
            if ((blockOffset + nbrOfBlocks) > 0xFFFF)
            {
                throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
            }

            response = mIso15693Command.ExtendedWriteMultipleBlock(Helper.ConvertIntTo2BytesHexaFormat(blockOffset),
                Helper.ConvertIntTo2BytesHexaFormat(nbrOfBlocks - 1), buffer, flag, uid);
        }
        else
        {
            // Standard frame coding required
            if ((blockOffset + nbrOfBlocks) > 0xFF)
            {
                throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
            }

            byte blockAddress = (byte)blockOffset;
            byte numberOfBlock = (byte)(nbrOfBlocks - 1);
            response = mIso15693Command.WriteMultipleBlock(blockAddress, numberOfBlock, buffer, flag, uid);
        }

        return response;
    }

    /// <summary>
    /// Unknown counts as supported, so the first read tries a multi-block command to learn the
    /// answer.
    /// </summary>
    private bool IsReadMultipleBlockSupported()
    {
        return !(isReadMultipleBlockSupported == CommandSupport.COMMAND_NOT_SUPPORTED);
    }

    /// <summary>
    /// Fixes the state without probing; with false, ReadBlocks reads only one block at a time.
    /// </summary>
    public void SetIsReadMultipleBlockSupported(bool isReadMultipleBlockSupported)
    {
        if (isReadMultipleBlockSupported)
            this.isReadMultipleBlockSupported = CommandSupport.COMMAND_SUPPORTED;
        else
            this.isReadMultipleBlockSupported = CommandSupport.COMMAND_NOT_SUPPORTED;
    }

    private bool IsWriteMultipleBlockSupported()
    {
        return !(isWriteMultipleBlockSupported == CommandSupport.COMMAND_NOT_SUPPORTED);
    }

    /// <summary>
    /// Fixes the write state the same way, bypassing the probing in WriteBlocks.
    /// </summary>
    public void SetIsWriteMultipleBlockSupported(bool isWriteMultipleBlockSupported)
    {
        if (isWriteMultipleBlockSupported)
            this.isWriteMultipleBlockSupported = CommandSupport.COMMAND_SUPPORTED;
        else
            this.isWriteMultipleBlockSupported = CommandSupport.COMMAND_NOT_SUPPORTED;
    }
}
