/*
 * Feeds TareTableDevice a hand-built reply frame, then inspects the frame it builds for an LSWL
 * write.
 */
using JalroLio;
using JalroLio.ClassesSender;
using PrineraConsts;

namespace BelleVan.Tests.JalroLio;

public class TareTableDeviceTests
{
    private static List<byte> Reply(byte type, params byte[] payload)
    {
        // Four header bytes, the payload and one CRC byte, so the first byte, payload length + 5,
        // equals the frame length; a nine-byte payload gives 14.
        var frame = new List<byte> { (byte)(payload.Length + 5), 0, 0x92, type };
        frame.AddRange(payload);
        frame.Add(PRINERAConfigConst.CRC_1wire(frame, 0, frame.Count));
        return frame;
    }

    [Theory]
    [InlineData(0)]
    [InlineData(2)]
    public void BlockReply_ReadAsBlockWhateverItsPointCount(int points)
    {
        var payload = new List<byte> { 0x80 };
        for (int i = 0; i < points; i++)
            payload.AddRange([0x10, 0x27, 0, 0, (byte)(i + 1), 0, 0, 0]);
        // With zero points only the 0x80 byte remains, and the reply must still parse as a block,
        // an empty one.
        var reply = Reply(0xF8, [.. payload]);

        var result = new TareTableDevice(7).parsePoint(reply, 4, 0xF8, reply.Count);

        Assert.Equal(TypeOperationTareTableDevice.ReadBlockPoints, result.TypeOperation);
        Assert.Equal(points, result.arrayPoint.Length);
        Assert.All(result.arrayPoint, p => Assert.Equal(100f, p.litrs));
    }

    [Fact]
    public void LswlWrite_MarksLastPointInTheFrameOnly()
    {
        TarePoint[] table = [new TarePoint { number = 0, litrs = 1 }, new TarePoint { number = 1, litrs = 2 }];
        var sender = new TareTableDevice("testtest", table, 0, 2, true);

        sender.WriteParam();
        var frame = sender.WriteParam();

        // Byte 16 must be 0x00 and byte 25 0x81, while table[1].number stays 1, so the last point
        // is marked in the second call's frame and not in the caller's table.
        Assert.Equal(new byte[] { 0x00, 0x81 }, new[] { frame[16], frame[25] });
        Assert.Equal(1, table[1].number);
    }
}
