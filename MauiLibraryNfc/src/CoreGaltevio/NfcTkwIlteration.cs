/*
 * Names six NFC operations, from ReadEeprom to WritePasswordModeRepeat, as int values numbered
 * from zero.
 */
namespace MauiLibraryNfc.CoreGaltevio
{
    public enum NfcTkwIlteration : int
    {
        ReadEeprom,
        WritePasswordMode,
        WriteMode,
        GetHash,
        ResetPassword,
        WritePasswordModeRepeat,
    }
}
