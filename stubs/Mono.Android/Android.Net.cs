// Stand-in for Mono.Android's Android.Net.Uri.
namespace Android.Net;

public class Uri : Java.Lang.Object
{
    readonly string _text;

    Uri(string text) => _text = text;

    /// <summary>
    /// Null gives null here; Android's Uri.parse throws on null.
    /// </summary>
    public static Uri? Parse(string? uriString) => uriString == null ? null : new Uri(uriString);

    public string? Scheme => _text.IndexOf(':') is var i and > 0 ? _text[..i] : null;

    public override string ToString() => _text;
}
