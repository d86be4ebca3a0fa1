/*
 * Encodes and decodes the 7-byte marker entries of a receiver table by overriding the base hooks
 * that write and read one item, with SizeItem giving each entry's width; everything else comes
 * from DeviceItemsTableInReceiver.
 */
using System.Collections.Generic;

namespace JalroLio.ClassesSender;

/// <summary>
/// Marker table of a receiver (0x24 read, 0x25 write), framed as DeviceItemsTableInReceiver.
/// Marker item (7 bytes): [serial or group u32][polling time u16, seconds][status].
/// </summary>
internal class MarkerItemsTableInReceiver : DeviceItemsTableInReceiver
{
    protected override int SizeItem => 7;

    internal MarkerItemsTableInReceiver(byte cmd) : base(cmd)
    {
    }

    internal MarkerItemsTableInReceiver(byte cmd, int indexPoint, int countPoints) : base(cmd, indexPoint, countPoints)
    {
    }

    internal MarkerItemsTableInReceiver(byte cmd, MarkerItemInReceiver[] points) : base(cmd, (BaseItemInReceiver[])points)
    {
    }

    /// <summary>
    /// Bytes 0..3 go through the base helper, then the polling time is written low byte first, so
    /// 300 seconds gives 0x2C, 0x01.
    /// </summary>
    protected override void WriteItem(byte[] buff, int offset, BaseItemInReceiver point)
    {
        // The cast throws if an item that is not a marker item reaches this table.
        var item = (MarkerItemInReceiver)point;
        PutInt32(buff, offset, item.SerialNumberOrGroupNum);
        buff[offset + 4] = (byte)(item.PollingTime & 0xFF);
        buff[offset + 5] = (byte)((item.PollingTime >> 8) & 0xFF);
        buff[offset + 6] = item.Status;
    }

    protected override BaseItemInReceiver ReadItem(List<byte> buff, int offset, int number)
    {
        // Rebuilds the polling time from the same two bytes, so 0x2C, 0x01 reads back as 300.
        return new MarkerItemInReceiver(number, GetInt32(buff, offset), buff[offset + 4] + (buff[offset + 5] << 8), buff[offset + 6]);
    }

    /// <summary>
    /// Exposes the base parser under this name.
    /// </summary>
    internal DeviceItemsTableInReceiverResult ParsePoint(List<byte> buff, int offset, byte cmd, int len)
    {
        return parsePoint(buff, offset, cmd, len);
    }
}
