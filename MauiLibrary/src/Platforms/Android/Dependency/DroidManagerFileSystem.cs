/*
 * Exposes Android storage locations and marks folders so media scanning skips them. Each path
 * property returns an empty string instead of null when the activity, the directory or its path is
 * missing.
 */
using MauiLibrary.Dependency;
using System.IO;

namespace MauiLibrary.Platforms.Android.Dependency
{
    class DroidManagerFileSystem : IManagerFileSystem
    {
        public static string GetLocalStoragePath() => 
            Microsoft.Maui.ApplicationModel.Platform.CurrentActivity?.FilesDir?.AbsolutePath ?? string.Empty;

        public string LocalStoragePath => GetLocalStoragePath();

        public string ExternalStoragePath => global::Android.OS.Environment.ExternalStorageDirectory?.AbsolutePath ?? string.Empty;

        public string DirectoryDownloadsPath =>
            global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDownloads)?.AbsolutePath ?? string.Empty;

        /// <summary>
        /// Creates an empty .nomedia file in pathDir if none exists; Close releases the handle at
        /// once, and any failure, such as a missing folder or no permission, is swallowed.
        /// </summary>
        public void NoMedia(string pathDir)
        {
            try
            {
                var path = Path.Combine(pathDir, ".nomedia");
                if (!File.Exists(path))
                    File.Create(path).Close();
            }
            catch { }
        }
    }
}
