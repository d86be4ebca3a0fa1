using System;
using System.Collections.Generic;
using System.Text;
using PrineraConsts;
using PrineraConsts.ClassesSender;

namespace JalroLio.ClassesSender;

/// <summary>
/// Receiver tables. Framing as TareTableDevice: [len 2][time 4][0x82][cmd] ... [CRC].
/// Read commands 0x20 (LSWL), 0x22 (AMWL), 0x24 (markers), 0x64 (all devices seen);
/// write commands 0x21, 0x23, 0x25.
/// Count:  read cmd, no data                            reply: [status][count u16]
/// Read:   read cmd, data [index u16][count u8]         reply: [status][index u16][count u8][items]
/// Clear:  write cmd, no data                           reply: [status]
/// Write:  write cmd, data [index u16][count u8][items] reply: [status][count u16]
/// A write puts the items at index.. and the table ends after the last of them.
/// Sensor item (10 bytes): [address][serial u32][PIN 4 ASCII][status]; markers: MarkerItemsTableInReceiver.
/// </summary>
internal class DeviceItemsTableInReceiver : BaseSender
{
    internal const byte CMD_READ_ALL = 0x64;

    protected readonly byte _cmd;

    protected readonly int _indexPoint;

    protected readonly int _countPoints;

    protected readonly BaseItemInReceiver[] _points;

    protected TypeOperationReceiverTable _typeOperation;

    protected virtual int SizeItem => 10;

    /// <summary>
    /// A read command asks for the count, a write command clears the table.
    /// </summary>
    internal DeviceItemsTableInReceiver(byte cmd)
    {
        _cmd = cmd;
        if (IsWriteCmd(cmd))
            _typeOperation = TypeOperationReceiverTable.WriteClearPoints;
        else
            _typeOperation = cmd == CMD_READ_ALL ? TypeOperationReceiverTable.ReadCountAllPoints : TypeOperationReceiverTable.ReadCountPoints;
    }

    internal DeviceItemsTableInReceiver(byte cmd, int indexPoint, int countPoints)
    {
        _cmd = cmd;
        _indexPoint = indexPoint;
        _countPoints = countPoints;
        _typeOperation = cmd == CMD_READ_ALL ? TypeOperationReceiverTable.ReadAllBlockPoints : TypeOperationReceiverTable.ReadBlockPoints;
    }

    internal DeviceItemsTableInReceiver(byte cmd, DeviceItemInReceiver[] points) : this(cmd, (BaseItemInReceiver[])points)
    {
    }

    protected DeviceItemsTableInReceiver(byte cmd, BaseItemInReceiver[] points)
    {
        _cmd = cmd;
        _points = points;
        _indexPoint = points[0].Idx;
        _countPoints = points.Length;
        _typeOperation = TypeOperationReceiverTable.WriteBlockPoints;
    }

    private static bool IsWriteCmd(byte cmd) => cmd == 0x21 || cmd == 0x23 || cmd == 0x25;

    public override byte[] WriteParam()
    {
        int len = 9;
        if (_typeOperation == TypeOperationReceiverTable.ReadBlockPoints || _typeOperation == TypeOperationReceiverTable.ReadAllBlockPoints)
            len += 3;
        else if (_typeOperation == TypeOperationReceiverTable.WriteBlockPoints)
            len += 3 + _points.Length * SizeItem;

        byte[] buff = NewRequest(len, _cmd);
        int offset = 8;
        if (len > 9)
        {
            buff[offset++] = (byte)(_indexPoint & 0xFF);
            buff[offset++] = (byte)((_indexPoint >> 8) & 0xFF);
            buff[offset++] = (byte)_countPoints;
            if (_points != null)
            {
                foreach (var point in _points)
                {
                    WriteItem(buff, offset, point);
                    offset += SizeItem;
                }
            }
        }
        buff[offset] = PRINERAConfigConst.CRC_1wire(buff, 0, offset);
        return buff;
    }

    protected virtual void WriteItem(byte[] buff, int offset, BaseItemInReceiver point)
    {
        var item = (DeviceItemInReceiver)point;
        buff[offset] = item.Address;
        PutInt32(buff, offset + 1, item.SerialNumberNum);
        byte[] pin = Encoding.ASCII.GetBytes(item.Pin ?? "0000");
        Array.Copy(pin, 0, buff, offset + 5, Math.Min(4, pin.Length));
        buff[offset + 9] = item.Status;
    }

    protected virtual BaseItemInReceiver ReadItem(List<byte> buff, int offset, int number)
    {
        byte[] pin = buff.GetRange(offset + 5, 4).ToArray();
        return new DeviceItemInReceiver(number, buff[offset], GetInt32(buff, offset + 1), pin, buff[offset + 9]);
    }

    /// <summary>
    /// offset is the first payload byte (the status); len is the whole reply with its CRC.
    /// </summary>
    internal DeviceItemsTableInReceiverResult parsePoint(List<byte> buff, int offset, byte cmd, int len)
    {
        DeviceItemsTableInReceiverResult result = new()
        {
            eLoaderCmd = (ELoaderCmd)buff[offset]
        };
        if (result.eLoaderCmd != ELoaderCmd.lcOk)
            return result;

        result.TypeOperation = _typeOperation;
        switch (_typeOperation)
        {
            case TypeOperationReceiverTable.ReadCountPoints:
            case TypeOperationReceiverTable.ReadCountAllPoints:
            case TypeOperationReceiverTable.WriteBlockPoints:
                result.CountPoints = buff[offset + 1] + (buff[offset + 2] << 8);
                break;
            case TypeOperationReceiverTable.ReadBlockPoints:
            case TypeOperationReceiverTable.ReadAllBlockPoints:
                int index = buff[offset + 1] + (buff[offset + 2] << 8);
                int count = buff[offset + 3];
                offset += 4;
                List<BaseItemInReceiver> items = new List<BaseItemInReceiver>();
                // Whole items only, up to the CRC byte.
                for (int i = 0; i < count && offset + SizeItem <= len - 1; i++)
                {
                    items.Add(ReadItem(buff, offset, index + i));
                    offset += SizeItem;
                }
                result.Points = items.ToArray();
                result.CountPoints = result.Points.Length;
                break;
        }
        return result;
    }

    protected static void PutInt32(byte[] buff, int offset, int value)
    {
        buff[offset] = (byte)(value & 0xFF);
        buff[offset + 1] = (byte)((value >> 8) & 0xFF);
        buff[offset + 2] = (byte)((value >> 16) & 0xFF);
        buff[offset + 3] = (byte)((value >> 24) & 0xFF);
    }

    protected static int GetInt32(List<byte> buff, int offset)
    {
        return buff[offset] + (buff[offset + 1] << 8) + (buff[offset + 2] << 16) + (buff[offset + 3] << 24);
    }
}
