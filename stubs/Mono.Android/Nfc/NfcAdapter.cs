// Stand-in for Mono.Android's Android.Nfc.NfcAdapter: the phone's NFC controller, with foreground dispatch.
using Android.App;
using Android.Content;

namespace Android.Nfc;

/// <summary>
/// The phone's NFC controller. A host or test says whether the phone has one and whether it is
/// switched on, and holds a tag to the phone with TapTag.
/// </summary>
public sealed class NfcAdapter : Java.Lang.Object
{
    public const string ActionTagDiscovered = "android.nfc.action.TAG_DISCOVERED";
    public const string ExtraTag = "android.nfc.extra.TAG";

    static NfcAdapter? _default = new();

    readonly object _lock = new();
    Activity? _dispatchActivity;
    PendingIntent? _dispatchIntent;

    NfcAdapter() { }

    /// <summary>Stand-in: whether the phone has an NFC controller (it has by default).</summary>
    public static bool HasNfc
    {
        get => _default != null;
        set => _default = value ? _default ?? new NfcAdapter() : null;
    }

    /// <summary>The phone's adapter; null when the phone has no NFC.</summary>
    public static NfcAdapter? GetDefaultAdapter(Context? context) => _default;

    /// <summary>NFC switched on in the settings; a host or test may switch it.</summary>
    public bool IsEnabled { get; set; } = true;

    /// <summary>The activity gets every tag discovered, as a new intent sent through the pending intent.</summary>
    public void EnableForegroundDispatch(Activity activity, PendingIntent? intent, IntentFilter[]? filters, string[][]? techLists)
    {
        if (activity == null || intent == null)
            throw new ArgumentNullException(activity == null ? nameof(activity) : nameof(intent));
        if (AndroidHost.CurrentActivity != activity)
            throw new Java.Lang.IllegalStateException("Foreground dispatch can only be enabled when your activity is resumed");
        lock (_lock)
        {
            _dispatchActivity = activity;
            _dispatchIntent = intent;
        }
    }

    public void DisableForegroundDispatch(Activity activity)
    {
        lock (_lock)
        {
            if (_dispatchActivity == activity)
            {
                _dispatchActivity = null;
                _dispatchIntent = null;
            }
        }
    }

    /// <summary>
    /// Stand-in: the user holds the tag to the phone. With NFC on and an activity in front that
    /// enabled foreground dispatch, the activity gets the intent Android sends (the pending
    /// intent's, with ACTION_TAG_DISCOVERED and EXTRA_TAG) on the main thread. False
    /// when nothing received the tag.
    /// </summary>
    public bool TapTag(Tag tag)
    {
        Activity? activity;
        PendingIntent? pending;
        lock (_lock)
        {
            activity = _dispatchActivity;
            pending = _dispatchIntent;
        }
        if (!IsEnabled || activity == null || pending == null || AndroidHost.CurrentActivity != activity)
            return false;
        var intent = new Intent(ActionTagDiscovered);
        if (pending.Intent?.Component is ComponentName component)
            intent.SetComponent(component);
        intent.PutExtra(ExtraTag, tag);
        AndroidHost.Post(() => AndroidHost.DeliverNewIntent(intent));
        return true;
    }
}
