namespace PrineraConsts;

/// <summary>
/// Status codes returned by the device; the reset-password reply reuses them.
/// </summary>
public enum ELoaderCmd
{ 
    lcOk         = 0x80,
    lcLenErr     = 0x81,
    lcCmdErr     = 0x82,
    lcSectorErr  = 0x83,
    lcAddrErr    = 0x84,
    lcCrcErr     = 0x85,
    lcEraseErr   = 0x86,
    lcWriteErr   = 0x87,
    lcVerifyErr  = 0x88,
    lcAddrSkip   = 0x89,
    lcDevLocked  = 0x90, // Запись запрещена
    WriteFwErrBootType = 0x91, // firmware image does not fit the boot loader

    // Results of checking a packet on the app side (NFC path); never sent by a device.
    GetEepromGaltevio   = 0xA0,
    CMD_INVALID         = 0xA1,
    CMD_INVALID_CRC     = 0xA2,
    CMD_INVALID_EEPROM  = 0xA3,
    NOK_CRC             = 0xA4,
    NOK_PREAMB_RESPONSE = 0xA5,
    NOK_LEN             = 0xA6,
}
