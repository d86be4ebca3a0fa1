// Stand-in for Mono.Android's Android.Content: contexts, intents and dialog interfaces.
using Android.App;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content;

public abstract class Context : Java.Lang.Object
{
    public const string BluetoothService = "bluetooth";
    public const string LocationService = "location";
    public const string PowerService = "power";
    public const string WindowService = "window";
    public const string InputMethodService = "input_method";
    public const string NfcService = "nfc";
    public const string TelephonyService = "phone";
    public const string VibratorService = "vibrator";

    static readonly ContentResolver _contentResolver = new();
    static readonly PackageManager _packageManager = new();

    public virtual string? PackageName => AndroidHost.PackageName;

    public virtual Context? ApplicationContext => Application.Context;

    public virtual PackageManager? PackageManager => _packageManager;

    public virtual ContentResolver? ContentResolver => _contentResolver;

    /// <summary>
    /// Every context here hands out Resources.System, which in this stub holds the app's own
    /// resources; on Android, Resources.getSystem() holds only the system's resources, not the
    /// app's.
    /// </summary>
    public virtual Resources Resources => Resources.System;

    /// <summary>The app's private files folder, /data/data/&lt;package&gt;/files (created on first use).</summary>
    public virtual Java.IO.File? FilesDir
    {
        get
        {
            var dir = new Java.IO.File($"/data/data/{PackageName}/files");
            dir.Mkdirs();
            return dir;
        }
    }

    public virtual Java.Lang.Object? GetSystemService(string name) => AndroidHost.GetSystemService(name);

    public virtual void StartActivity(Intent? intent)
    {
        ArgumentNullException.ThrowIfNull(intent);
        AndroidHost.StartActivity(intent);
    }

    /// <summary>
    /// Checks only the app's own permission, the same as CheckSelfPermission, whereas Android also
    /// passes when a calling process over IPC holds it.
    /// </summary>
    public virtual Permission CheckCallingOrSelfPermission(string permission) => AndroidHost.CheckPermission(permission);

    public virtual Permission CheckSelfPermission(string permission) => AndroidHost.CheckPermission(permission);

    public string GetString(int resId) => Resources.GetString(resId);
}

public class ContextWrapper : Context
{
    readonly Context? _base;

    public ContextWrapper(Context? @base) => _base = @base;

    public Context? BaseContext => _base;

    public override void StartActivity(Intent? intent)
    {
        // Only StartActivity is passed to the wrapped context; PackageName, Resources, system
        // services and the rest come from Context's shared defaults, whereas Android's
        // ContextWrapper forwards all of them to its base.
        if (_base != null) _base.StartActivity(intent); else base.StartActivity(intent);
    }
}

/// <summary>Holds the system's settings table (Settings.Secure reads it).</summary>
public class ContentResolver : Java.Lang.Object
{
    readonly Dictionary<string, string> _secure = new();

    internal string? GetSecure(string name)
    {
        lock (_secure)
        {
            // Only android_id is known here, so any other secure setting reads as null, while
            // Android holds many such settings.
            if (!_secure.TryGetValue(name, out var value) && name == Provider.Settings.Secure.AndroidId)
            {
                // Made once per stand-in folder, like the id a phone makes on first boot.
                var file = new Java.IO.File("/data/system/android_id").AbsolutePath;
                if (File.Exists(file))
                    value = File.ReadAllText(file).Trim();
                else
                {
                    value = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
                    Directory.CreateDirectory(Path.GetDirectoryName(file)!);
                    File.WriteAllText(file, value);
                }
                _secure[name] = value;
            }
            return value;
        }
    }
}

[Flags]
public enum ActivityFlags
{
    NewTask = 0x10000000,
    ClearTop = 0x04000000,
    SingleTop = 0x20000000,
}

public class Intent : Java.Lang.Object
{
    public const string ActionView = "android.intent.action.VIEW";
    public const string ActionMain = "android.intent.action.MAIN";
    public const string ActionSend = "android.intent.action.SEND";
    public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
    public const string ActionSendto = "android.intent.action.SENDTO";
    public const string ActionDial = "android.intent.action.DIAL";
    public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
    public const string ExtraEmail = "android.intent.extra.EMAIL";
    public const string ExtraSubject = "android.intent.extra.SUBJECT";
    public const string ExtraText = "android.intent.extra.TEXT";
    public const string ExtraStream = "android.intent.extra.STREAM";
    public const string ExtraTitle = "android.intent.extra.TITLE";

    readonly Dictionary<string, object?> _extras = new();

    public Intent() { }

    public Intent(string? action) => Action = action;

    public Intent(string? action, Android.Net.Uri? uri)
    {
        Action = action;
        Data = uri;
    }

    public string? Action { get; set; }

    public Android.Net.Uri? Data { get; set; }

    public string? Package { get; private set; }

    public ComponentName? Component { get; private set; }

    public ActivityFlags Flags { get; private set; }

    public Intent SetAction(string? action) { Action = action; return this; }

    public Intent SetData(Android.Net.Uri? data) { Data = data; return this; }

    public Intent SetPackage(string? packageName) { Package = packageName; return this; }

    public Intent SetComponent(ComponentName? component) { Component = component; return this; }

    public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

    public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

    /// <summary>Puts an extra of any kind (a string, a Parcelable such as an NFC tag, …).</summary>
    public Intent PutExtra(string? name, object? value)
    {
        _extras[name ?? string.Empty] = value;
        return this;
    }

    public bool HasExtra(string? name) => _extras.ContainsKey(name ?? string.Empty);

    public string? GetStringExtra(string? name) => _extras.GetValueOrDefault(name ?? string.Empty) as string;

    public string[]? GetStringArrayExtra(string? name) => _extras.GetValueOrDefault(name ?? string.Empty) as string[];

    public System.Collections.IList? GetParcelableArrayListExtra(string? name) => _extras.GetValueOrDefault(name ?? string.Empty) as System.Collections.IList;

    public Java.Lang.Object? GetParcelableExtra(string? name) => _extras.GetValueOrDefault(name ?? string.Empty) as Java.Lang.Object;

    public T? GetParcelableExtra<T>(string? name) where T : class => _extras.GetValueOrDefault(name ?? string.Empty) as T;

    public override string ToString() => $"Intent {{ act={Action} dat={Data} pkg={Package} cmp={Component} }}";
}

public class ComponentName : Java.Lang.Object
{
    public ComponentName(string pkg, string cls)
    {
        PackageName = pkg;
        ClassName = cls;
    }

    public string PackageName { get; }

    public string ClassName { get; }

    /// <summary>
    /// Gives "package/class", which is Android's flattenToString form; Android's toString wraps it
    /// as ComponentInfo{package/class}.
    /// </summary>
    public override string ToString() => PackageName + "/" + ClassName;
}

public enum DialogButtonType
{
    Positive = -1,
    Negative = -2,
    Neutral = -3,
}

public class DialogClickEventArgs : EventArgs
{
    public DialogClickEventArgs(int which) => Which = which;

    public int Which { get; }
}

public interface IDialogInterface : Android.Runtime.IJavaObject
{
    void Cancel();
    void Dismiss();
}

public interface IDialogInterfaceOnClickListener : Android.Runtime.IJavaObject
{
    void OnClick(IDialogInterface? dialog, int which);
}
