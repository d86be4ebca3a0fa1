using System;
using System.Collections.Generic;
using System.Text;
using PrineraConsts;
using PrineraConsts.ClassesSender;

namespace JalroLio.ClassesSender;

/// <summary>
/// Firmware loading. Framing as TareTableDevice: [len 2][time 4][0x82][cmd] ... [CRC].
/// Start (cmd InfoReleaseFw/InfoBetaFw/InfoAlfaFw):
///     data [version 16 ASCII, zero-padded][length u32][crcFw u32][timeT u32]
/// Piece (cmd PieceReleaseFw/PieceBetaFw/PieceAlfaFw):
///     data [offset u32][up to SIZE_PIECE image bytes from offset]
/// Reply (type = cmd): [status][next offset u32][next piece cmd]; an error reply may hold the
/// status only. The device dictates the next offset and command; offset = length once the whole
/// image is written and its CRC (crcFw, CRC-32 IEEE of the image) checks. The version prefix
/// must be the device's family, else the start answers WriteFwErrBootType.
/// </summary>
internal class LoadFwToDevice : BaseSender
{
    internal const int SIZE_VERSION = 16;
    internal const int SIZE_PIECE = 128;

    private readonly TypeCmdOperationWithFw _cmd;
    private readonly bool _isInfo;
    private readonly string _fwVersion;
    private readonly int _lenghtFw;
    private readonly uint _crcFw;
    private readonly uint _timeT;
    private readonly int _offsetStepFw;
    private readonly byte[] _arrayFw;

    internal LoadFwToDevice(TypeCmdOperationWithFw typeCmd, string fwVersion, int lenghtFw, uint crcFw, uint timeT)
    {
        _cmd = typeCmd;
        _isInfo = true;
        _fwVersion = fwVersion;
        _lenghtFw = lenghtFw;
        _crcFw = crcFw;
        _timeT = timeT;
    }

    internal LoadFwToDevice(TypeCmdOperationWithFw modeReadWrite, string fwVersion, int offsetStepFw, byte[] arrayFw, TypePrefixFw prefixFw)
    {
        _cmd = modeReadWrite;
        _isInfo = false;
        _fwVersion = fwVersion;
        _offsetStepFw = offsetStepFw;
        _arrayFw = arrayFw;
    }

    public override byte[] WriteParam()
    {
        int countPiece = 0;
        int len;
        if (_isInfo)
        {
            // Header, version, three u32 values and checksum.
            len = 8 + SIZE_VERSION + 12 + 1;
        }
        else
        {
            countPiece = Math.Max(0, Math.Min(SIZE_PIECE, _arrayFw.Length - _offsetStepFw));
            len = 8 + 4 + countPiece + 1;
        }
        byte[] buff = NewRequest(len, (byte)_cmd);
        int offset = 8;

        if (_isInfo)
        {
            byte[] version = Encoding.ASCII.GetBytes(_fwVersion ?? string.Empty);
            Array.Copy(version, 0, buff, offset, Math.Min(version.Length, SIZE_VERSION));
            offset += SIZE_VERSION;
            offset = PutUInt32(buff, offset, (uint)_lenghtFw);
            offset = PutUInt32(buff, offset, _crcFw);
            offset = PutUInt32(buff, offset, _timeT);
        }
        else
        {
            offset = PutUInt32(buff, offset, (uint)_offsetStepFw);
            Array.Copy(_arrayFw, _offsetStepFw, buff, offset, countPiece);
            offset += countPiece;
        }
        buff[offset] = PRINERAConfigConst.CRC_1wire(buff, 0, offset);
        return buff;
    }

    /// <summary>
    /// offset is the first payload byte (the status). A status-only reply keeps the offset of
    /// this request and the given type.
    /// </summary>
    internal LoadFwToDeviceResult parseLoadFw(List<byte> buff, int offset, TypeCmdOperationWithFw typeCmd, bool isInfo)
    {
        LoadFwToDeviceResult result = new()
        {
            ELoaderCmd = (ELoaderCmd)buff[offset],
            OffsetStepFw = isInfo ? 0 : _offsetStepFw,
            ModeReadWrite = typeCmd
        };
        // Status, offset and command: 6 payload bytes before the CRC (length from bytes 0..1).
        if ((buff[0] | buff[1] << 8) >= offset + 7)
        {
            result.OffsetStepFw = (buff[offset + 4] << 24) + (buff[offset + 3] << 16) + (buff[offset + 2] << 8) + buff[offset + 1];
            result.ModeReadWrite = (TypeCmdOperationWithFw)buff[offset + 5];
        }
        return result;
    }

    private static int PutUInt32(byte[] buff, int offset, uint value)
    {
        buff[offset++] = (byte)(value & 0xFF);
        buff[offset++] = (byte)((value >> 8) & 0xFF);
        buff[offset++] = (byte)((value >> 16) & 0xFF);
        buff[offset++] = (byte)((value >> 24) & 0xFF);
        return offset;
    }
}
