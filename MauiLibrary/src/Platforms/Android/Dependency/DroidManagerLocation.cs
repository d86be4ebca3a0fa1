/*
 * Checks that a location provider is on and otherwise opens the system location settings.
 * InitDependency caches the LocationManager and a ContextWrapper over the activity, then registers
 * the class with DependencyService; CheckLocationManager relies on both being set.
 */
using Android.App;
using Android.Content;
using Android.Locations;
using MauiLibrary.Dependency;
using Microsoft.Maui.Controls;
using System;

namespace MauiLibrary.Platforms.Android.Dependency
{
    public class DroidManagerLocation : IManagerLocation
    {
        static LocationManager _locationManager;
        static ContextWrapper _contextWrapper;

        public static void InitDependency(Activity activity)
        {
            _locationManager = (activity.GetSystemService(Context.LocationService)) as LocationManager;
            _contextWrapper = new ContextWrapper(activity);
            DependencyService.Register<IManagerLocation, DroidManagerLocation>();
        }

        public bool CheckLocationManager(Action repeatedRequest)
        {
            // Returns true only when both the gps and network providers are off and the settings
            // screen was opened; with no cached manager it returns false.
            if (_locationManager != null && !_locationManager.IsProviderEnabled("gps")
                && !_locationManager.IsProviderEnabled("network"))
            {
                Intent intent = new Intent(global::Android.Provider.Settings.ActionLocationSourceSettings);
                _contextWrapper.StartActivity(intent);
                return true;
            }
            return false;
        }
    }
}
