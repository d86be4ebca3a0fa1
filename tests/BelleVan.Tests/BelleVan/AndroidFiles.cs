using Android.App;

namespace BelleVan.Tests.BelleVan;

/// <summary>
/// The app's files folder comes from the running activity (DroidManagerFileSystem): start one
/// on the Android stand-in when none runs yet.
/// </summary>
internal static class AndroidFiles
{
    private static readonly object _lock = new();

    internal static string FilesDir()
    {
        lock (_lock)
        {
            if (AndroidHost.CurrentActivity == null)
            {
                AndroidHost.FileSystemRoot = Directory.CreateTempSubdirectory("android").FullName;
                AndroidHost.LaunchActivity(new Activity());
            }
            return global::MauiLibrary.CrossPlatformWorker.CurrentManagerFileSystem.LocalStoragePath;
        }
    }
}
