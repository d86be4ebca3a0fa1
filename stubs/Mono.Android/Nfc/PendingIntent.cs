// Stand-in for Mono.Android's PendingIntent and IntentFilter, the pieces foreground dispatch takes.
using Android.Content;

namespace Android.App
{
    /// <summary>An intent that the system sends later on the app's behalf.</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent? intent) => Intent = intent;

        internal Intent? Intent { get; }

        public static PendingIntent? GetActivity(Context? context, int requestCode, Intent? intent, PendingIntentFlags flags) =>
            new PendingIntent(intent);
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x08000000,
        Immutable = 0x04000000,
        Mutable = 0x02000000,
    }
}

namespace Android.Content
{
    /// <summary>Which intents an activity takes; foreground dispatch with none takes every tag.</summary>
    public sealed class IntentFilter : Java.Lang.Object
    {
    }
}
