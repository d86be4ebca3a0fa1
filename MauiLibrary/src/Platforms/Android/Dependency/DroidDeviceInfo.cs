/*
 * Supplies a device identifier and a hook that runs once MAUI has an activity. GetDeviceID returns
 * the secure ANDROID_ID setting, or an empty string when that is null.
 */
using Android.Content;
using Android.OS;
using Android.Provider;
using MauiLibrary.Dependency;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MauiLibrary.Platforms.Android.Dependency
{
    class DroidDeviceInfo : MauiLibrary.Dependency.IDeviceInfo
    {
        public string GetDeviceID()
        {
            var androidId = Settings.Secure.GetString(global::Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);
            return androidId ?? string.Empty;
        }

        /// <summary>
        /// The continuation runs on the caller's SynchronizationContext, so this must be called
        /// where one exists, such as the UI thread, or FromCurrentSynchronizationContext throws;
        /// ready does not run if token is canceled first.
        /// </summary>
        public void ReadyLoadApp(CancellationToken token, Action ready) => 
            Microsoft.Maui.ApplicationModel.Platform.WaitForActivityAsync().ContinueWith(t => { ready(); },
                token, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
    }
}
