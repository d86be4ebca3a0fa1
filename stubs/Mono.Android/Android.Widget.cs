// Stand-in for Mono.Android's Android.Widget: text fields, buttons, images, layouts and toasts.
using Android.Content;
using Android.Content.Res;
using Android.Text;
using Android.Text.Method;
using Android.Views;

namespace Android.Widget;

public class TextView : View
{
    string? _text = string.Empty;
    IInputFilter[] _filters = Array.Empty<IInputFilter>();

    public TextView(Context? context) : base(context) { }

    /// <summary>The text; setting it runs the input filters and raises TextChanged, as typing does.</summary>
    public string? Text
    {
        get => _text;
        set
        {
            var text = value ?? string.Empty;
            foreach (var filter in _filters)
                text = filter.Filter(text);
            var before = _text ?? string.Empty;
            _text = text;
            // Setting text equal to the old text raises no TextChanged here, while Android's
            // setText notifies its text watchers even then.
            if (before != text)
                TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, before.Length, text.Length));
        }
    }

    public string? Hint { get; set; }

    public InputTypes InputType { get; set; } = InputTypes.ClassText;

    public ITransformationMethod? TransformationMethod { get; set; }

    /// <summary>The text as the screen shows it (after the transformation method, e.g. dots for a password).</summary>
    public string DisplayedText => TransformationMethod?.GetTransformation(_text ?? string.Empty) ?? _text ?? string.Empty;

    public int CurrentTextColor { get; private set; } = unchecked((int)0xFF000000);

    public GravityFlags Gravity { get; set; }

    public event EventHandler<TextChangedEventArgs>? TextChanged;

    public void SetTextColor(Android.Graphics.Color color) => CurrentTextColor = color.ToArgb();

    public void SetTextColor(ColorStateList? colors) => CurrentTextColor = colors?.DefaultColor ?? CurrentTextColor;

    public void SetFilters(IInputFilter[]? filters) => _filters = filters ?? Array.Empty<IInputFilter>();

    public IInputFilter[] GetFilters() => _filters;
}

public class EditText : TextView
{
    public EditText(Context? context) : base(context) { }

    public int SelectionStart { get; private set; }

    public void SetSelection(int index)
    {
        if (index < 0 || index > (Text?.Length ?? 0))
            throw new IndexOutOfRangeException($"setSelection({index}) out of range");
        SelectionStart = index;
    }
}

public class Button : TextView
{
    public Button(Context? context) : base(context) { }
}

public class ImageView : View
{
    public ImageView(Context? context) : base(context) { }

    /// <summary>The drawable's resource id last set.</summary>
    public int ImageResourceId { get; private set; }

    public void SetImageResource(int resId) => ImageResourceId = resId;
}

public class ImageButton : ImageView
{
    public ImageButton(Context? context) : base(context) { }
}

public class LinearLayout : ViewGroup
{
    public LinearLayout(Context? context) : base(context) { }
}

public class RelativeLayout : ViewGroup
{
    public RelativeLayout(Context? context) : base(context) { }
}

public class FrameLayout : ViewGroup
{
    public FrameLayout(Context? context) : base(context) { }
}

public enum ToastLength
{
    Short = 0,
    Long = 1,
}

/// <summary>A toast: Show writes its text to the console; shown toasts stay listed.</summary>
public class Toast : Java.Lang.Object
{
    static readonly List<Toast> _shown = new();

    Toast(string? text, ToastLength duration)
    {
        Text = text;
        Duration = duration;
    }

    public static IReadOnlyList<Toast> ShownToasts
    {
        get { lock (_shown) return _shown.ToArray(); }
    }

    public string? Text { get; }

    public ToastLength Duration { get; }

    public bool IsCancelled { get; private set; }

    public static Toast? MakeText(Context? context, string? text, ToastLength duration) => new Toast(text, duration);

    public void Show()
    {
        lock (_shown) _shown.Add(this);
        Console.WriteLine("[toast] " + Text);
    }

    public void Cancel() => IsCancelled = true;
}
