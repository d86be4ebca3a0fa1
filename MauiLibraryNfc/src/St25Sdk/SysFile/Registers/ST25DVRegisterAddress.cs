namespace MauiLibraryNfc.St25Sdk.SysFile.Registers;

/// <summary>
/// Addresses of the ST25DV dynamic registers.
/// </summary>
internal static class ST25DVRegisterAddress
{
    public const int REGISTER_GPO_CONTROL_DYN = 0x00;
    public const int REGISTER_EH_CONTROL_DYN = 0x02;
    public const int REGISTER_MB_CONTROL_DYN = 0x0D;
}
