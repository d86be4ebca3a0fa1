// Stand-in for Mono.Android's Android.Views: views, the layout inflater, windows, displays and keys.
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;

namespace Android.Views;

public enum ViewStates
{
    Visible = 0,
    Invisible = 4,
    Gone = 8,
}

[Flags]
public enum GravityFlags
{
    NoGravity = 0,
    CenterHorizontal = 1,
    Left = 3,
    Right = 5,
    CenterVertical = 16,
    Center = 17,
}

[Flags]
public enum SoftInput
{
    StateUnspecified = 0,
    AdjustResize = 0x10,
    AdjustPan = 0x20,
    IsForwardNavigation = 0x100,
}

public enum SurfaceOrientation
{
    Rotation0 = 0,
    Rotation90 = 1,
    Rotation180 = 2,
    Rotation270 = 3,
}

public enum Keycode
{
    Back = 4,
    VolumeUp = 24,
    VolumeDown = 25,
}

public enum KeyEventActions
{
    Down = 0,
    Up = 1,
}

public class KeyEvent : Java.Lang.Object
{
    public KeyEvent(KeyEventActions action, Keycode code)
    {
        Action = action;
        KeyCode = code;
    }

    public KeyEventActions Action { get; }

    public Keycode KeyCode { get; }
}

public class View : Java.Lang.Object
{
    public View(Context? context) => Context = context;

    public Context? Context { get; }

    public int Id { get; set; } = -1;

    public bool Enabled { get; set; } = true;

    public ViewStates Visibility { get; set; } = ViewStates.Visible;

    public ViewGroup? Parent { get; internal set; }

    public View RootView => Parent?.RootView ?? this;

    public int Width { get; set; }

    public int Height { get; set; }

    public ViewTreeObserver ViewTreeObserver => (Parent == null ? _observer ??= new ViewTreeObserver() : RootView.ViewTreeObserver);
    ViewTreeObserver? _observer;

    public event EventHandler? Click;

    /// <summary>Clicks the view as a user would; false when it has no click listener or is disabled.</summary>
    public bool PerformClick()
    {
        // A disabled view gives false here, while Android's performClick runs the click listener
        // whatever the enabled state.
        if (!Enabled || Click == null)
            return false;
        Click(this, EventArgs.Empty);
        return true;
    }

    /// <summary>The visible part of the window this view is in: the whole root view here (no keyboard covers it).</summary>
    public void GetWindowVisibleDisplayFrame(Android.Graphics.Rect outRect) =>
        outRect.Set(new Android.Graphics.Rect(0, 0, RootView.Width, RootView.Height));

    public View? FindViewById(int id) => FindViewTraversal(id);

    public T? FindViewById<T>(int id) where T : View => FindViewById(id) as T;

    internal virtual View? FindViewTraversal(int id) => Id == id ? this : null;
}

public class ViewGroup : View
{
    readonly List<View> _children = new();

    public ViewGroup(Context? context) : base(context) { }

    public int ChildCount => _children.Count;

    public View? GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

    public void AddView(View? child)
    {
        ArgumentNullException.ThrowIfNull(child);
        // A child that already has a parent is taken without complaint here, while Android's
        // addView throws IllegalStateException for it.
        child.Parent = this;
        _children.Add(child);
    }

    internal override View? FindViewTraversal(int id)
    {
        if (Id == id)
            return this;
        foreach (var child in _children)
            if (child.FindViewTraversal(id) is { } found)
                return found;
        return null;
    }
}

public class ViewTreeObserver : Java.Lang.Object
{
    public event EventHandler? GlobalLayout;

    /// <summary>Runs a layout pass's listeners.</summary>
    public void DispatchOnGlobalLayout() => GlobalLayout?.Invoke(this, EventArgs.Empty);
}

/// <summary>Builds views from the layout files of the app's resources (see Android.Content.Res.Resources).</summary>
public class LayoutInflater : Java.Lang.Object
{
    const string AndroidNs = "http://schemas.android.com/apk/res/android";

    readonly Context _context;

    LayoutInflater(Context context) => _context = context;

    public static LayoutInflater? From(Context? context) => context == null ? null : new LayoutInflater(context);

    public View? Inflate(int resource, ViewGroup? root)
    {
        var (type, name) = Resources.Lookup(resource);
        if (type != "layout")
            throw new Resources.NotFoundException($"Resource ID #0x{resource:x} is not a layout");
        var doc = Resources.OpenXml($"layout/{name}.xml") ?? throw new Resources.NotFoundException($"layout/{name}");
        var view = Build(doc.Root!);
        if (root != null)
        {
            root.AddView(view);
            return root;
        }
        return view;
    }

    View Build(XElement element)
    {
        var view = Create(element);
        foreach (var attribute in element.Attributes().Where(a => a.Name.NamespaceName == AndroidNs))
            Apply(view, attribute.Name.LocalName, attribute.Value);
        foreach (var child in element.Elements())
        {
            if (view is not ViewGroup group)
                throw new InvalidOperationException($"<{element.Name.LocalName}> cannot hold child views");
            group.AddView(Build(child));
        }
        return view;
    }

    static readonly Type[] ViewTypes = typeof(View).Assembly.GetTypes()
        .Where(t => t.IsPublic && typeof(View).IsAssignableFrom(t) && !t.IsAbstract).ToArray();

    View Create(XElement element)
    {
        // "EditText", "LinearLayout" or a full class name such as "androidx.appcompat.widget.AppCompatEditText".
        var simple = element.Name.LocalName.Split('.').Last();
        // An unknown tag becomes a plain View or ViewGroup here, while Android's inflater throws
        // an InflateException for a class it cannot find.
        var type = ViewTypes.FirstOrDefault(t => string.Equals(t.Name, simple, StringComparison.OrdinalIgnoreCase))
            ?? (element.HasElements ? typeof(ViewGroup) : typeof(View));
        return (View)Activator.CreateInstance(type, _context)!;
    }

    void Apply(View view, string attribute, string value)
    {
        // Only these attributes take effect; any other android: attribute, such as layout sizes,
        // margins or inputType, is ignored here, where Android applies it.
        switch (attribute)
        {
            case "id":
                view.Id = Resources.GetId("id", value[(value.IndexOf('/') + 1)..]);
                break;
            case "visibility":
                view.Visibility = Enum.Parse<ViewStates>(value, ignoreCase: true);
                break;
            case "enabled":
                view.Enabled = bool.Parse(value);
                break;
            case "text" when view is Android.Widget.TextView text:
                text.Text = value.StartsWith("@string/") ? _context.GetString(Resources.GetId("string", value[8..])) : value;
                break;
            case "hint" when view is Android.Widget.TextView text:
                text.Hint = value.StartsWith("@string/") ? _context.GetString(Resources.GetId("string", value[8..])) : value;
                break;
            case "src" when view is Android.Widget.ImageView image && value.StartsWith("@drawable/"):
                image.SetImageResource(Resources.GetId("drawable", value[10..]));
                break;
        }
    }
}

public class Window : Java.Lang.Object
{
    internal Window(Context context) => DecorView = new ViewGroup(context);

    public View DecorView { get; }

    public SoftInput SoftInputMode { get; private set; }

    public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
}

public interface IWindowManager : Android.Runtime.IJavaObject
{
    Display? DefaultDisplay { get; }
}

/// <summary>The window service; its display turns when a host sets Rotation.</summary>
public class WindowManager : Java.Lang.Object, IWindowManager
{
    public Display? DefaultDisplay { get; } = new Display();
}

public class Display : Java.Lang.Object
{
    public SurfaceOrientation Rotation { get; set; } = SurfaceOrientation.Rotation0;
}
