/*
 * Keeps the screen on by holding a screen-bright wake lock, or lets it sleep by releasing that
 * lock.
 */
#nullable disable
using MauiLibrary.Dependency;
using Android.OS;
using Android.Runtime;
using Android.Content;

namespace MauiLibrary.Platforms.Android.Dependency
{
    class DroidManagerScreenBright : IManagerScreenBright
    {
        /// <summary>
        /// Static, so all instances share one lock, created lazily with the tag of whichever
        /// instance first calls SleepScreen.
        /// </summary>
        static PowerManager.WakeLock wakeLock;
        string _tag = string.Empty;

        internal DroidManagerScreenBright(string tag) => _tag = tag;

        public void SleepScreen(bool isSleepScreen)
        {
            if (wakeLock is null)
                wakeLock = global::Android.App.Application.Context.GetSystemService(Context.PowerService)
                    .JavaCast<PowerManager>()?.NewWakeLock(WakeLockFlags.ScreenBright, _tag);

            // Acts only when the state must change: true releases a held lock, false acquires a
            // free one, and repeating the same value does nothing.
            if (wakeLock is not null && wakeLock.IsHeld == isSleepScreen)
            {
                if (isSleepScreen)
                    wakeLock.Release();
                else
                    wakeLock.Acquire();
            }
        }
    }
}
