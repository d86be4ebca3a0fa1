using MauiLibraryNfc.St25Sdk.Ndef;
using MauiLibraryNfc.St25Sdk.Reader;

namespace MauiLibraryNfc.St25Sdk.Command;

/// <summary>
/// Reads and writes the NDEF message TLV (0x03, length, message, then the 0xFE terminator) that
/// starts at a block. The length takes one byte, or 0xFF and two bytes high first from 255 on.
/// </summary>
internal class NdefType5Command : Type5MemoryCommand
{
    private const byte NDEF_MESSAGE_TLV = 0x03;
    private const byte TERMINATOR_TLV = 0xFE;

    public NdefType5Command(RFReaderInterface reader, byte[] uid, int nbrOfBytesPerBlock) : base(reader, uid, nbrOfBytesPerBlock)
    {
    }

    /// <summary>
    /// Null when the TLV holds an empty message.
    /// </summary>
    public NDEFMsg ReadNdefMessage(int blockOffset, byte flag, byte[] uid)
    {
        string TAG = "ReadNdefMessage";
        int address = blockOffset * mNbrOfBytesPerBlock;
        byte[] header = ReadBytes(address, 4, flag, uid);
        if (header[0] != NDEF_MESSAGE_TLV)
        {
            throw new STException(TAG, STExceptionCode.INVALID_NDEF_DATA, header);
        }
        int headerLength = 2;
        int length = header[1];
        if (length == 0xFF)
        {
            headerLength = 4;
            length = (header[2] << 8) | header[3];
        }
        if (length == 0)
        {
            return null;
        }
        return new NDEFMsg(ReadBytes(address + headerLength, length, flag, uid));
    }

    public void WriteNdefMessage(int blockOffset, NDEFMsg msg, byte flag, byte[] uid)
    {
        byte[] message = msg.Serialize();
        MemoryStream tlv = new MemoryStream();
        tlv.WriteByte(NDEF_MESSAGE_TLV);
        if (message.Length < 0xFF)
        {
            tlv.WriteByte((byte)message.Length);
        }
        else
        {
            tlv.WriteByte(0xFF);
            tlv.WriteByte((byte)(message.Length >> 8));
            tlv.WriteByte((byte)message.Length);
        }
        tlv.Write(message, 0, message.Length);
        tlv.WriteByte(TERMINATOR_TLV);
        WriteBytes(blockOffset * mNbrOfBytesPerBlock, tlv.ToArray(), flag, uid);
    }
}
