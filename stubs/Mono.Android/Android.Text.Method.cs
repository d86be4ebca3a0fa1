// Stand-in for Mono.Android's Android.Text.Method: how a text field shows its text.
namespace Android.Text.Method;

public interface ITransformationMethod : Android.Runtime.IJavaObject
{
    string GetTransformation(string source);
}

/// <summary>Shows the text as it is.</summary>
public class HideReturnsTransformationMethod : Java.Lang.Object, ITransformationMethod
{
    public static HideReturnsTransformationMethod Instance { get; } = new();

    public string GetTransformation(string source) => source.Replace('\r', ' ');
}

/// <summary>Shows a dot for each character.</summary>
public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
{
    public static PasswordTransformationMethod Instance { get; } = new();

    public string GetTransformation(string source) => new string('\u2022', source.Length);
}
