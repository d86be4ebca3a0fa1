namespace MauiLibraryNfc.CoreGaltevio;

/// <summary>
/// Command bytes of the sensor packets sent through the mailbox; a reply carries its request's
/// command at byte 3.
/// </summary>
public enum ELoaderCmdMailbox : byte
{
    MB_CMD_RESET_PASSWORD = 0xF0,
    MB_CMD_GET_HASH = 0xF1,
    MB_CMD_WRITE_PARAM = 0xF4,
    MB_CMD_CHECK_PASS = 0xF5,
    MB_CMD_CONFIG_REQUEST = 0xFB,
}
