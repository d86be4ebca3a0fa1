// Stand-in control panel (no Android counterpart): what a host or test uses to play the Android system's part.
using Android.Content;
using Android.OS;

namespace Android.App;

/// <summary>
/// The Android system as far as the stand-in plays it: the main loop, the app's package, the
/// folder that holds Android's file system, the activity lifecycle, and what was shown or started.
/// </summary>
public static class AndroidHost
{
    static string? _root;
    static readonly List<Intent> _startedActivities = new();
    static readonly HashSet<string> _revoked = new();
    static readonly Dictionary<string, Java.Lang.Object> _services = new();

    /// <summary>The app's package name (the manifest's package); by default the entry assembly's name.</summary>
    public static string PackageName { get; set; } =
        System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? "app";

    /// <summary>The app's version name (the manifest's versionName); by default the entry assembly's version.</summary>
    public static string VersionName { get; set; } =
        System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "1.0.0";

    /// <summary>
    /// The real folder that holds Android's file system ("/data/data/…", "/storage/emulated/0/…").
    /// Default: ~/.android-standin, or the ANDROID_STANDIN_ROOT environment variable.
    /// </summary>
    public static string FileSystemRoot
    {
        get => _root ??= System.IO.Path.GetFullPath(
            System.Environment.GetEnvironmentVariable("ANDROID_STANDIN_ROOT") is { Length: > 0 } env
                ? env
                : System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".android-standin"));
        set => _root = System.IO.Path.GetFullPath(value);
    }

    /// <summary>Starts the main thread (a thread running the main Looper) if it does not run yet.</summary>
    public static Looper StartMainLoop() => Looper.StartMainLooper();

    /// <summary>Makes the calling thread the main thread, posts start to it and runs the loop until QuitMainLoop.</summary>
    public static void RunMainLoop(Action start)
    {
        Looper.PrepareMainLooper();
        Looper.MainLooper!.Post(start);
        Looper.Loop();
    }

    public static void QuitMainLoop() => Looper.MainLooper?.Quit();

    static Looper Main => Looper.MainLooper ?? StartMainLoop();

    /// <summary>Posts an action to the main thread.</summary>
    public static void Post(Action action) => Main.Post(action);

    /// <summary>Runs an action on the main thread; the task ends when it has run.</summary>
    public static Task InvokeOnMainThreadAsync(Action action) => Main.InvokeAsync(action);

    /// <summary>Runs an async function on the main thread; the task ends when its task ends.</summary>
    public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> function) => Main.InvokeAsync(function);

    public static Task InvokeOnMainThreadAsync(Func<Task> function) => Main.InvokeAsync(function);

    /// <summary>Creates the application object as Android does at process start, then calls its OnCreate.</summary>
    public static T CreateApplication<T>(Func<T> create) where T : Application
    {
        var app = create();
        Application.Instance = app;
        app.OnCreate();
        return app;
    }

    /// <summary>Starts an activity as Android does: OnCreate, OnStart, OnResume; it becomes the current activity.</summary>
    public static T LaunchActivity<T>(T activity, Intent? intent = null, Bundle? savedInstanceState = null) where T : Activity
    {
        activity.Intent = intent ?? new Intent(Intent.ActionMain);
        activity.PerformCreate(savedInstanceState);
        activity.PerformStart();
        activity.PerformResume();
        return activity;
    }

    /// <summary>Hands a new intent (a tapped NFC tag, say) to the current activity.</summary>
    public static void DeliverNewIntent(Intent intent)
    {
        var activity = CurrentActivity ?? throw new InvalidOperationException("No activity runs.");
        activity.PerformNewIntent(intent);
    }

    /// <summary>Presses and releases a hardware key on the current activity; true when the activity took it.</summary>
    public static bool PressKey(Android.Views.Keycode keycode)
    {
        var activity = CurrentActivity ?? throw new InvalidOperationException("No activity runs.");
        var down = activity.OnKeyDown(keycode, new Android.Views.KeyEvent(Android.Views.KeyEventActions.Down, keycode));
        var up = activity.OnKeyUp(keycode, new Android.Views.KeyEvent(Android.Views.KeyEventActions.Up, keycode));
        return down || up;
    }

    /// <summary>The activity in front (MAUI's Platform.CurrentActivity).</summary>
    public static Activity? CurrentActivity { get; private set; }

    static TaskCompletionSource<Activity> _activityReady = new(TaskCreationOptions.RunContinuationsAsynchronously);

    internal static void SetCurrentActivity(Activity? activity)
    {
        CurrentActivity = activity;
        if (activity != null)
        {
            // An activity that comes to the front is the one waited for from then on.
            if (_activityReady.Task.IsCompleted)
                _activityReady = new(TaskCreationOptions.RunContinuationsAsynchronously);
            _activityReady.TrySetResult(activity);
        }
        else if (_activityReady.Task.IsCompleted)
            _activityReady = new(TaskCreationOptions.RunContinuationsAsynchronously);
    }

    internal static Task<Activity> WaitForActivityAsync(CancellationToken cancelToken) =>
        _activityReady.Task.WaitAsync(cancelToken);

    /// <summary>Intents the app started (settings screens, other apps), in order.</summary>
    public static IReadOnlyList<Intent> StartedActivities
    {
        get { lock (_startedActivities) return _startedActivities.ToArray(); }
    }

    internal static void StartActivity(Intent intent)
    {
        lock (_startedActivities) _startedActivities.Add(intent);
    }

    static readonly Dictionary<Intent, TaskCompletionSource<Intent?>> _results = new();

    /// <summary>Starts an activity that gives back a result (the document picker, say): the task ends with its data, or null when the user cancels.</summary>
    internal static Task<Intent?> StartActivityForResult(Intent intent)
    {
        var result = new TaskCompletionSource<Intent?>(TaskCreationOptions.RunContinuationsAsynchronously);
        lock (_startedActivities) _results[intent] = result;
        StartActivity(intent);
        return result.Task;
    }

    /// <summary>The user ends a started activity that gives back a result: with its data (a picked file's URI in Data), or null to cancel.</summary>
    public static void SetActivityResult(Intent started, Intent? data)
    {
        TaskCompletionSource<Intent?>? result;
        lock (_startedActivities) _results.Remove(started, out result);
        result?.TrySetResult(data);
    }

    /// <summary>Takes a permission from the app (all are granted otherwise), or gives it back.</summary>
    public static void SetPermissionGranted(string permission, bool granted)
    {
        Action[] answers;
        lock (_revoked)
        {
            if (granted) _revoked.Remove(permission); else _revoked.Add(permission);
            answers = _permissionRequests.Where(r => !r.Permissions.Any(_revoked.Contains)).Select(r => r.Answer).ToArray();
            _permissionRequests.RemoveAll(r => answers.Contains(r.Answer));
        }
        foreach (var answer in answers)
            answer();
    }

    static readonly List<(string[] Permissions, Action Answer)> _permissionRequests = new();

    /// <summary>A permission request the user answers once all its permissions are granted.</summary>
    internal static void WaitForPermissions(string[] permissions, Action answer)
    {
        lock (_revoked)
            _permissionRequests.Add((permissions, answer));
    }

    internal static Content.PM.Permission CheckPermission(string? permission)
    {
        lock (_revoked)
            return permission != null && _revoked.Contains(permission) ? Content.PM.Permission.Denied : Content.PM.Permission.Granted;
    }

    /// <summary>The system service of that name (Context.BluetoothService, …), one per process.</summary>
    public static Java.Lang.Object? GetSystemService(string name)
    {
        lock (_services)
        {
            if (!_services.TryGetValue(name, out var service))
            {
                service = name switch
                {
                    Context.BluetoothService => new Bluetooth.BluetoothManager(),
                    Context.LocationService => new Locations.LocationManager(),
                    Context.PowerService => new PowerManager(),
                    Context.WindowService => new Views.WindowManager(),
                    Context.InputMethodService => new Views.InputMethods.InputMethodManager(),
                    Context.TelephonyService => new Telephony.TelephonyManager(),
                    Context.VibratorService => new Vibrator(),
                    _ => null,
                };
                if (service == null)
                    return null;
                _services[name] = service;
            }
            return service;
        }
    }
}
