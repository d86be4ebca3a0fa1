// Stand-in for Mono.Android's Android.Nfc.Tag: a tag in the field, with the technology that answers its frames.
namespace Android.Nfc;

/// <summary>
/// A tag the phone has discovered. A tag stand-in creates it with its UID and the function that
/// answers a raw frame (CRC excluded, as Android's transceive does).
/// </summary>
public sealed class Tag : Java.Lang.Object
{
    readonly byte[] _id;
    readonly string[] _techList;

    /// <param name="id">The UID as Android gives it (for NfcV, least significant byte first).</param>
    /// <param name="techList">Technology class names, e.g. "android.nfc.tech.NfcV".</param>
    /// <param name="transceive">Answers one frame; throws TagLostException once the tag has left the field.</param>
    public Tag(byte[] id, string[] techList, Func<byte[], byte[]> transceive)
    {
        _id = (byte[])id.Clone();
        _techList = (string[])techList.Clone();
        Transceiver = transceive;
    }

    internal Func<byte[], byte[]> Transceiver { get; }

    public byte[] GetId() => (byte[])_id.Clone();

    public string[] GetTechList() => (string[])_techList.Clone();

    public override string ToString() => "TAG: Tech [" + string.Join(", ", _techList) + "]";
}

/// <summary>The tag left the field during an exchange.</summary>
public class TagLostException : Java.Lang.Exception
{
    public TagLostException() : base("Tag was lost.") { }
}
