// Stand-in for an ST25DV dynamic NFC tag: answers the ISO 15693 and ST custom frames from its own memory, registers and mailbox.
using Android.Nfc;

namespace SimulatedNfcTag;

/// <summary>
/// An ST25DV tag: user memory in 4-byte blocks, the static configuration registers, the
/// dynamic mailbox control register, and the 256-byte fast transfer mailbox shared with the
/// microcontroller wired to its I2C side (Host). Frames are answered as the chip does:
/// status 0x00 and data, or 0x01 and an ISO 15693 error code.
/// </summary>
public sealed class SimulatedSt25dvTag
{
    public const int BlockSize = 4;
    public const int MailboxSize = 256;

    // MB_CTRL_Dyn bits
    public const byte MB_EN = 0x01;
    public const byte HOST_PUT_MSG = 0x02;
    public const byte RF_PUT_MSG = 0x04;
    public const byte HOST_MISS_MSG = 0x10;
    public const byte RF_MISS_MSG = 0x20;
    public const byte HOST_CURRENT_MSG = 0x40;
    public const byte RF_CURRENT_MSG = 0x80;

    const byte REG_MB_CTRL_DYN = 0x0D;
    const byte ST_MANUFACTURER_CODE = 0x02;
    const byte DSFID = 0x00;
    const byte AFI = 0x00;
    const byte IC_REF = 0x24;

    // ISO 15693 error codes
    const byte ERR_NOT_SUPPORTED = 0x01;
    const byte ERR_NOT_RECOGNIZED = 0x02;
    const byte ERR_NO_INFORMATION = 0x0F;
    const byte ERR_BLOCK_NOT_AVAILABLE = 0x10;

    readonly object _lock = new();
    readonly byte[] _uid;
    readonly byte[] _memory;
    readonly byte[] _config = new byte[0x10];
    readonly byte[] _mailbox = new byte[MailboxSize];
    int _messageLength;
    byte _mbCtrlDyn;

    /// <param name="uid">The UID, most significant byte first (0xE0, 0x02, …).</param>
    /// <param name="memorySizeInBytes">User memory, a multiple of 4 bytes.</param>
    public SimulatedSt25dvTag(byte[] uid, int memorySizeInBytes = 512)
    {
        if (uid.Length != 8)
            throw new ArgumentException("A UID has 8 bytes", nameof(uid));
        _uid = (byte[])uid.Clone();
        _memory = new byte[memorySizeInBytes];
        _config[REG_MB_CTRL_DYN] = 0x01;   // MB_MODE: the mailbox may be switched on
    }

    /// <summary>The UID, most significant byte first.</summary>
    public byte[] Uid => (byte[])_uid.Clone();

    public int MemorySize => _memory.Length;

    /// <summary>False once the tag has left the phone's field: frames then get no answer.</summary>
    public bool InField { get; set; } = true;

    /// <summary>
    /// The microcontroller on the I2C side: it gets each message the phone puts in the mailbox
    /// and returns its answer, or null for none.
    /// </summary>
    public Func<byte[], byte[]?>? Host { get; set; }

    /// <summary>The tag as Android hands it to the app: NfcV, UID least significant byte first.</summary>
    public Tag CreateTag()
    {
        var id = (byte[])_uid.Clone();
        Array.Reverse(id);
        return new Tag(id, new[] { "android.nfc.tech.NfcV", "android.nfc.tech.NdefFormatable" }, Transceive);
    }

    #region I2C side (the host)
    /// <summary>The host switches the mailbox on or off; off empties it.</summary>
    public void SetMailboxEnabled(bool enabled)
    {
        lock (_lock)
        {
            _mbCtrlDyn = enabled ? MB_EN : (byte)0;
            _messageLength = 0;
        }
    }

    public byte[] ReadMemory(int address, int length)
    {
        lock (_lock) return _memory.AsSpan(address, length).ToArray();
    }

    public void WriteMemory(int address, byte[] data)
    {
        lock (_lock) data.CopyTo(_memory, address);
    }
    #endregion

    byte[] Transceive(byte[] frame)
    {
        if (!InField)
            throw new TagLostException();
        byte[]? response;
        byte[]? hostMessage = null;
        lock (_lock)
        {
            response = Answer(frame, ref hostMessage);
        }
        if (hostMessage != null)
            HandToHost(hostMessage);
        // A frame addressed to another tag gets no answer: the phone times out.
        return response ?? throw new TagLostException();
    }

    static byte[] Error(byte code) => new byte[] { 0x01, code };

    static byte[] Ok(params byte[] data)
    {
        var r = new byte[data.Length + 1];
        data.CopyTo(r, 1);
        return r;
    }

    /// <summary>
    /// Parses the request header: flags, command, the manufacturer code for custom commands,
    /// and the UID when addressed; returns the offset of the parameters, or -1 when the frame is
    /// not for this tag.
    /// </summary>
    int ParametersOffset(byte[] frame, int uidOffset)
    {
        bool addressed = (frame[0] & 0x20) != 0;
        if (!addressed)
            return uidOffset;
        if (frame.Length < uidOffset + 8)
            return -1;
        for (int i = 0; i < 8; i++)
        {
            if (frame[uidOffset + i] != _uid[7 - i])
                return -1;
        }
        return uidOffset + 8;
    }

    byte[]? Answer(byte[] frame, ref byte[]? hostMessage)
    {
        if (frame.Length < 2)
            return null;
        byte flags = frame[0];
        byte command = frame[1];
        bool withSecurity = (flags & 0x40) != 0;
        bool custom = command >= 0xA0;
        if (custom && (frame.Length < 3 || frame[2] != ST_MANUFACTURER_CODE))
            return null;
        int p = command == 0x3B ? ParametersOffset(frame, 3) : ParametersOffset(frame, custom ? 3 : 2);
        if (p < 0)
            return null;
        int n = frame.Length - p;
        switch (command)
        {
            case 0x20 when n == 1: return ReadBlocks(frame[p], 1, withSecurity);
            case 0x30 when n == 2: return ReadBlocks(frame[p] | frame[p + 1] << 8, 1, withSecurity);
            case 0x23 when n == 2: return ReadBlocks(frame[p], frame[p + 1] + 1, withSecurity);
            case 0x33 when n == 4: return ReadBlocks(frame[p] | frame[p + 1] << 8, (frame[p + 2] | frame[p + 3] << 8) + 1, withSecurity);
            case 0x21 when n == 1 + BlockSize: return WriteBlocks(frame[p], 1, frame, p + 1);
            case 0x31 when n == 2 + BlockSize: return WriteBlocks(frame[p] | frame[p + 1] << 8, 1, frame, p + 2);
            case 0x24 when n >= 2: return WriteBlocks(frame[p], frame[p + 1] + 1, frame, p + 2);
            case 0x34 when n >= 4: return WriteBlocks(frame[p] | frame[p + 1] << 8, (frame[p + 2] | frame[p + 3] << 8) + 1, frame, p + 4);
            case 0x2B when n == 0: return SystemInfo(false);
            case 0x3B when n == 0: return SystemInfo(true);
            case 0xA0 when n == 1: return frame[p] < _config.Length ? Ok(_config[frame[p]]) : Error(ERR_BLOCK_NOT_AVAILABLE);
            case 0xA1 when n == 2:
                if (frame[p] >= _config.Length)
                    return Error(ERR_BLOCK_NOT_AVAILABLE);
                _config[frame[p]] = frame[p + 1];
                return Ok();
            case 0xAD or 0xCD when n == 1: return frame[p] == REG_MB_CTRL_DYN ? Ok(_mbCtrlDyn) : Error(ERR_BLOCK_NOT_AVAILABLE);
            case 0xAE or 0xCE when n == 2: return WriteMbCtrl(frame[p], frame[p + 1]);
            case 0xAA or 0xCA when n >= 2 && n == frame[p] + 2: return WriteMessage(frame, p, ref hostMessage);
            case 0xAB or 0xCB when n == 0: return ReadMessageLength();
            case 0xAC or 0xCC when n == 2: return ReadMessage(frame[p], frame[p + 1]);
            default:
                return Error(command is >= 0x20 and <= 0x3F or >= 0xA0 ? ERR_NOT_SUPPORTED : ERR_NOT_RECOGNIZED);
        }
    }

    byte[] ReadBlocks(int first, int count, bool withSecurity)
    {
        if ((first + count) * BlockSize > _memory.Length)
            return Error(ERR_BLOCK_NOT_AVAILABLE);
        var data = new List<byte>();
        for (int b = first; b < first + count; b++)
        {
            if (withSecurity)
                data.Add(0x00);   // not locked
            data.AddRange(_memory.AsSpan(b * BlockSize, BlockSize).ToArray());
        }
        return Ok(data.ToArray());
    }

    byte[] WriteBlocks(int first, int count, byte[] frame, int offset)
    {
        if (frame.Length - offset != count * BlockSize)
            return Error(ERR_NOT_RECOGNIZED);
        if ((first + count) * BlockSize > _memory.Length)
            return Error(ERR_BLOCK_NOT_AVAILABLE);
        Array.Copy(frame, offset, _memory, first * BlockSize, count * BlockSize);
        return Ok();
    }

    /// <summary>
    /// Get System Info: info flags, UID (LSB first), DSFID, AFI, memory size, IC reference. The
    /// extended form gives the block count on two bytes and the command list.
    /// </summary>
    byte[] SystemInfo(bool extended)
    {
        var data = new List<byte> { (byte)(extended ? 0x2F : 0x0F) };
        for (int i = 7; i >= 0; i--)
            data.Add(_uid[i]);
        data.Add(DSFID);
        data.Add(AFI);
        int blocksMinus1 = _memory.Length / BlockSize - 1;
        data.Add((byte)blocksMinus1);
        if (extended)
            data.Add((byte)(blocksMinus1 >> 8));
        data.Add(BlockSize - 1);
        data.Add(IC_REF);
        if (extended)
            data.AddRange(new byte[] { 0x3F, 0x3F, 0x00, 0x00 });   // commands supported, as this tag answers them
        return Ok(data.ToArray());
    }

    /// <summary>Only MB_EN can be written; switching the mailbox off empties it.</summary>
    byte[] WriteMbCtrl(byte register, byte value)
    {
        if (register != REG_MB_CTRL_DYN)
            return Error(ERR_BLOCK_NOT_AVAILABLE);
        if ((_config[REG_MB_CTRL_DYN] & 0x01) == 0)
            return Error(ERR_NO_INFORMATION);
        if ((value & MB_EN) == 0)
        {
            _mbCtrlDyn = 0;
            _messageLength = 0;
        }
        else
        {
            _mbCtrlDyn |= MB_EN;
        }
        return Ok();
    }

    /// <summary>
    /// The phone puts a message: refused while the mailbox is off or still holds a message
    /// nobody has read.
    /// </summary>
    byte[] WriteMessage(byte[] frame, int p, ref byte[]? hostMessage)
    {
        if ((_mbCtrlDyn & MB_EN) == 0 || (_mbCtrlDyn & (HOST_PUT_MSG | RF_PUT_MSG)) != 0)
            return Error(ERR_NO_INFORMATION);
        _messageLength = frame[p] + 1;
        Array.Copy(frame, p + 1, _mailbox, 0, _messageLength);
        _mbCtrlDyn = (byte)(MB_EN | RF_PUT_MSG | RF_CURRENT_MSG);
        hostMessage = _mailbox.AsSpan(0, _messageLength).ToArray();
        return Ok();
    }

    byte[] ReadMessageLength()
    {
        if ((_mbCtrlDyn & MB_EN) == 0)
            return Error(ERR_NO_INFORMATION);
        return Ok((byte)(_messageLength == 0 ? 0 : _messageLength - 1));
    }

    /// <summary>
    /// The phone reads the host's message from pointer; pointer 0 with length byte 0 reads the
    /// whole message. Once its last byte is read the mailbox is free again.
    /// </summary>
    byte[] ReadMessage(byte pointer, byte lengthMinus1)
    {
        if ((_mbCtrlDyn & MB_EN) == 0 || _messageLength == 0)
            return Error(ERR_NO_INFORMATION);
        int length = pointer == 0 && lengthMinus1 == 0 ? _messageLength : lengthMinus1 + 1;
        if (pointer + length > _messageLength)
            return Error(ERR_BLOCK_NOT_AVAILABLE);
        var data = _mailbox.AsSpan(pointer, length).ToArray();
        if (pointer + length == _messageLength && (_mbCtrlDyn & HOST_PUT_MSG) != 0)
        {
            _mbCtrlDyn = MB_EN;
            _messageLength = 0;
        }
        return Ok(data);
    }

    /// <summary>
    /// The host reads the phone's message over I2C (the mailbox is then free) and puts its
    /// answer, which the phone sees as HOST_PUT_MSG.
    /// </summary>
    void HandToHost(byte[] message)
    {
        byte[]? answer = Host?.Invoke(message);
        lock (_lock)
        {
            _mbCtrlDyn = MB_EN;
            _messageLength = 0;
            if (answer != null && answer.Length is > 0 and <= MailboxSize)
            {
                answer.CopyTo(_mailbox, 0);
                _messageLength = answer.Length;
                _mbCtrlDyn = (byte)(MB_EN | HOST_PUT_MSG | HOST_CURRENT_MSG);
            }
        }
    }
}
