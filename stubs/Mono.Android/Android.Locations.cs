// Stand-in for Mono.Android's Android.Locations: the location providers' switches (on unless a host turns one off).
namespace Android.Locations;

public class LocationManager : Java.Lang.Object
{
    public const string GpsProvider = "gps";
    public const string NetworkProvider = "network";

    readonly HashSet<string> _disabled = new();

    public bool IsProviderEnabled(string provider)
    {
        lock (_disabled) return !_disabled.Contains(provider);
    }

    /// <summary>Turns a provider on or off as the user would in the phone's settings.</summary>
    public void SetProviderEnabled(string provider, bool enabled)
    {
        lock (_disabled)
        {
            if (enabled) _disabled.Remove(provider); else _disabled.Add(provider);
        }
    }
}
