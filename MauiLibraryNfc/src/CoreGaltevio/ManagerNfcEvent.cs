/*
 * Bundles the app-facing events of the NFC work: the handler calls the internal Call… methods, and
 * each one raises a single event with this manager as the sender. An event with no subscriber is
 * skipped.
 */
using PrineraConsts;

namespace MauiLibraryNfc.CoreGaltevio;

/// <summary>
/// Results of the NFC operations for the app. The handler raises them on the UI thread.
/// </summary>
public class ManagerNfcEvent
{
    /// <summary>
    /// IsSupported is fixed at construction; nothing here changes it later.
    /// </summary>
    public ManagerNfcEvent(bool isSupported)
    {
        IsSupported = isSupported;
    }

    public bool IsSupported { get; }

    public event EventHandler<NfcGaltevioEeprom>? UpdateNfcGaltevioEeprom;
    public event EventHandler<NfcGaltevioArgs>? ResultWriteConfig;
    public event EventHandler<NfcGaltevioArgs>? ErrorPasswordConfig;
    public event EventHandler<NfcGaltevioArgs>? TagOperationError;
    public event EventHandler<PacketErrorArgs>? ParsePacketError;
    public event EventHandler<byte[]>? UpdateGetHash;
    public event EventHandler<ELoaderCmd>? ResultResetPassword;

    /// <summary>
    /// A failed tag operation is always reported as unsuccessful, with no parameters attached, only
    /// the operation and its message.
    /// </summary>
    internal void CallTagError(NfcTkwIlteration typeCommnad, string messageError)
    {
        TagOperationError?.Invoke(this, new NfcGaltevioArgs(false, typeCommnad, null, messageError));
    }

    internal void CallUpdateNfcGaltevioEeprom(NfcGaltevioEeprom eeprom)
    {
        UpdateNfcGaltevioEeprom?.Invoke(this, eeprom);
    }

    internal void CallErrorPasswordConfig(NfcGaltevioArgs args)
    {
        ErrorPasswordConfig?.Invoke(this, args);
    }

    internal void CallResultWriteConfig(NfcGaltevioArgs args)
    {
        ResultWriteConfig?.Invoke(this, args);
    }

    internal void CallParsePacketError(PacketErrorArgs args)
    {
        ParsePacketError?.Invoke(this, args);
    }

    internal void CallUpdateGetHash(byte[] hash)
    {
        UpdateGetHash?.Invoke(this, hash);
    }

    /// <summary>
    /// The reset's outcome is passed as an ELoaderCmd value rather than as args.
    /// </summary>
    internal void CallResultResetPassword(ELoaderCmd eLoaderCmd)
    {
        ResultResetPassword?.Invoke(this, eLoaderCmd);
    }
}
