using System;
using System.Collections.Generic;
using System.Text;
using PrineraConsts;
using PrineraConsts.ClassesSender;

namespace JalroLio.ClassesSender;

/// <summary>
/// Event log requests. Framing as TareTableDevice: [len 2][time 4][0x82][cmd] ... [CRC].
/// Read count:  0xFA, data [0x00]                      reply 0xFA: [status][count u32]
/// Read block:  0xFA, data [0x01][start u32]           reply 0xFA: [status][N x 32-byte records]
/// Clear:       0xF2, data [password 8][serial u32]    reply 0xF2: [status]
/// The device chooses N. A record is LogsDeviceItem's layout: [0..3] seconds since 01.01.2014,
/// [4] command, [5] 0, [6..31] id/value pairs ending at 0xFF (or a version text for firmware).
/// </summary>
internal class LogsDevice : BaseSender
{
    internal const byte CMD_READ_LOGS = 0xFA;
    internal const byte CMD_CLEAR_LOGS = 0xF2;
    internal const int SIZE_RECORD = 32;

    internal string currentPass = "testtest";

    internal uint numberDevice;

    internal uint startPoint;

    internal bool IsLswl;

    private TypeOperationLogsDevice _typeOperation;

    internal LogsDevice()
    {
        _typeOperation = TypeOperationLogsDevice.ReadCountLogs;
    }

    internal LogsDevice(uint strPoint, bool isLswl)
    {
        startPoint = strPoint;
        IsLswl = isLswl;
        _typeOperation = TypeOperationLogsDevice.ReadBlockLogs;
    }

    internal LogsDevice(string currPass, uint numberDevice)
    {
        currentPass = currPass;
        this.numberDevice = numberDevice;
        _typeOperation = TypeOperationLogsDevice.ClearAllLogs;
    }

    public override byte[] WriteParam()
    {
        byte cmd;
        int len;
        if (_typeOperation == TypeOperationLogsDevice.ReadCountLogs)
        {
            // Header, selector and checksum.
            len = 10;
            cmd = CMD_READ_LOGS;
        }
        else if (_typeOperation == TypeOperationLogsDevice.ReadBlockLogs)
        {
            // Header, selector, 4-byte start index and checksum.
            len = 14;
            cmd = CMD_READ_LOGS;
        }
        else
        {
            // Header, 8-byte password, 4-byte serial and checksum.
            len = 21;
            cmd = CMD_CLEAR_LOGS;
        }
        byte[] buff = NewRequest(len, cmd);
        int offset = 8;

        if (_typeOperation == TypeOperationLogsDevice.ReadCountLogs)
        {
            buff[offset++] = 0;
        }
        else if (_typeOperation == TypeOperationLogsDevice.ReadBlockLogs)
        {
            buff[offset++] = 1;
            buff[offset++] = (byte)(startPoint & 0xFF);
            buff[offset++] = (byte)((startPoint >> 8) & 0xFF);
            buff[offset++] = (byte)((startPoint >> 16) & 0xFF);
            buff[offset++] = (byte)((startPoint >> 24) & 0xFF);
        }
        else
        {
            byte[] pass;
            try
            {
                pass = Encoding.UTF8.GetBytes(currentPass.PadRight(8, '\0'));
            }
            catch (Exception)
            {
                return null;
            }
            // As in TareTableDevice, the first 8 bytes of the password are sent, a shorter one
            // followed by zero bytes.
            for (int i = 0; i < 8; i++)
            {
                buff[offset++] = pass[i];
            }
            buff[offset++] = (byte)(numberDevice & 0xFF);
            buff[offset++] = (byte)((numberDevice >> 8) & 0xFF);
            buff[offset++] = (byte)((numberDevice >> 16) & 0xFF);
            buff[offset++] = (byte)((numberDevice >> 24) & 0xFF);
        }
        buff[offset] = PRINERAConfigConst.CRC_1wire(buff, 0, offset);
        return buff;
    }

    /// <summary>
    /// offset is the first payload byte (the status); len is the whole reply with its CRC.
    /// </summary>
    internal LogsDeviceResult parseLogs(List<byte> buff, int offset, byte cmdCode, int len)
    {
        LogsDeviceResult result = new()
        {
            modeReadWrite = cmdCode,
            eLoaderCmd = (ELoaderCmd)buff[offset]
        };

        if (result.eLoaderCmd == ELoaderCmd.lcOk)
        {
            if (cmdCode == CMD_CLEAR_LOGS)
            {
                result.TypeOperation = TypeOperationLogsDevice.ClearAllLogs;
            }
            else if (_typeOperation == TypeOperationLogsDevice.ReadCountLogs)
            {
                result.TypeOperation = TypeOperationLogsDevice.ReadCountLogs;
                result.countPoint = (uint)(buff[offset + 4] << 24) + (uint)(buff[offset + 3] << 16) + (uint)(buff[offset + 2] << 8) + (uint)buff[offset + 1];
            }
            else
            {
                result.TypeOperation = TypeOperationLogsDevice.ReadBlockLogs;
                result.startPoint = startPoint;
                offset++;
                List<LogsDeviceItem> items = new List<LogsDeviceItem>();
                // Whole records only, up to the CRC byte.
                while (offset + SIZE_RECORD <= len - 1)
                {
                    byte[] record = new byte[SIZE_RECORD];
                    buff.CopyTo(offset, record, 0, SIZE_RECORD);
                    items.Add(new LogsDeviceItem(record, IsLswl));
                    offset += SIZE_RECORD;
                }
                result.arrayLogsDeviceItem = items.ToArray();
            }
        }

        return result;
    }
}
