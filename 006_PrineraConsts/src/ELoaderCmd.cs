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
    lcDevLocked  = 0x90 // Запись запрещена
}
