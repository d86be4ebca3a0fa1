using PrineraConsts;

namespace MauiLibraryNfc.CoreGaltevio;

/// <summary>
/// Requests sent through the mailbox that carry no password.
/// </summary>
internal class NfcRequest
{
    /// <summary>
    /// Asks for the sensor's configuration (0xFB), naming the fields wanted: the air mode. Layout:
    /// length (2, LE), time (4, LE), 0x82, 0xFB, field codes, CRC.
    /// </summary>
    internal byte[] ConfigRequest()
    {
        byte[] codes = { (byte)EParamCommonWrite.GetSetAirMode };
        byte[] request = new byte[9 + codes.Length];
        request[0] = (byte)request.Length;
        request[1] = 0x00;
        var timeSpan = PRINERAConfigConst.GetTimeSpan();
        request[2] = (byte)(timeSpan & 0xFF);
        request[3] = (byte)((timeSpan >> 8) & 0xFF);
        request[4] = (byte)((timeSpan >> 16) & 0xFF);
        request[5] = (byte)((timeSpan >> 24) & 0xFF);
        request[6] = 0x82;
        request[7] = (byte)ELoaderCmdMailbox.MB_CMD_CONFIG_REQUEST;
        Array.Copy(codes, 0, request, 8, codes.Length);
        request[request.Length - 1] = PRINERAConfigConst.CRC_1wire(request, 0, request.Length - 1);
        return request;
    }
}
