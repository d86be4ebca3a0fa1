/*
 * Implements the Android side of IPlatformBasePrinera: a debug logger, a timer factory, and a BLE
 * start-up routine. InitBleCore runs a fixed sequence. It asks the user to turn Bluetooth on when
 * it is off, and asks for location on API 23 to 30. It then offers a battery-optimization
 * exemption, starts or defers the scan depending on the BLUETOOTH_SCAN permission, and finally
 * passes the scan callbacks and background flag to PlatformDroidPrinera. Each user prompt is
 * scheduled as a continuation of WaitForActivityAsync on the caller's synchronization context, so
 * the methods return before any dialog appears. The battery helpers fall back from vendor-specific
 * settings screens to generic ones and show an error dialog when the request cannot be made.
 */
using Android.OS;
using Android.Util;
using CommunityToolkit.Maui.Core.Extensions;
using Java.Lang;
using MauiLibrary.Platforms.Android;
using JalroLio.Platforms.Android;
using Microsoft.Maui.Platform;
using Plugin.BLE.Abstractions.Contracts;

namespace JalroLio.Platforms;

internal class PlatformBasePrinera : IPlatformBasePrinera
{
    /// <summary>
    /// Each call builds a new TimerPrineraDroid from the given interval and callback. The interface
    /// is implemented explicitly, so the method is reachable only through an IPlatformBasePrinera
    /// reference.
    /// </summary>
    TimerPrinera IPlatformBasePrinera.GetTimer(TimeSpan interval, Func<TimerPrinera, bool> callback) => new TimerPrineraDroid(interval, true, callback);
    public void Trace(string tag, string message)
    {
        // Writes at debug level to the Android log under the given tag.
        Log.Debug(tag, message);
    }

    public void SetDeviceAddressAndroid(Guid address)
    {
        // Forwards the address unchanged to PlatformDroidPrinera.
        PlatformDroidPrinera.SetDeviceAddressAndroid(address);
    }

    /// <summary>
    /// Must run on a thread with a synchronization context, because the prompts below capture it
    /// with TaskScheduler.FromCurrentSynchronizationContext. logErrorEvent may be null, and both
    /// calls to it in this method pass false.
    /// </summary>
    public void InitBleCore(Action startScan, Action<IReadOnlyList<IDevice>> scanTimeoutElapsed,
        Action<IDevice> deviceDiscovered, ParamAlertDialogLocation paramAlertDialogLocation, bool backgroundMode, Action<bool, string> logErrorEvent)
    {
        // The application context is enough for system services and permission checks; anything
        // that needs an Activity waits for one through WaitForActivityAsync.
        var currentActivity = global::Android.App.Application.Context;

        // True means Bluetooth was off and an enable request was queued, not that it is now on, so
        // the message reports the off state.
        var result = BluetoothRequestEnableAndroid(currentActivity);

        if (result && logErrorEvent != null)
            logErrorEvent.Invoke(false, "ble no on");

        // result is reused; true again means location was off and a prompt was queued.
        result = LocationRequestEnableAndroid(currentActivity);

        if (result && logErrorEvent != null)
            logErrorEvent.Invoke(false, "location no on");

        // Its dialog, if any, is shown asynchronously, so the scan below does not wait for the
        // user's answer.
        CheckBatteryOptimizationSettings(paramAlertDialogLocation);

        CheckPermissions(startScan, currentActivity);

        // CheckPermissions may already have invoked startScan before these callbacks are passed
        // on.
        PlatformDroidPrinera.BluetoothBackgroundScanActionAndroid(scanTimeoutElapsed, deviceDiscovered);
        PlatformDroidPrinera.CheckPermissionsForBle(backgroundMode, logErrorEvent);
    }

    private bool BluetoothRequestEnableAndroid(global::Android.Content.Context? ctx)
    {
        try
        {
            // A null context, a missing BluetoothManager or a null adapter (no Bluetooth hardware)
            // all lead to false without prompting.
            var bluetoothManager = ctx?.GetSystemService(global::Android.Content.Context.BluetoothService) as global::Android.Bluetooth.BluetoothManager;
            var bluetoothAdapter = bluetoothManager?.Adapter;
            if (bluetoothAdapter != null && !bluetoothAdapter.IsEnabled)
            {
                // The system enable dialog needs an Activity, so the intent is started once one is
                // available, and the immediate true only reports that the request was queued. If
                // no synchronization context exists, FromCurrentSynchronizationContext throws and
                // the catch turns that into false.
                _ = Microsoft.Maui.ApplicationModel.Platform.WaitForActivityAsync().ContinueWith(t =>
                {
                    var bluetoothIntent = new global::Android.Content.Intent(global::Android.Bluetooth.BluetoothAdapter.ActionRequestEnable);
                    t.Result.StartActivity(bluetoothIntent);
                }, TaskScheduler.FromCurrentSynchronizationContext());
                return true;
            }
        }
        catch { }

        return false;
    }

    private void CheckPermissions(Action startScan, global::Android.Content.Context? ctx)
    {
        // API levels above 30 (Android 12 and later) have the runtime BLUETOOTH_SCAN permission;
        // older versions start the scan without checking it.
        if ((int)global::Android.OS.Build.VERSION.SdkInt > 30)
        {
            if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(ctx, global::Android.Manifest.Permission.BluetoothScan) == global::Android.Content.PM.Permission.Granted)
                startScan?.Invoke();
            else
                PlatformDroidPrinera.StartScan = startScan;
        }
        else
            startScan?.Invoke();
    }

    private bool LocationRequestEnableAndroid(global::Android.Content.Context? ctx)
    {
        try
        {
            // Only API 23 through 30 are checked; below 23 and from 31 on, the method returns
            // false without looking at providers.
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.M && global::Android.OS.Build.VERSION.SdkInt < global::Android.OS.BuildVersionCodes.S)
            {
                var locationManager = ctx?.GetSystemService(global::Android.Content.Context.LocationService) as global::Android.Locations.LocationManager;
                if (locationManager != null)
                {
                    var isGpsProviderEnabled = locationManager.IsProviderEnabled(global::Android.Locations.LocationManager.GpsProvider);
                    var isNetworkProviderEnabled = locationManager.IsProviderEnabled(global::Android.Locations.LocationManager.NetworkProvider);

                    // Either provider counts as enabled; for example GPS off but network on
                    // returns false and shows nothing.
                    if (isGpsProviderEnabled || isNetworkProviderEnabled)
                        return false;

                    // The dialog is non-cancelable, so the user must pick a button: the positive
                    // one opens the system location settings, the negative one only closes the
                    // dialog.
                    _ = Microsoft.Maui.ApplicationModel.Platform.WaitForActivityAsync().ContinueWith(r =>
                    {
                        var activity = r.Result;

                        var alert = new global::Android.App.AlertDialog.Builder(activity);

                        var alertDialog = alert.SetMessage(Resources.Strings.AGResources.StringAlertDialogLocationText)
                                    ?.SetCancelable(false)
                                    ?.SetPositiveButton(Resources.Strings.AGResources.StringAlertDialogLocationEnable, delegate
                                    {
                                        activity.StartActivity(new global::Android.Content.Intent(global::Android.Provider.Settings.ActionLocationSourceSettings));
                                    })
                                    ?.SetNegativeButton(Resources.Strings.AGResources.StringAlertDialogLocationNo, delegate (object? sender, global::Android.Content.DialogClickEventArgs args)
                                    {
                                        (sender as global::Android.App.AlertDialog)?.Cancel();
                                    })
                                    ?.Create();

                        alertDialog?.Show();

                        if (alertDialog == null)
                            return;

                        // Colors are applied only after Show, and only when the builder chain
                        // produced a dialog.
                        alertDialog.SetColorsAlertDialog(activity);

                    }, TaskScheduler.FromCurrentSynchronizationContext());
                    return true;
                }

                return false;
            }

            return false;
        }
        catch { return false; }
    }

    private void CheckBatteryOptimizationSettings(ParamAlertDialogLocation paramAlertDialogLocation)
    {
        // Manufacturer is lowercased before comparing, so "HUAWEI" and "Huawei" both take this
        // branch, while a null Manufacturer takes the other one.
        if (global::Android.OS.Build.Manufacturer?.ToLower() == "huawei")
        {
            // Huawei devices on API 26 and later are prompted regardless of
            // IsOnlySpecialCheckBatteryOptimization; a null parameter object skips the prompt
            // entirely.
            if (paramAlertDialogLocation != null && global::Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // A null getter counts as true, so the prompt is shown by default; the user's
                // answer is then passed to setCheckBatteryOptimization.
                if (paramAlertDialogLocation.getCheckBatteryOptimization?.Invoke() ?? true)
                {
                    _ = Microsoft.Maui.ApplicationModel.Platform.WaitForActivityAsync().ContinueWith(t =>
                    {
                        var activity = t.Result;

                        var alert = new global::Android.App.AlertDialog.Builder(activity);

                        var alertDialog = alert.SetMessage(Resources.Strings.AGResources.StringPermissionsBackground)
                                    ?.SetCancelable(false)
                                    ?.SetPositiveButton(Resources.Strings.AGResources.StringGrantPermission, delegate
                                    {
                                        // The choice is recorded before settings are opened, so it
                                        // is kept even if no settings screen can be launched.
                                        paramAlertDialogLocation.setCheckBatteryOptimization?.Invoke(true);

                                        // False means neither Huawei screen nor the general
                                        // settings could be started.
                                        if (!HuaweiBatteryOptimizationSettings(activity))
                                            ErrorAlertDialogOpenSettings(activity);
                                    })
                                    ?.SetNegativeButton(Resources.Strings.AGResources.StringAlertDialogLocationNo, delegate (object? sender, global::Android.Content.DialogClickEventArgs args)
                                    {
                                        paramAlertDialogLocation.setCheckBatteryOptimization?.Invoke(false);

                                        (sender as global::Android.App.AlertDialog)?.Cancel();
                                    })
                                    ?.Create();

                        alertDialog?.Show();

                        if (alertDialog == null)
                            return;

                        alertDialog.SetColorsAlertDialog(activity);

                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
        }
        else
        {
            // Other manufacturers are prompted only when IsOnlySpecialCheckBatteryOptimization is
            // false, so setting it restricts the prompt to Huawei devices.
            if (paramAlertDialogLocation != null && !paramAlertDialogLocation.IsOnlySpecialCheckBatteryOptimization && global::Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                if (paramAlertDialogLocation.getCheckBatteryOptimization?.Invoke() ?? true)
                {
                    _ = Microsoft.Maui.ApplicationModel.Platform.WaitForActivityAsync().ContinueWith(t =>
                    {
                        var activity = t.Result;

                        var alert = new global::Android.App.AlertDialog.Builder(activity);

                        var alertDialog = alert.SetMessage(Resources.Strings.AGResources.StringPermissionsBackgroundPowerService)
                                    ?.SetCancelable(false)
                                    ?.SetPositiveButton(Resources.Strings.AGResources.StringGrantPermission, delegate
                                    {
                                        paramAlertDialogLocation.setCheckBatteryOptimization?.Invoke(true);

                                        // CheckOptimization returns false only when no
                                        // PowerManager is found or starting the request throws.
                                        if (!CheckOptimization(activity))
                                            ErrorAlertDialogOpenSettings(activity);
                                    })
                                    ?.SetNegativeButton(Resources.Strings.AGResources.StringAlertDialogLocationNo, delegate (object? sender, global::Android.Content.DialogClickEventArgs args)
                                    {
                                        paramAlertDialogLocation.setCheckBatteryOptimization?.Invoke(false);

                                        (sender as global::Android.App.AlertDialog)?.Cancel();
                                    })
                                    ?.Create();

                        alertDialog?.Show();

                        if (alertDialog == null)
                            return;

                        alertDialog.SetColorsAlertDialog(activity);

                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
        }
    }

    private bool CheckOptimization(global::Android.Content.Context ctx)
    {
        try
        {
            string packageName = ctx.PackageName;

            var powerManager = ctx.ApplicationContext?.GetSystemService(global::Android.Content.Context.PowerService) as global::Android.OS.PowerManager;

            if (powerManager != null)
            {
                // If the app is already exempt, nothing is launched, but the method still returns
                // true, so the caller shows no error.
                if (!powerManager.IsIgnoringBatteryOptimizations(packageName))
                {
                    global::Android.Content.Intent intent = new();
                    intent.SetAction(global::Android.Provider.Settings.ActionRequestIgnoreBatteryOptimizations);
                    // The data URI names this app; for example a package name a.b becomes
                    // package:a.b.
                    intent.SetData(global::Android.Net.Uri.Parse("package:" + packageName));
                    ctx.StartActivity(intent);
                }

                return true;
            }

            return false;
        }
        catch { return false; }
    }

    /// <summary>
    /// Builds and shows the dialog directly on the calling thread, so it must be called where UI
    /// work is allowed; both callers here run it from a dialog button handler.
    /// </summary>
    private void ErrorAlertDialogOpenSettings(global::Android.Content.Context ctx)
    {
        var alert = new global::Android.App.AlertDialog.Builder(ctx);

        var alertDialog = alert.SetMessage(Resources.Strings.AGResources.StringErrorGrantPermission)
                    ?.SetCancelable(false)
                    ?.SetPositiveButton("OK", delegate (object? sender, global::Android.Content.DialogClickEventArgs args)
                    {
                        (sender as global::Android.App.AlertDialog)?.Cancel();
                    })
                    ?.Create();

        alertDialog?.Show();

        if (alertDialog == null)
            return;

        alertDialog.SetColorsAlertDialog(ctx);
    }

    private bool HuaweiBatteryOptimizationSettings(global::Android.Content.Context ctx)
    {
        try
        {
            // Tries the two Huawei system manager screens in turn, then the general settings
            // screen; the first one that resolves and starts ends the search.
            var packageName = "com.huawei.systemmanager";
            var activityDir1 = "com.huawei.systemmanager.startupmgr.ui.StartupNormalAppListActivity";
            if (ShowActivity(ctx, packageName, activityDir1)) { return true; }

            var activityDir2 = "com.huawei.systemmanager.optimize.bootstart.BootStartActivity";
            if (ShowActivity(ctx, packageName, activityDir2)) { return true; }

            if (ShowActivity(ctx, new global::Android.Content.Intent(global::Android.Provider.Settings.ActionSettings))) { return true; }

            return false;
        }
        catch (System.Exception ex)
        {
            // Any exception is logged and reported as false, so the caller shows its error dialog.
            Log.Error(nameof(HuaweiBatteryOptimizationSettings), ex.Message);
            return false;
        }
    }

    private bool ShowActivity(global::Android.Content.Context ctx, string packageName, string activityDir)
    {
        var intent = new global::Android.Content.Intent();
        // An explicit component intent resolves only if that package and activity exist on the
        // device.
        intent.SetComponent(new global::Android.Content.ComponentName(packageName, activityDir));

        return ShowActivity(ctx, intent);
    }

    private bool ShowActivity(global::Android.Content.Context ctx, global::Android.Content.Intent intent)
    {
        // Checking resolvability first keeps StartActivity from throwing ActivityNotFoundException
        // for screens that are not installed.
        if (IsCallable(ctx, intent))
        {
            try
            {
                // NewTask lets StartActivity work when ctx is not an Activity; the flag is added
                // to the caller's intent object itself.
                intent.AddFlags(global::Android.Content.ActivityFlags.NewTask);
                ctx.StartActivity(intent);

                return true;
            }
            catch (System.Exception ex)
            {
                Log.Error("Open HuaweiBatteryOptimizationSettings failed", ex.Message);
                return false;
            }
        }

        return false;
    }

    private bool IsCallable(global::Android.Content.Context ctx, global::Android.Content.Intent intent)
    {
        // MatchDefaultOnly limits matches to activities in the default category, which
        // StartActivity can launch; a null PackageManager or an empty result gives false.
        var list = ctx.PackageManager?.QueryIntentActivities(intent,
              global::Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);

        return list != null && list.Count > 0;
    }
}
