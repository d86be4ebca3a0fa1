/*
 * Android implementation that locks the activity to portrait or releases it to the unspecified
 * system default. InitDependency must run first, because it stores the activity in a static field
 * and registers the type with the dependency service.
 */
using Android.Content.PM;
using MauiLibrary.Dependency;

namespace MauiLibrary.Platforms.Android.Dependency
{
    public class DroidManagerSupportedOrientations : IManagerSupportedOrientations
    {
        static global::Android.App.Activity _activity;
        public static void InitDependency(global::Android.App.Activity activity)
        {
            _activity = activity;
            Microsoft.Maui.Controls.DependencyService.Register<IManagerSupportedOrientations, DroidManagerSupportedOrientations>();
        }

        public void DisableAllOrientation(bool disable)
        {
            _activity.RequestedOrientation = disable ? ScreenOrientation.Portrait : ScreenOrientation.Unspecified;
        }
    }
}
