using Android.App;
using Android.Runtime;

namespace BelleVan.Host;

/// <summary>
/// Plays the phone's part for the app, as Android and MAUI's Android renderer do: installs the
/// package, starts the main loop, creates the app's MainApplication and MainActivity, and shows
/// the activity's window (the window gets the activity's MAUI context, is created and activated,
/// and the shell's current page is built and appears).
/// </summary>
public static class AndroidPhone
{
    /// <summary>The app's package (the manifest's): the Android folders the app writes are under it.</summary>
    public const string PackageName = "ru.melrera.DrameTo";

    public static MainActivity? Activity { get; private set; }

    /// <summary>Starts the app; a second call finds it running and does nothing.</summary>
    public static void Start()
    {
        if (Activity != null)
            return;
        AndroidHost.PackageName = PackageName;
        AndroidHost.StartMainLoop();
        AndroidHost.InvokeOnMainThreadAsync(() =>
        {
            AndroidHost.CreateApplication(() => new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
            CarouselViews.Attach(Microsoft.Maui.Controls.Application.Current!);
            Activity = AndroidHost.LaunchActivity(new MainActivity());
            Show(Activity);
        }).Wait();
    }

    /// <summary>What the renderer does when the activity's window is shown.</summary>
    static void Show(MainActivity activity)
    {
        var window = (Window)activity.MauiWindow!;
        window.Handler = new WindowHandler(new MauiContext(IPlatformApplication.Current!.Services));
        ((IWindow)window).Created();
        ((IWindow)window).Activated();
        if (window.Page is Shell shell && shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content)
            content.GetOrCreateContent();
    }

    /// <summary>The window's handler: it gives the window's elements the activity's MAUI context.</summary>
    sealed class WindowHandler(IMauiContext mauiContext) : IElementHandler
    {
        public object? PlatformView => null;

        public IElement? VirtualView { get; private set; }

        public IMauiContext? MauiContext { get; private set; } = mauiContext;

        public void SetMauiContext(IMauiContext context) => MauiContext = context;

        public void SetVirtualView(IElement view) => VirtualView = view;

        public void UpdateValue(string property) { }

        public void Invoke(string command, object? args = null) { }

        public void DisconnectHandler() => VirtualView = null;
    }

    /// <summary>The page in front: the shell's current page, or the window's page.</summary>
    public static Page? CurrentPage =>
        (Activity?.MauiWindow as Window)?.Page is Shell shell ? shell.CurrentPage : (Activity?.MauiWindow as Window)?.Page;

    /// <summary>Reads the page in front.</summary>
    public static Screen ReadScreen() => OnMainThread(() => CurrentPage is { } page ? Screen.Read(page) : new Screen("", [], []));

    /// <summary>Reads the page in front until it shows what is asked, or the time is up.</summary>
    public static Screen WaitForScreen(Func<Screen, bool> shows, TimeSpan timeout)
    {
        var end = DateTime.UtcNow + timeout;
        var screen = ReadScreen();
        while (!shows(screen) && DateTime.UtcNow < end)
        {
            Thread.Sleep(200);
            screen = ReadScreen();
        }
        return screen;
    }

    /// <summary>Runs a function on the main thread and returns its result.</summary>
    public static T OnMainThread<T>(Func<T> function) =>
        AndroidHost.InvokeOnMainThreadAsync(() => Task.FromResult(function())).GetAwaiter().GetResult();
}
