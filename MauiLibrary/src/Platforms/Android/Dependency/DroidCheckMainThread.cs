/*
 * Tells whether the calling code runs on Android's UI thread by comparing the main Looper's thread
 * with the current Java thread.
 */
using Android.OS;
using Java.Lang;
using MauiLibrary.Dependency;

namespace MauiLibrary.Platforms.Android.Dependency
{
    class DroidCheckMainThread : ICheckMainThread
    {
        public bool IsUIThread()
        {
            var looper = Looper.MainLooper;

            return looper is not null && looper.Thread == Java.Lang.Thread.CurrentThread();
        }
    }
}
