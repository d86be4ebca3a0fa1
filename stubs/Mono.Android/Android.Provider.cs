// Stand-in for Mono.Android's Android.Provider.Settings: settings screens' actions and the secure settings table.
namespace Android.Provider;

public class Settings : Java.Lang.Object
{
    public const string ActionSettings = "android.settings.SETTINGS";
    public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    public const string ActionRequestIgnoreBatteryOptimizations = "android.settings.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS";
    public const string ActionNfcSettings = "android.settings.NFC_SETTINGS";
    public const string ActionWirelessSettings = "android.settings.WIRELESS_SETTINGS";

    public class Secure : Java.Lang.Object
    {
        public const string AndroidId = "android_id";

        /// <summary>
        /// A null resolver gives null here; Android's Settings.Secure.getString throws on it.
        /// </summary>
        public static string? GetString(Android.Content.ContentResolver? resolver, string? name) =>
            name == null ? null : resolver?.GetSecure(name);
    }
}
