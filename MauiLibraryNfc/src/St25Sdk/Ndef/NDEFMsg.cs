using MauiLibraryNfc.St25Sdk.Utils;

namespace MauiLibraryNfc.St25Sdk.Ndef;

/// <summary>
/// An NDEF message: its records in order, the first flagged MB and the last ME when serialised.
/// </summary>
public class NDEFMsg
{
    private readonly List<NDEFRecord> mRecords = new List<NDEFRecord>();

    public NDEFMsg()
    {
    }

    /// <summary>
    /// Parses the records of a serialised message, up to the one flagged ME.
    /// </summary>
    public NDEFMsg(byte[] buffer)
    {
        int offset = 0;
        while (offset < buffer.Length)
        {
            NDEFRecord record = new NDEFRecord(new MemoryStream(buffer, offset, buffer.Length - offset));
            int size = record.GetSize();
            mRecords.Add(NdefRecordFactory.GetNdefRecord(buffer.ArraysCopyOfRange(offset, offset + size)));
            offset += size;
            if (record.ME) break;
        }
    }

    public List<NDEFRecord> Records => mRecords;

    public void AddRecord(NDEFRecord record)
    {
        mRecords.Add(record);
    }

    /// <summary>
    /// Length of the serialised message.
    /// </summary>
    public int Length => Serialize().Length;

    public byte[] Serialize()
    {
        MemoryStream stream = new MemoryStream();
        for (int i = 0; i < mRecords.Count; i++)
        {
            mRecords[i].MB = i == 0;
            mRecords[i].ME = i == mRecords.Count - 1;
            byte[] record = mRecords[i].Serialize();
            stream.Write(record, 0, record.Length);
        }
        return stream.ToArray();
    }

    /// <summary>
    /// Independent copy, parsed back from the serialised bytes.
    /// </summary>
    public NDEFMsg Copy()
    {
        return new NDEFMsg(Serialize());
    }
}
