// Stand-in for Mono.Android's Android.Text: input types, input filters and text change events.
namespace Android.Text;

[Flags]
public enum InputTypes
{
    Null = 0,
    ClassText = 1,
    ClassNumber = 2,
    ClassPhone = 3,
    NumberVariationPassword = 0x10,
    TextVariationUri = 0x10,
    TextVariationPersonName = 0x60,
    TextVariationPassword = 0x80,
    TextVariationWebEmailAddress = 0xd0,
    NumberFlagDecimal = 0x2000,
}

/// <summary>Filters text put into a text view (the stand-in passes the whole new text).</summary>
public interface IInputFilter : Android.Runtime.IJavaObject
{
    string Filter(string text);
}

public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
{
    public InputFilterLengthFilter(int max) => Max = max;

    public int Max { get; }

    public string Filter(string text) => text.Length > Max ? text[..Max] : text;
}

public class TextChangedEventArgs : EventArgs
{
    public TextChangedEventArgs(IEnumerable<char>? text, int start, int before, int after)
    {
        Text = text;
        Start = start;
        BeforeCount = before;
        AfterCount = after;
    }

    public IEnumerable<char>? Text { get; }
    public int Start { get; }
    public int BeforeCount { get; }
    public int AfterCount { get; }
}
