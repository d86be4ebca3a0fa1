/*
 * Checks the byte-level protocol helpers for PRINERA devices: the CRC, parsing of a device reply
 * into a DeviceBaseParam, and building password-check and write frames. Replies are written as a
 * code byte followed by its value bytes, using the Field and Version helpers. A write frame and a
 * check request share one layout: a little-endian length in bytes 0–1, a two-byte command at 6–7,
 * an 8-byte password at 8–15, then fields, then a CRC over everything before it.
 */
using System.Text;
using PrineraConsts;

namespace BelleVan.Tests.PrineraConsts;

public class DeviceBaseParamTests
{
    // Expected values from an MSB-first CRC-8 (poly 0x31) on bit-reversed data: the same CRC written another way.
    [Theory]
    [InlineData(0x00, 0xA1)]
    [InlineData(0xFF, 0x0B)]
    [InlineData(0x54, 0x63)]
    public void Crc1Wire_MatchesCrc8Maxim(byte seed, byte expected)
    {
        // The leading 0xEE is skipped by offset 1, so only the nine ASCII digits are hashed.
        var data = new List<byte> { 0xEE };
        data.AddRange(Encoding.ASCII.GetBytes("123456789"));

        // Seed 0 goes through the overload without a seed, so both overloads are covered.
        var crc = seed == 0
            ? PRINERAConfigConst.CRC_1wire(data, offset: 1, count: 9)
            : PRINERAConfigConst.CRC_1wire(seed, data.ToArray(), 1, 9);

        Assert.Equal(expected, crc);
    }

    /// <summary>
    /// A reply field is its code byte followed directly by its value bytes.
    /// </summary>
    private static byte[] Field(EParamCommonRespons code, params byte[] value) => [(byte)code, .. value];

    private static byte[] Version(string text)
    {
        // The version field is a fixed 16 bytes, zero-padded after the text.
        var v = new byte[16];
        Encoding.ASCII.GetBytes(text).CopyTo(v, 0);
        return Field(EParamCommonRespons.VersoinFW, v);
    }

    /// <summary>
    /// The expected numbers treat the digits after the dash as one number: "3.12" gives 312, and
    /// "1.05;" gives 105 despite the trailing ';'.
    /// </summary>
    [Theory]
    [InlineData("LSWL-3.12", TypePrefixFw.LSWL, 312)]
    [InlineData("PRINERA-1.05;", TypePrefixFw.PRINERA, 105)]
    [InlineData("AMWL-3", TypePrefixFw.AMWL, 0)]
    public void ParsParamBase_ReadsVersionAndFieldsAfterIt(string version, TypePrefixFw prefix, int number)
    {
        // 0xF6 is -10 as a signed byte, and the serial is little-endian: 0x00B74E81 = 12013185.
        byte[] reply = [0xAA, .. Version(version), .. Field(EParamCommonRespons.Temperature, 0xF6),
            .. Field(EParamCommonRespons.GetSerial, 0x81, 0x4E, 0xB7, 0x00)];

        var p = DeviceBaseParam.ParsParamBase(reply, 1, reply.Length - 1);

        Assert.True(p.IsParsContainsVersion);
        Assert.Equal(prefix, p.prefixFW);
        Assert.Equal(number, p.numberFW);
        Assert.Equal(-10, p.Temperature);
        Assert.Equal(12013185u, p.serial);
        Assert.False(p.IsConfigRequest);
    }

    [Fact]
    public void ParsParamBase_StopsAtUnknownCode()
    {
        // Parsing stops at 0xFE, so the temperature field after it is never read and is not
        // flagged as received.
        byte[] reply = [0xFE, 0x01, .. Field(EParamCommonRespons.Temperature, 0x05)];

        var p = DeviceBaseParam.ParsParamBase(reply, 0, reply.Length);

        Assert.False(p.NeedUpdateParsContains((byte)EParamCommonRespons.Temperature));
        Assert.Equal(0, p.Temperature);
    }

    [Fact]
    public void CheckPass_FramesPasswordAndAsksForPasswordField()
    {
        var req = DeviceBaseParam.OnlyCheckPass("abcdefgh").CheckPass();

        // 18 = 16 bytes of header and password, plus the requested field code, plus the CRC.
        Assert.Equal(18, req[0] + (req[1] << 8));
        Assert.Equal(new byte[] { 0x82, 0xF5 }, req[6..8]);
        Assert.Equal("abcdefgh", Encoding.UTF8.GetString(req, 8, 8));
        Assert.Equal((byte)EParamCommonRespons.BluetoothPassword, req[16]);
        Assert.Equal(PRINERAConfigConst.CRC_1wire(req, 0, 17), req[17]);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ReplyToCheckPass_ValidOnlyWithPasswordField(bool accepted)
    {
        // An accepted reply echoes the password field, here with 8 zero bytes as its value.
        var reply = accepted
            ? Field(EParamCommonRespons.BluetoothPassword, new byte[8])
            : Field(EParamCommonRespons.Temperature, 0x10);

        var p = DeviceBaseParam.ParsParamBase(reply, 0, reply.Length);

        Assert.Equal(accepted, p.IsValidPassword);
    }

    private static DeviceBaseParam PendingPinAndMode()
    {
        // The ASCII pin "1A2b" is written as 0x31 0x41 0x32 0x62.
        var source = new DeviceBaseParam { pin = Encoding.ASCII.GetBytes("1A2b"), StateAirSensor = StatusWirelessSensor.DstWork };
        var codes = new List<byte> { (byte)EParamCommonWrite.GetSetPin, (byte)EParamCommonWrite.GetSetAirMode };
        // Only the codes in the list are queued for writing, with this password in the frame.
        return source.GetToWrite(true, codes, "password");
    }

    [Fact]
    public void WriteParam_BuildsFrameFromNeedUpdate()
    {
        var w = PendingPinAndMode();
        var frame = w.WriteParam();

        Assert.True(w.NeedCheckPass);
        // 17 for the header, password and CRC, 5 for the pin field (code plus 4 bytes), and 2 for
        // the air-mode field.
        Assert.Equal(17 + 5 + 2, frame.Length);
        Assert.Equal(frame.Length, frame[0] + (frame[1] << 8));
        // Writing uses 0x82 0xF4, while the password check uses 0x82 0xF5.
        Assert.Equal(new byte[] { 0x82, 0xF4 }, frame[6..8]);
        Assert.Equal("password", Encoding.UTF8.GetString(frame, 8, 8));
        Assert.Equal(new byte[] { (byte)EParamCommonWrite.GetSetPin, 0x31, 0x41, 0x32, 0x62 }, frame[16..21]);
        Assert.Equal(new byte[] { (byte)EParamCommonWrite.GetSetAirMode, (byte)StatusWirelessSensor.DstWork }, frame[21..23]);
        Assert.Equal(PRINERAConfigConst.CRC_1wire(frame, 0, 23), frame[23]);
    }

    [Theory]
    [InlineData((byte)StatusWirelessSensor.DstWork, true)]
    [InlineData((byte)StatusWirelessSensor.DstOff, false)]
    public void CheckPacket_TrueOnlyWhenEveryFieldEchoed(byte echoedMode, bool expected)
    {
        var w = PendingPinAndMode();
        var frame = w.WriteParam();
        // The echo holds both fields without the header or CRC; index 6 is the air-mode value
        // byte.
        var echo = frame[16..23];
        echo[6] = echoedMode;

        Assert.Equal(expected, w.CheckPacket(echo, 0, echo.Length));
    }
}
