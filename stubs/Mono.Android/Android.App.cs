// Stand-in for Mono.Android's Android.App: the application, activities and alert dialogs.
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App;

public class Application : ContextWrapper
{
    static Context? _default;

    internal static Application? Instance;

    public Application() : base(null) { }

    protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(null) { }

    /// <summary>The application's context; before an application object exists, a plain one.</summary>
    public static Context Context => Instance ?? (_default ??= new ContextWrapper(null));

    public virtual void OnCreate() { }
}

public class Activity : ContextWrapper
{
    public Activity() : base(null)
    {
        Window = new Window(this);
    }

    public Window? Window { get; }

    public Intent? Intent { get; set; }

    public Content.PM.ScreenOrientation RequestedOrientation { get; set; } = Content.PM.ScreenOrientation.Unspecified;

    public bool IsFinishing { get; private set; }

    /// <summary>
    /// These callbacks are empty and nothing checks that an override calls base, whereas Android
    /// throws SuperNotCalledException when an activity's OnCreate or OnResume skips it.
    /// </summary>
    protected virtual void OnCreate(Bundle? savedInstanceState) { }

    protected virtual void OnStart() { }

    protected virtual void OnResume() { }

    protected virtual void OnPause() { }

    protected virtual void OnDestroy() { }

    protected virtual void OnNewIntent(Intent? intent) { }

    public virtual bool OnKeyDown(Keycode keyCode, KeyEvent? e) => false;

    public virtual bool OnKeyUp(Keycode keyCode, KeyEvent? e) => false;

    public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Content.PM.Permission[] grantResults) { }

    public virtual void OnConfigurationChanged(Content.Res.Configuration newConfig) { }

    /// <summary>
    /// With no main looper at all, the action runs at once on the calling thread.
    /// </summary>
    public void RunOnUiThread(Action action)
    {
        var main = Looper.MainLooper;
        if (main == null || main.IsCurrentThread)
            action();
        else
            main.Post(action);
    }

    /// <summary>
    /// Unlike Android, which pauses and destroys a finished activity later, this runs OnPause and
    /// OnDestroy at once and clears the host's current activity.
    /// </summary>
    public virtual void Finish()
    {
        IsFinishing = true;
        OnPause();
        OnDestroy();
        if (AndroidHost.CurrentActivity == this)
            AndroidHost.SetCurrentActivity(null);
    }

    /// <summary>
    /// The host calls these in place of the system; each runs one callback and nothing enforces
    /// Android's create, start, resume order.
    /// </summary>
    internal void PerformCreate(Bundle? savedInstanceState)
    {
        AndroidHost.SetCurrentActivity(this);
        OnCreate(savedInstanceState);
    }

    internal void PerformStart() => OnStart();

    internal void PerformResume()
    {
        AndroidHost.SetCurrentActivity(this);
        OnResume();
    }

    internal void PerformNewIntent(Intent intent)
    {
        OnNewIntent(intent);
    }
}

/// <summary>
/// An alert dialog. Shown dialogs stay listed in ShownDialogs with their title, message, view
/// and buttons; a caller presses a button with Press (or GetButton(…).PerformClick()).
/// </summary>
public class AlertDialog : Java.Lang.Object, IDialogInterface
{
    static readonly List<AlertDialog> _shown = new();

    readonly Context _context;
    readonly Dictionary<DialogButtonType, (string? text, Action<AlertDialog, int>? onClick)> _buttons;
    readonly Dictionary<DialogButtonType, Button> _buttonViews = new();

    AlertDialog(Builder builder)
    {
        _context = builder.Context;
        Title = builder.Title;
        Message = builder.Message;
        View = builder.View;
        Cancelable = builder.Cancelable;
        _buttons = new(builder.Buttons);
    }

    /// <summary>Every dialog shown so far, in order.</summary>
    public static IReadOnlyList<AlertDialog> ShownDialogs
    {
        get { lock (_shown) return _shown.ToArray(); }
    }

    /// <summary>The last shown dialog that still shows, or null.</summary>
    public static AlertDialog? Showing
    {
        get { lock (_shown) return _shown.LastOrDefault(d => d.IsShowing); }
    }

    public string? Title { get; }

    public string? Message { get; }

    public View? View { get; }

    public bool Cancelable { get; }

    public bool IsShowing { get; private set; }

    /// <summary>The text of a button, or null when the dialog has none of that type.</summary>
    public string? ButtonText(DialogButtonType which) => _buttons.TryGetValue(which, out var b) ? b.text : null;

    public void Show()
    {
        if (IsShowing)
            return;
        foreach (var (which, (text, onClick)) in _buttons)
        {
            var button = new Button(_context) { Text = text };
            button.Click += (_, _) => Press(which);
            _buttonViews[which] = button;
        }
        IsShowing = true;
        lock (_shown) _shown.Add(this);
        Console.WriteLine($"[dialog] {Title} {Message}".TrimEnd());
    }

    /// <summary>The button view of a shown dialog; null before Show or when there is no such button.</summary>
    public Button? GetButton(int whichButton) =>
        IsShowing && _buttonViews.TryGetValue((DialogButtonType)whichButton, out var b) ? b : null;

    /// <summary>Presses a button as the user would: its listener runs, then the dialog closes.</summary>
    public void Press(DialogButtonType which)
    {
        if (!IsShowing)
            throw new InvalidOperationException("The dialog does not show.");
        if (!_buttons.TryGetValue(which, out var button))
            throw new InvalidOperationException($"The dialog has no {which} button.");
        button.onClick?.Invoke(this, (int)which);
        Dismiss();
    }

    /// <summary>
    /// Only clears IsShowing, with no dismiss or cancel listener to run, and Cancel does just the
    /// same.
    /// </summary>
    public void Dismiss() => IsShowing = false;

    public void Cancel() => Dismiss();

    public class Builder : Java.Lang.Object
    {
        internal readonly Dictionary<DialogButtonType, (string?, Action<AlertDialog, int>?)> Buttons = new();

        /// <summary>
        /// A null context falls back to Application.Context here, where Android's builder fails on
        /// a null context.
        /// </summary>
        public Builder(Context? context) => Context = context ?? Application.Context;

        public Context Context { get; }
        internal string? Title;
        internal string? Message;
        internal View? View;
        internal bool Cancelable = true;

        public Builder? SetTitle(string? title) { Title = title; return this; }

        public Builder? SetMessage(string? message) { Message = message; return this; }

        public Builder? SetView(View? view) { View = view; return this; }

        public Builder? SetCancelable(bool cancelable) { Cancelable = cancelable; return this; }

        public Builder? SetPositiveButton(string? text, EventHandler<DialogClickEventArgs>? handler) =>
            SetButton(DialogButtonType.Positive, text, handler);

        public Builder? SetNegativeButton(string? text, EventHandler<DialogClickEventArgs>? handler) =>
            SetButton(DialogButtonType.Negative, text, handler);

        public Builder? SetNeutralButton(string? text, EventHandler<DialogClickEventArgs>? handler) =>
            SetButton(DialogButtonType.Neutral, text, handler);

        public Builder? SetPositiveButton(int textId, IDialogInterfaceOnClickListener? listener) =>
            SetButton(DialogButtonType.Positive, Context.GetString(textId), listener);

        public Builder? SetNegativeButton(int textId, IDialogInterfaceOnClickListener? listener) =>
            SetButton(DialogButtonType.Negative, Context.GetString(textId), listener);

        Builder SetButton(DialogButtonType which, string? text, EventHandler<DialogClickEventArgs>? handler)
        {
            Buttons[which] = (text, handler == null ? null : (dialog, w) => handler(dialog, new DialogClickEventArgs(w)));
            return this;
        }

        Builder SetButton(DialogButtonType which, string? text, IDialogInterfaceOnClickListener? listener)
        {
            Buttons[which] = (text, listener == null ? null : (dialog, w) => listener.OnClick(dialog, w));
            return this;
        }

        public AlertDialog? Create() => new AlertDialog(this);

        public AlertDialog? Show()
        {
            var dialog = Create()!;
            dialog.Show();
            return dialog;
        }
    }
}
