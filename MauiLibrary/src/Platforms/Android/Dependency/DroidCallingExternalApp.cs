/*
 * Launches other installed map, navigation, taxi and calling apps from the current activity, each
 * through an app-specific URI on an intent pinned to one package. The methods share one path: take
 * Platform.CurrentActivity, format the coordinates with the invariant culture and six decimals,
 * and ask the PackageManager whether any activity resolves the intent. If one does, the intent is
 * started; for most targets, if none does, the store listing of that package is opened through a
 * market: URI instead. The bool methods return true once an activity was started, and false when
 * there is no current activity or a step throws.
 */
using Android.App;
using Android.Content;
using MauiLibrary.Dependency;
using System;
using System.Globalization;
using System.Linq;

namespace MauiLibrary.Platforms.Android.Dependency
{
    class DroidCallingExternalApp : ICallingExternalApp
    {
        /// <summary>
        /// Builds a route from the start point to the destination, latitude before longitude for
        /// each point, so a start of 55.75, 37.62 becomes
        /// lat_from=55.750000&amp;lon_from=37.620000.
        /// </summary>
        public bool CallYandexNavi(double latFrom, double lonFrom, double latTo, double lonTo)
        {
            try
            {
                var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                // Without a current activity nothing can be queried or started, so the method
                // falls through to return false.
                if (activity != null)
                {
                    // InvariantCulture keeps the decimal separator a dot; under a culture such as
                    // ru-RU the f6 format would write 55,750000 inside the query string.
                    var uri = global::Android.Net.Uri.Parse(string.Format(CultureInfo.InvariantCulture,
                       "yandexnavi://build_route_on_map?lat_from={0:f6}&lon_from={1:f6}&lat_to={2:f6}&lon_to={3:f6}",
                       latFrom, lonFrom, latTo, lonTo));
                    var intent = new Intent(Intent.ActionView, uri);
                    // Restricting the intent to one package means QueryIntentActivities answers
                    // only whether that app can take it, not whether some other app handles the
                    // scheme.
                    intent.SetPackage("ru.yandex.yandexnavi");

                    var activities = activity.PackageManager.QueryIntentActivities(intent, 0);
                    // When the app is missing, the route intent is replaced by the store page for
                    // the same package, and the method still returns true because an activity is
                    // started.
                    if (activities == null || activities.Count == 0)
                    {
                        intent = new Intent(Intent.ActionView);
                        intent.SetData(global::Android.Net.Uri.Parse(
                            "market://details?id=ru.yandex.yandexnavi"));
                    }

                    // StartActivity can throw, for example ActivityNotFoundException when nothing
                    // handles the market: URI; the catch turns that into false.
                    activity.StartActivity(intent);
                    return true;
                }
            }
            catch
            { return false; }

            return false;
        }

        /// <summary>
        /// Shows a single point rather than a route, at zoom level 18; the q value comes from
        /// CommonFunction.GetCoordinatQ for the same coordinates.
        /// </summary>
        public bool CallGoogleMaps(double lat, double lon)
        {
            try
            {
                var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                if (activity != null)
                {
                    var uri = global::Android.Net.Uri.Parse(string.Format(CultureInfo.InvariantCulture,
                        "geo:{0:f6},{1:f6}?z=18&q={2}", lat, lon, CommonFunction.GetCoordinatQ(lat, lon)));
                    var intent = new Intent(Intent.ActionView, uri);
                    intent.SetPackage("com.google.android.apps.maps");

                    var activities = activity.PackageManager.QueryIntentActivities(intent, 0);
                    // Unlike the other route and map launchers here, a missing app yields false
                    // with no store fallback.
                    if (activities == null || activities.Count == 0)
                        return false;

                    activity.StartActivity(intent);
                    return true;
                }
            }
            catch { return false; }

            return false;
        }

        public bool CallYandexMaps(double lat, double lon)
        {
            try
            {
                var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                if (activity != null)
                {
                    // The pt parameter takes longitude first: lat 55.75, lon 37.62 becomes
                    // pt=37.620000,55.750000.
                    var uri = global::Android.Net.Uri.Parse(string.Format(CultureInfo.InvariantCulture,
                        "yandexmaps://maps.yandex.ru/?pt={0:f6},{1:f6}&z=18&l=map", lon, lat));
                    var intent = new Intent(Intent.ActionView, uri);
                    intent.SetPackage("ru.yandex.yandexmaps");

                    var activities = activity.PackageManager.QueryIntentActivities(intent, 0);
                    if (activities == null || activities.Count == 0)
                    {
                        intent = new Intent(Intent.ActionView);
                        intent.SetData(global::Android.Net.Uri.Parse(
                            "market://details?id=ru.yandex.yandexmaps"));
                    }

                    activity.StartActivity(intent);
                    return true;
                }
            }
            catch { return false; }

            return false;
        }

        /// <summary>
        /// Returns nothing, so callers cannot tell whether the call app started, the store page
        /// opened or an exception was swallowed.
        /// </summary>
        public void CallSkype(string number)
        {
            try
            {
                var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                if (activity != null)
                {
                    // Builds a call URI of the form scheme:number?call from the number as given.
                    var uri = global::Android.Net.Uri.Parse("skype:" + number + "?call");
                    var intent = new Intent(Intent.ActionView, uri);
                    // The explicit component names one exact activity class, which is stricter
                    // than SetPackage: if that class does not resolve, the query is empty and the
                    // store page opens.
                    intent.SetComponent(new ComponentName("com.skype.raider", "com.skype.raider.Main"));
                    // NewTask is set only on the call intent; the store fallback replaces the
                    // intent and is started without that flag.
                    intent.SetFlags(ActivityFlags.NewTask);

                    var activities = activity.PackageManager.QueryIntentActivities(intent, 0);
                    if (activities == null || activities.Count == 0)
                    {
                        intent = new Intent(Intent.ActionView);
                        intent.SetData(global::Android.Net.Uri.Parse(
                            "market://details?id=com.skype.raider"));
                    }

                    activity.StartActivity(intent);
                }
            }
            catch { }
        }

        public bool Call2GisNavi(double latFrom, double lonFrom, double latTo, double lonTo)
        {
            try
            {
                var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                if (activity != null)
                {
                    // Each point is written longitude first, so a start of lat 55.75, lon 37.62
                    // becomes from/37.620000,55.750000.
                    var uri = global::Android.Net.Uri.Parse(string.Format(CultureInfo.InvariantCulture,
                        "dgis://2gis.ru/routeSearch/rsType/car/from/{0:f6},{1:f6}/to/{2:f6},{3:f6}",
                        lonFrom, latFrom, lonTo, latTo));
                    var intent = new Intent(Intent.ActionView, uri);
                    intent.SetPackage("ru.dublgis.dgismobile");

                    var activities = activity.PackageManager.QueryIntentActivities(intent, 0);
                    if (activities == null || activities.Count == 0)
                    {
                        intent = new Intent(Intent.ActionView);
                        intent.SetData(global::Android.Net.Uri.Parse(
                            "market://details?id=ru.dublgis.dgismobile"));
                    }

                    activity.StartActivity(intent);
                    return true;
                }
            }
            catch { return false; }

            return false;
        }

        public bool CallYandexTaxi(double latFrom, double lonFrom, double latTo, double lonTo)
        {
            try
            {
                var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                if (activity != null)
                {
                    // The arguments are passed as lat, lon for each point, in that order.
                    var uri = global::Android.Net.Uri.Parse(string.Format(CultureInfo.InvariantCulture,
                        "yandextaxi://route?start-lat={0:f6}&start-lon={1:f6}&end-lat={2:f6}&end-lon={3:f6}&level=50&ref=JalvoNor",
                        latFrom, lonFrom, latTo, lonTo));
                    // The level and ref query values are fixed and sent unchanged with every
                    // route.
                    var intent = new Intent(Intent.ActionView, uri);
                    intent.SetPackage("ru.yandex.taxi");

                    var activities = activity.PackageManager.QueryIntentActivities(intent, 0);
                    if (activities == null || activities.Count == 0)
                    {
                        intent = new Intent(Intent.ActionView);
                        intent.SetData(global::Android.Net.Uri.Parse(
                            "market://details?id=ru.yandex.taxi"));
                    }

                    activity.StartActivity(intent);
                    return true;
                }
            }
            catch { return false; }

            return false;
        }

        /// <summary>
        /// Only the destination is sent, in the google.navigation:ll=lat,lon form; no starting
        /// point is passed to the app.
        /// </summary>
        public bool CallNavitelNavi(double latTo, double lonTo)
        {
            try
            {
                var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                if (activity != null)
                {
                    var uri = global::Android.Net.Uri.Parse(string.Format(CultureInfo.InvariantCulture,
                        "google.navigation:ll={0:f6},{1:f6}", latTo, lonTo));

                    var intent = new Intent(Intent.ActionView, uri);
                    intent.SetPackage("com.navitel");

                    var activities = activity.PackageManager.QueryIntentActivities(intent, 0);
                    if (activities == null || activities.Count == 0)
                    {
                        intent = new Intent(Intent.ActionView);
                        intent.SetData(global::Android.Net.Uri.Parse(
                            "market://details?id=com.navitel"));
                    }

                    activity.StartActivity(intent);
                    return true;
                }
            }
            catch { return false; }

            return false;
        }

        /// <summary>
        /// Uses the same start-lat, start-lon, end-lat, end-lon layout and the same fixed values as
        /// the taxi launcher above, under a different scheme and package.
        /// </summary>
        public bool CallUberRussiaTaxi(double latFrom, double lonFrom, double latTo, double lonTo)
        {
            try
            {
                var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                if (activity != null)
                {
                    var uri = global::Android.Net.Uri.Parse(string.Format(CultureInfo.InvariantCulture,
                        "ubermlbv://route?start-lat={0:f6}&start-lon={1:f6}&end-lat={2:f6}&end-lon={3:f6}&level=50&ref=JalvoNor",
                        latFrom, lonFrom, latTo, lonTo));
                    var intent = new Intent(Intent.ActionView, uri);
                    intent.SetPackage("ru.yandex.uber");

                    var activities = activity.PackageManager.QueryIntentActivities(intent, 0);
                    if (activities == null || activities.Count == 0)
                    {
                        intent = new Intent(Intent.ActionView);
                        intent.SetData(global::Android.Net.Uri.Parse(
                            "market://details?id=ru.yandex.uber"));
                    }

                    activity.StartActivity(intent);
                    return true;
                }
            }
            catch { return false; }

            return false;
        }

        public bool CallAppleMaps(double lat, double lon)
        {
            return false;
        }

        public bool CallCitymobil(double latFrom, double lonFrom, double latTo, double lonTo)
        {
            try
            {
                var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                if (activity != null)
                {
                    // Points are sent as from=lat,lon&to=lat,lon, latitude first, unlike the
                    // longitude-first map and route formats above.
                    var uri = global::Android.Net.Uri.Parse(string.Format(CultureInfo.InvariantCulture,
                        "citymobil-taxi://ride?from={0:f6},{1:f6}&to={2:f6},{3:f6}",
                        latFrom, lonFrom, latTo, lonTo));
                    var intent = new Intent(Intent.ActionView, uri);
                    intent.SetPackage("com.citymobil");

                    var activities = activity.PackageManager.QueryIntentActivities(intent, 0);
                    // As in the other launchers, true is returned whether the app itself or its
                    // store page was opened.
                    if (activities == null || activities.Count == 0)
                    {
                        intent = new Intent(Intent.ActionView);
                        intent.SetData(global::Android.Net.Uri.Parse(
                            "market://details?id=com.citymobil"));
                    }

                    activity.StartActivity(intent);
                    return true;
                }
            }
            catch { return false; }

            return false;
        }
    }
}
