/*
 * Builds request frames that read or write a device's tare table, and parses the device's replies.
 * The constructor used fixes the operation: no arguments reads the point count, a start index
 * reads one block, and the full argument set writes points. WriteParam lays out a two-byte length,
 * a four-byte timestamp, a fixed byte, a command byte, the operation's payload and a trailing CRC
 * byte. parsePoint then decodes the reply using the same operation and the startPoint kept from
 * the request, so one instance serves one request and its reply.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PrineraConsts;
using PrineraConsts.ClassesSender;

namespace JalroLio.ClassesSender;
internal class TareTableDevice : BaseSender
{
    /// <summary>
    /// Only the write constructor replaces this value, and only the write frame sends it.
    /// </summary>
    internal string currentPass = "testtest";

    internal uint countPoint;

    internal uint startPoint;

    internal TarePoint[] arrayPoint;

    internal bool IsLswl;

    private TypeOperationTareTableDevice _typeOperation;

    /// <summary>
    /// ORed into a point's number to flag the table's final point when IsLswl is set.
    /// </summary>
    private const byte MASK_LAST_IDX_TARE_TABLE = 0x80;

    /// <summary>
    /// Liters travel as fixed-point hundredths, so 12.34 L is sent as 1234.
    /// </summary>
    private const double LITERS_TO_UINT = 100;

    internal TareTableDevice()
    {
        _typeOperation = TypeOperationTareTableDevice.ReadCountPoints;
    }

    internal TareTableDevice(uint strPoint)
    {
        startPoint = strPoint;
        _typeOperation = TypeOperationTareTableDevice.ReadBlockPoints;
    }

    internal TareTableDevice(string currPass, TarePoint[] arrPoint,
        uint strPoint, uint cntPoint, bool isLswl)
    {
        startPoint = strPoint;
        countPoint = cntPoint;
        arrayPoint = arrPoint;
        currentPass = currPass;
        IsLswl = isLswl;
        _typeOperation = TypeOperationTareTableDevice.WriteBlockPoints;
    }

 

    public override byte[] WriteParam()
    {
        byte cmd;
        int len;
        if(_typeOperation == TypeOperationTareTableDevice.ReadCountPoints)
        {
            // Header of 8 bytes, one selector byte and the CRC give 10. A block read adds four
            // start-index bytes, giving 14. A write has 8 header bytes, 8 password bytes and the
            // CRC, plus 9 bytes per point; for example, countPoint 3 gives 17 + 27 = 44.
            len = 10;
            cmd = 0xF8;
               
        }
        else if(_typeOperation == TypeOperationTareTableDevice.ReadBlockPoints)
        {
            len = 14;
            cmd = 0xF8;

        }
        else
        {
            len = 17 + (int)countPoint*9;
            cmd = 0xF3;
        }
        byte[] buff = new byte[len];
        // Length is stored little-endian in two bytes.
        buff[0] = (byte)(len & 0xFF);
        buff[1] = (byte)(len>>8 & 0xFF);
        long temp_time = PRINERAConfigConst.GetTimeSpan();
        // Only the low 32 bits of the timestamp are sent, least significant byte first.
        buff[2] = (byte)(temp_time & 0xFF);
        buff[3] = (byte)((temp_time >> 8) & 0xFF);
        buff[4] = (byte)((temp_time >> 16) & 0xFF);
        buff[5] = (byte)((temp_time >> 24) & 0xFF);
        buff[6] = 130;
        buff[7] = cmd;
        int offset = 8;

        if(_typeOperation == TypeOperationTareTableDevice.ReadCountPoints)
        {
            // Selector 0 asks for the point count, and selector 1 asks for a block starting at
            // startPoint.
            buff[offset++] = 0; 
        }
        else if(_typeOperation == TypeOperationTareTableDevice.ReadBlockPoints)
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
                // A null password throws inside the try, so the method returns null instead of a
                // frame.
                pass = Encoding.UTF8.GetBytes(currentPass.PadRight(8, '\0'));
            }
            catch(Exception)
            {
                return null;
            }
            // Only the first 8 bytes of the encoded password are sent. A password that encodes to
            // fewer than 8 bytes is followed by zero bytes.
            buff[offset++] = pass[0];
            buff[offset++] = pass[1];
            buff[offset++] = pass[2];
            buff[offset++] = pass[3];
            buff[offset++] = pass[4];
            buff[offset++] = pass[5];
            buff[offset++] = pass[6];
            buff[offset++] = pass[7];
            if (arrayPoint != null)
            {
                // Points are taken from arrayPoint by their absolute index, so the array must hold
                // at least startPoint + countPoint entries.
                for (uint idx = startPoint; idx < startPoint + countPoint; idx++)
                {
                    TarePoint tarePoint = arrayPoint[idx];
                    // For LSWL, the point at the end of the whole array is sent with bit 0x80.
                    buff[offset++] = (!IsLswl || idx != (uint)(arrayPoint.Length - 1)) ? tarePoint.number : (byte)(tarePoint.number | MASK_LAST_IDX_TARE_TABLE);
                    // The cast truncates, so 1.239 L becomes 123 and not 124.
                    uint liters = (uint)(tarePoint.litrs * LITERS_TO_UINT);
                    buff[offset++] = (byte)(liters & 0xFF);
                    buff[offset++] = (byte)((liters >> 8) & 0xFF);
                    buff[offset++] = (byte)((liters >> 16) & 0xFF);
                    buff[offset++] = (byte)((liters >> 24) & 0xFF);
                    buff[offset++] = (byte)(tarePoint.parrets & 0xFF);
                    buff[offset++] = (byte)((tarePoint.parrets >> 8) & 0xFF);
                    buff[offset++] = (byte)((tarePoint.parrets >> 16) & 0xFF);
                    buff[offset++] = (byte)((tarePoint.parrets >> 24) & 0xFF);
                }
            }
        }
        // The CRC covers bytes 0 to offset-1 and is stored in the next byte.
        buff[offset] = PRINERAConfigConst.CRC_1wire(buff, 0, offset);
        return buff;
    }

    /// <summary>
    /// buff[offset] is the status byte, and fields are filled only when it is lcOk. A modeReadWrite
    /// of 248 (0xF8, the read command) means a read reply; any other value is treated as a write
    /// acknowledgement.
    /// </summary>
    internal TareTableDeviceResult parsePoint(List<byte> buff, int offset, byte modeReadWrite, int len)
    {
        TareTableDeviceResult result = new()
        {
            modeReadWrite = modeReadWrite,
            eLoaderCmd = (ELoaderCmd)buff[offset]
        };

        if (result.eLoaderCmd == ELoaderCmd.lcOk)
        {
            if (modeReadWrite == 248)
            {
                if (_typeOperation == TypeOperationTareTableDevice.ReadCountPoints) /* Данные на  чтение количества точек в тарировочной таблице */
                {
                    result.TypeOperation = TypeOperationTareTableDevice.ReadCountPoints;
                    result.typeApproximation = buff[offset + 1];
                    // The count is three little-endian bytes after the approximation byte, so
                    // 0x10, 0x00, 0x00 gives 16.
                    result.countPoint = (uint)(buff[offset + 4] << 16) + (uint)(buff[offset + 3] << 8) + (uint)buff[offset + 2];
                }
                else /* Данные на чтение блока точек таблицы */
                {
                    result.TypeOperation = TypeOperationTareTableDevice.ReadBlockPoints;
                    offset++;
                    List<TarePoint> TareCurrBlockPoint = new List<TarePoint>();
                    int idx = 0;
                    // Each point is 8 bytes: four for liters and four for parrets, both
                    // little-endian. The byte at len-1 is never read as point data. The number is
                    // startPoint + idx truncated to a byte, so startPoint 300 gives 44. Liters are
                    // divided back by 100, so 1234 gives 12.34. Casting parrets to ushort keeps
                    // only its low 16 bits.
                    while (offset < len - 1)
                    {
                        TarePoint tarePoint = new TarePoint
                        {
                            number = (byte)(startPoint + idx),
                            litrs = (float)(((uint)(buff[offset + 3] << 24) + (uint)(buff[offset + 2] << 16) + (uint)(buff[offset + 1] << 8) + (uint)buff[offset]) / LITERS_TO_UINT),
                            parrets = (ushort)((uint)(buff[offset + 7] << 24) + (uint)(buff[offset + 6] << 16) + (uint)(buff[offset + 5] << 8) + (uint)buff[offset + 4])
                        };
                        TareCurrBlockPoint.Add(tarePoint);
                        offset += 8;
                        idx++;
                    }
                    result.arrayPoint = TareCurrBlockPoint.ToArray();
                    result.startPoint = startPoint;
                }
            }
            else /* Запись блока точек успешно завершена */
            {
                result.TypeOperation = TypeOperationTareTableDevice.WriteBlockPoints;
                // A write acknowledgement carries a four-byte little-endian count after the status
                // byte.
                result.countPoint = (uint)(buff[offset + 4] << 24) + (uint)(buff[offset + 3] << 16) + (uint)(buff[offset + 2] << 8) + (uint)(buff[offset + 1]);
                result.startPoint = startPoint;
            }
        }

        return result;
    }

    
   
}
