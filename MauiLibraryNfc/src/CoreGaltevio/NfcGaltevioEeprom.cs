using PrineraConsts;

namespace MauiLibraryNfc.CoreGaltevio;

/// <summary>
/// The sensor record read from the tag's user memory. ELoaderCmd stays GetEepromGaltevio unless
/// the record was found invalid.
/// </summary>
public class NfcGaltevioEeprom
{
    private bool _isConnectable;
    private bool _hasConnectable;

    public byte Version;
    public ELoaderCmd ELoaderCmd = ELoaderCmd.GetEepromGaltevio;
    public string Firmware = string.Empty;
    public TypePrefixFw PrefixFW;
    public int NumberFW;
    public uint Serial;
    public string SerialName = string.Empty;
    public StatusWirelessSensor State;

    public bool IsConnectable
    {
        get => _isConnectable;
        set
        {
            _isConnectable = value;
            _hasConnectable = true;
        }
    }

    /// <summary>
    /// True for firmware whose record reports whether the sensor is connectable: that firmware
    /// wakes its radio on the NFC read, so the app can offer a Bluetooth connection.
    /// </summary>
    public bool CheckingOptimizedNFC()
    {
        return _hasConnectable;
    }

    public override string ToString()
    {
        return $"NfcGaltevioEeprom: {ELoaderCmd}, version {Version}, {SerialName} ({Serial}), {Firmware}, {State}, connectable {IsConnectable}";
    }
}
