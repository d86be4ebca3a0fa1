/*
 * Builds raw request frames for block and tag commands that take two-byte block addresses, and
 * sends each one through Transceive. Each frame starts with the flag byte and a command code; when
 * UidNeeded reports that the flag calls for it, the UID is written from index 2, or from index 3
 * in the custom commands that carry an extra 0x02 byte. Overloads without flag and UID use the
 * object's Flag and Uid. Two-byte arguments hold the high byte at index 0 and go into the frame
 * low byte first.
 */
using MauiLibraryNfc.St25Sdk.Reader;

namespace MauiLibraryNfc.St25Sdk.Command;

internal class VicinityCommand : Iso15693Protocol, VicinityCommandInterface
{
    /// <summary>
    /// Without explicit values, the flag defaults to 0x2A and the block size to 4 bytes.
    /// </summary>
    public VicinityCommand(RFReaderInterface reader, byte[] uid)
        : base(reader, uid, (byte)0x2A, 4)
    {
    }

    public VicinityCommand(RFReaderInterface reader, byte[] uid, byte flag)
        : base(reader, uid, flag, 4)
    {
    }

    public VicinityCommand(RFReaderInterface reader, byte[] uid, int nbrOfBytesPerBlock)
        : base(reader, uid, (byte)0x2A, nbrOfBytesPerBlock)
    {
    }

    public VicinityCommand(RFReaderInterface reader, byte[] uid, byte flag, int nbrOfBytesPerBlock)
        : base(reader, uid, flag, nbrOfBytesPerBlock)
    {
    }

    public byte[] ReadSingleBlock(byte[] blockAddress)
    {
        return ReadSingleBlock(blockAddress, Flag, Uid!);
    }

    /// <summary>
    /// The address follows the header at requestLength; blockAddress {0x01, 0x2C} is sent as 0x2C
    /// then 0x01. Throws BAD_PARAMETER unless the address has exactly 2 bytes.
    /// </summary>
    public byte[] ReadSingleBlock(byte[] blockAddress, byte flag, byte[] uid)
    {
        string TAG = "ReadSingleBlock";

        if (blockAddress == null || blockAddress.Length != 2)
        {
            throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
        }

        int requestLength = GetIso15693HeaderSize(flag);
        byte[] request = new byte[requestLength + 2];
        request[0] = flag;
        request[1] = 0x20;
        request[requestLength] = blockAddress[1];
        request[requestLength + 1] = blockAddress[0];

        if (UidNeeded(flag))
        {
            AddUidToFrame(request, 2, uid);
        }

        return Transceive("readSingleBlockVicinity", request);
    }

    public byte WriteSingleBlock(byte[] blockAddress, byte[] buffer)
    {
        return WriteSingleBlock(blockAddress, buffer, Flag, Uid!);
    }

    /// <summary>
    /// Block data follows the address, and only the first byte of the response is returned.
    /// </summary>
    public byte WriteSingleBlock(byte[] blockAddress, byte[] buffer, byte flag, byte[] uid)
    {
        string TAG = "WriteSingleBlock";

        if (buffer == null || blockAddress == null || blockAddress.Length != 2)
        {
            throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
        }

        int requestLength = GetIso15693HeaderSize(flag);
        byte[] request = new byte[requestLength + 2 + buffer.Length];
        request[0] = flag;
        request[1] = 0x21;
        request[requestLength] = blockAddress[1];
        request[requestLength + 1] = blockAddress[0];

        if (UidNeeded(flag))
        {
            AddUidToFrame(request, 2, uid);
        }

        Array.Copy(buffer, 0, request, requestLength + 2, buffer.Length);
        return Transceive("writeSingleBlockVicinity", request)[0];
    }

    public byte[] ReadMultipleBlock(byte[] blockAddress, byte nbrOfBlocks)
    {
        return ReadMultipleBlock(blockAddress, nbrOfBlocks, Flag, Uid!);
    }

    /// <summary>
    /// nbrOfBlocks is copied into the frame unchanged after the address, so any count encoding is
    /// up to the caller.
    /// </summary>
    public byte[] ReadMultipleBlock(byte[] blockAddress, byte nbrOfBlocks, byte flag, byte[] uid)
    {
        string TAG = "ReadMultipleBlock";

        if (blockAddress == null || blockAddress.Length != 2)
        {
            throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
        }

        int requestLength = GetIso15693HeaderSize(flag);
        byte[] request = new byte[requestLength + 2 + 1];
        request[0] = flag;
        request[1] = 0x23;
        request[requestLength] = blockAddress[1];
        request[requestLength + 1] = blockAddress[0];
        request[requestLength + 2] = nbrOfBlocks;

        if (UidNeeded(flag))
        {
            AddUidToFrame(request, 2, uid);
        }

        return Transceive("readMultipleBlockVicinity", request);
    }

    public byte[] GetSystemInfo()
    {
        return GetSystemInfo(Flag, Uid!);
    }

    /// <summary>
    /// The frame holds only the header: flag, command code and, when needed, the UID.
    /// </summary>
    public byte[] GetSystemInfo(byte flag, byte[] uid)
    {
        int requestLength = GetIso15693HeaderSize(flag);
        byte[] request = new byte[requestLength];
        request[0] = flag;
        request[1] = 0x2B;

        if (UidNeeded(flag))
        {
            AddUidToFrame(request, 2, uid);
        }

        return Transceive("getSystemInfoVicinity", request);
    }

    public byte LockSector(byte[] blockAddress, byte securityStatus)
    {
        return LockSector(blockAddress, securityStatus, Flag, Uid!);
    }

    /// <summary>
    /// Custom header: 0x02 at index 2 pushes the UID to index 3, and the address and securityStatus
    /// follow at requestLength. Returns the first response byte.
    /// </summary>
    public byte LockSector(byte[] blockAddress, byte securityStatus, byte flag, byte[] uid)
    {
        string TAG = "LockSector";

        if (blockAddress == null || blockAddress.Length != 2)
        {
            throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
        }

        int requestLength = GetIso15693CustomHeaderSize(flag);
        byte[] request = new byte[requestLength + 2 + 1];
        request[0] = flag;
        request[1] = (byte)0xB2;
        request[2] = 0x02; // IC Reference on ST25DV

        if (UidNeeded(flag))
        {
            AddUidToFrame(request, 3, uid);
        }

        request[requestLength] = blockAddress[1];
        request[requestLength + 1] = blockAddress[0];
        request[requestLength + 2] = securityStatus;

        return Transceive("lockSectorVicinity", request)[0];
    }

    public byte[] GetMultipleBlockSecStatus(byte[] firstBlock, byte[] nbOfBlocks)
    {
        return GetMultipleBlockSecStatus(firstBlock, nbOfBlocks, Flag, Uid!);
    }

    /// <summary>
    /// Both the first block and the count are two-byte values, each written low byte first after
    /// the header.
    /// </summary>
    public byte[] GetMultipleBlockSecStatus(byte[] firstBlock, byte[] nbrOfBlocks, byte flag, byte[] uid)
    {
        string TAG = "GetMultipleBlockSecStatus";

        if (firstBlock == null || firstBlock.Length != 2)
        {
            throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
        }

        if (nbrOfBlocks == null || nbrOfBlocks.Length != 2)
        {
            throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
        }

        int requestLength = GetIso15693HeaderSize(flag);
        byte[] request = new byte[requestLength + 2 + 2];
        request[0] = flag;
        request[1] = 0x2C;

        if (UidNeeded(flag))
        {
            AddUidToFrame(request, 2, uid);
        }

        request[requestLength] = firstBlock[1];
        request[requestLength + 1] = firstBlock[0];
        request[requestLength + 2] = nbrOfBlocks[1];
        request[requestLength + 3] = nbrOfBlocks[0];

        return Transceive("getMultipleBlockSecStatusVicinity", request);
    }

    public byte[] FastReadSingleBlock(byte blockOffset)
    {
        // The one-byte offset is placed in element 1. Given the byte swap in the frame builder, it
        // goes out as the low address byte.
        byte[] blockAddress = { 0x00, blockOffset };
        return FastReadSingleBlock(blockAddress);
    }

    public byte[] FastReadSingleBlock(byte[] blockAddress)
    {
        return FastReadSingleBlock(blockAddress, Flag, Uid!);
    }

    /// <summary>
    /// Custom-header form of ReadSingleBlock: UID at index 3, address after the header.
    /// </summary>
    public byte[] FastReadSingleBlock(byte[] blockAddress, byte flag, byte[] uid)
    {
        string TAG = "FastReadSingleBlock";

        if (blockAddress == null || blockAddress.Length != 2)
        {
            throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
        }

        int requestLength = GetIso15693CustomHeaderSize(flag);
        byte[] request = new byte[requestLength + 2];
        request[0] = flag;
        request[1] = (byte)0xC0;
        request[2] = 0x02; // IC Reference on ST25DV

        if (UidNeeded(flag))
        {
            AddUidToFrame(request, 3, uid);
        }

        request[requestLength] = blockAddress[1];
        request[requestLength + 1] = blockAddress[0];

        return Transceive("fastReadSingleBlockVicinity", request);
    }

    public byte[] FastReadMultipleBlock(byte blockOffset, byte nbrOfBlocks)
    {
        // Same two-byte address form as the single-byte FastReadSingleBlock overload, with the
        // high byte set to zero.
        byte[] blockAddress = { 0x00, blockOffset };
        return FastReadMultipleBlock(blockAddress, nbrOfBlocks);
    }

    public byte[] FastReadMultipleBlock(byte[] blockAddress, byte nbrOfBlocks)
    {
        return FastReadMultipleBlock(blockAddress, nbrOfBlocks, Flag, Uid!);
    }

    /// <summary>
    /// Custom-header form of ReadMultipleBlock; the count byte follows the address unchanged.
    /// </summary>
    public byte[] FastReadMultipleBlock(byte[] blockAddress, byte nbrOfBlocks, byte flag, byte[] uid)
    {
        string TAG = "FastReadMultipleBlock";

        if (blockAddress == null || blockAddress.Length != 2)
        {
            throw new STException(TAG, STExceptionCode.BAD_PARAMETER);
        }

        int requestLength = GetIso15693CustomHeaderSize(flag);
        byte[] request = new byte[requestLength + 2 + 1];
        request[0] = flag;
        request[1] = (byte)0xC3;
        request[2] = 0x02; // IC Reference on ST25DV

        if (UidNeeded(flag))
        {
            AddUidToFrame(request, 3, uid);
        }

        request[requestLength] = blockAddress[1];
        request[requestLength + 1] = blockAddress[0];
        request[requestLength + 2] = nbrOfBlocks;

        return Transceive("fastReadMultipleBlockVicinity", request);
    }
}
