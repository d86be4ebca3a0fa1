// Stand-in for Xamarin.Google.Android.Material's Snackbar: Show writes its text to the console; shown ones stay listed.
namespace Google.Android.Material.Snackbar;

public class Snackbar : global::Java.Lang.Object
{
    public const int LengthIndefinite = -2;
    public const int LengthShort = -1;
    public const int LengthLong = 0;

    static readonly List<Snackbar> _shown = new();

    Snackbar(global::Android.Views.View view, string? text, int duration)
    {
        View = view;
        Text = text;
        Duration = duration;
    }

    public static IReadOnlyList<Snackbar> ShownSnackbars
    {
        get { lock (_shown) return _shown.ToArray(); }
    }

    /// <summary>
    /// Any view is taken here, while Material's Make throws when it finds no suitable parent.
    /// </summary>
    public static Snackbar Make(global::Android.Views.View view, string? text, int duration) => new(view, text, duration);

    public global::Android.Views.View View { get; }

    public string? Text { get; }

    public int Duration { get; }

    public bool IsShown { get; private set; }

    public void Show()
    {
        IsShown = true;
        lock (_shown) _shown.Add(this);
        Console.WriteLine("[snackbar] " + Text);
    }

    public void Dismiss() => IsShown = false;
}
