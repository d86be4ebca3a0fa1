// Stand-in for Mono.Android's Android.Nfc.Tech.NfcV: raw ISO 15693 frames to and from a tag.
namespace Android.Nfc.Tech;

/// <summary>
/// ISO 15693 access to a tag: frames as the standard puts them on air, without the CRC, which
/// the controller adds and checks.
/// </summary>
public sealed class NfcV : Java.Lang.Object
{
    const string TechName = "android.nfc.tech.NfcV";

    readonly Tag _tag;

    NfcV(Tag tag) => _tag = tag;

    /// <summary>The tag's NfcV technology; null when the tag has none.</summary>
    public static NfcV? Get(Tag? tag) =>
        tag != null && Array.IndexOf(tag.GetTechList(), TechName) >= 0 ? new NfcV(tag) : null;

    public Tag Tag => _tag;

    public bool IsConnected { get; private set; }

    /// <summary>Android's limit for NfcV frames.</summary>
    public int MaxTransceiveLength => 253;

    public void Connect() => IsConnected = true;

    public void Close() => IsConnected = false;

    /// <summary>Sends a frame and returns the tag's answer, its flags byte first.</summary>
    public byte[] Transceive(byte[]? data)
    {
        if (!IsConnected)
            throw new Java.Lang.Exception("Not connected");
        if (data == null || data.Length > MaxTransceiveLength)
            throw new Java.Lang.Exception("Transceive length exceeds supported maximum");
        try
        {
            return _tag.Transceiver(data);
        }
        catch (TagLostException)
        {
            IsConnected = false;
            throw;
        }
    }
}
