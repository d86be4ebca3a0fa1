using Android.Content.PM;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Plugin.BLE.Abstractions.Contracts;

namespace JalroLio.Platforms.Android;

/// <summary>
/// Android side of the BLE start: the scan waits in StartScan until the runtime permissions are
/// granted, then runs once.
/// </summary>
public static class PlatformDroidPrinera
{
    internal const int REQUEST_CODE_PERMISSIONS_BLE = 1100;

    /// <summary>
    /// Scan start that waits for the permissions; null once started or when none waits.
    /// </summary>
    internal static Action StartScan;

    private static readonly HashSet<Guid> _deviceAddresses = new();
    private static Action<IReadOnlyList<IDevice>> _scanTimeoutElapsed;
    private static Action<IDevice> _deviceDiscovered;

    private static readonly string[] _permissionsBle =
    {
        global::Android.Manifest.Permission.BluetoothScan,
        global::Android.Manifest.Permission.BluetoothConnect,
    };

    /// <summary>
    /// Remembers a device found by the scan, so a background scan can look for it.
    /// </summary>
    internal static void SetDeviceAddressAndroid(Guid address)
    {
        lock (_deviceAddresses)
            _deviceAddresses.Add(address);
    }

    /// <summary>
    /// Where a background scan hands its results: the end of a scan period and each device found.
    /// </summary>
    internal static void BluetoothBackgroundScanActionAndroid(Action<IReadOnlyList<IDevice>> scanTimeoutElapsed, Action<IDevice> deviceDiscovered)
    {
        _scanTimeoutElapsed = scanTimeoutElapsed;
        _deviceDiscovered = deviceDiscovered;
    }

    /// <summary>
    /// Asks for the missing BLE permissions while a scan waits for them; the scan starts as soon as
    /// they are granted (here, or in OnRequestPermissionsResult).
    /// </summary>
    internal static void CheckPermissionsForBle(bool backgroundMode, Action<bool, string> logErrorEvent)
    {
        if (StartScan == null)
            return;

        var ctx = global::Android.App.Application.Context;
        var missing = _permissionsBle.Where(p => ContextCompat.CheckSelfPermission(ctx, p) != Permission.Granted).ToArray();
        if (missing.Length == 0)
        {
            RunStartScan();
            return;
        }

        logErrorEvent?.Invoke(false, "ble permissions requested");
        _ = Microsoft.Maui.ApplicationModel.Platform.WaitForActivityAsync().ContinueWith(t =>
        {
            ActivityCompat.RequestPermissions(t.Result, missing, REQUEST_CODE_PERMISSIONS_BLE);
            if (missing.All(p => ContextCompat.CheckSelfPermission(ctx, p) == Permission.Granted))
                RunStartScan();
        }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// The activity forwards the user's answer here.
    /// </summary>
    public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
    {
        if (requestCode == REQUEST_CODE_PERMISSIONS_BLE && grantResults.All(r => r == Permission.Granted))
            RunStartScan();
    }

    private static void RunStartScan()
    {
        var startScan = StartScan;
        StartScan = null;
        startScan?.Invoke();
    }
}
