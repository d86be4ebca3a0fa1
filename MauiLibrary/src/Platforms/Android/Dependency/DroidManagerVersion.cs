/*
 * Reads the app's version name from the Android package manager for the running package.
 */
using Android.Content.PM;
using MauiLibrary.Dependency;

namespace MauiLibrary.Platforms.Android.Dependency
{
    class DroidManagerVersion : IManagerVersion
    {
        public string Version
        {
            get
            {
                // Any failure in the package lookup yields an empty string instead of an exception
                // reaching the caller.
                try
                {
                    var context = global::Android.App.Application.Context;
                    var current = context.PackageManager.GetPackageInfo(context.PackageName, PackageInfoFlags.MetaData).VersionName;

                    return current;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }
    }
}
