// Stand-in for Mono.Android's Android.Content.PM: permissions and the package manager.
using Android.App;

namespace Android.Content.PM;

public enum Permission
{
    Granted = 0,
    Denied = -1,
}

[Flags]
public enum PackageInfoFlags
{
    MetaData = 0x80,
    MatchDefaultOnly = 0x10000,
}

public enum ScreenOrientation
{
    Unspecified = -1,
    Landscape = 0,
    Portrait = 1,
}

public class ResolveInfo : Java.Lang.Object
{
    internal ResolveInfo(string packageName) => PackageName = packageName;

    public string PackageName { get; }
}

public class PackageInfo : Java.Lang.Object
{
    public string? PackageName { get; internal set; }

    public string? VersionName { get; internal set; }
}

public class PackageManager : Java.Lang.Object
{
    // The phone comes with its maps app.
    readonly HashSet<string> _installed = new() { "com.google.android.apps.maps" };

    /// <summary>Installs (or removes) another app on the phone, so that intents aimed at its package resolve.</summary>
    public void SetInstalled(string packageName, bool installed)
    {
        lock (_installed)
        {
            if (installed) _installed.Add(packageName); else _installed.Remove(packageName);
        }
    }

    /// <summary>The activities of installed apps that take the intent (by its package or component).</summary>
    public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
    {
        var package = intent.Component?.PackageName ?? intent.Package;
        lock (_installed)
            return package != null && _installed.Contains(package) ? new List<ResolveInfo> { new(package) } : new List<ResolveInfo>();
    }

    public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
    {
        if (packageName == AndroidHost.PackageName)
            return new PackageInfo { PackageName = packageName, VersionName = AndroidHost.VersionName };
        lock (_installed)
            if (_installed.Contains(packageName))
                return new PackageInfo { PackageName = packageName };
        throw new NameNotFoundException(packageName);
    }

    public class NameNotFoundException : Java.Lang.Exception
    {
        public NameNotFoundException(string? name) : base(name) { }
    }
}
