/*
 * Starts the app the way the host does and places one simulated sensor of each family in radio
 * range. The tests then wait on the shown screen for the rows and texts a user would see. The
 * radio is shared with other tests, so each test puts Bluetooth back on and removes its sensors in
 * a finally block. The permission test swaps in a scan-start hook to watch for a deferred scan,
 * then restores the hook and the permission.
 */
using Android.App;
using BelleVan.Host;
using BelleVan.Resources.Strings;
using JalroLio.Platforms.Android;
using Plugin.BLE.Simulation;
using SimulatedSensors;

namespace BelleVan.Tests.Start;

/// <summary>
/// The app started as host/ starts it (MainApplication, MainActivity, the shown window), with
/// one simulated sensor of each family in radio range.
/// </summary>
[Collection("Android host")]
public class StartTests
{
    /// <summary>
    /// Generous timeout, because the scans and screen updates run asynchronously.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

    /// <summary>
    /// Each spec gives the family, name and serial, plus the family's readings that the home list
    /// is expected to show.
    /// </summary>
    private static readonly SimSensor[] Sensors =
    [
        new SensorSpec("PRINERA", "A123BC", 10012345, Level: 1500).Create(),
        new SensorSpec("LSWL", "B456DE", 12012673, Level: 800).Create(),
        new SensorSpec("AMWL", "C789FG", 13000042, Roll: 5, Pitch: -3).Create(),
        new SensorSpec("MKWL", "MARK1", 1000042, Group: 2).Create(),
        new SensorSpec("RDWL", "RCV1", 14000007).Create(),
    ];

    /// <summary>
    /// A temporary file system is set up only while no activity exists, so later tests in the
    /// process reuse the running app.
    /// </summary>
    private static void StartApp()
    {
        if (AndroidHost.CurrentActivity == null)
            AndroidHost.FileSystemRoot = Directory.CreateTempSubdirectory("android").FullName;
        // Bluetooth is turned on before the app starts, so its first scan can run.
        Radio.BluetoothOn = true;
        AndroidPhone.Start();
    }

    // The radio is shared with the other tests: their devices may show too, and ours leave.
    private static void TakeSensorsOutOfRange()
    {
        // Bluetooth is left on so the next test starts with the radio available.
        Radio.BluetoothOn = true;
        foreach (var sensor in Sensors)
            Radio.Remove(sensor.Peripheral);
    }

    [Fact]
    public void HomeListShowsEachSensorInRangeWithItsFamilysValues()
    {
        (string sensor, string values)[] expected =
        [
            ("PRINERA-Air A123BC S/N 10012345", $"{AGResources.StringFuelLevel} 1500 {AGResources.StringChargeMv} 3600"),
            ("PRINERA-Air B456DE S/N 12012673", $"{AGResources.StringFuelLevel} 800 {AGResources.StringChargeMv} 3600"),
            ("TKAM-Air C789FG S/N 13000042", $"{AGResources.StringAngle} 5 {AGResources.StringChargeMv} 3600"),
            ("TK-Marker-Air MARK1 S/N 01000042", $"{AGResources.StringChargeMv} 3000"),
            ("TK-Receiver-Air RCV1 S/N 14000007", $"{AGResources.StringMarkers} 0 {AGResources.StringSensors} 0"),
        ];
        // Matching the name plus a trailing space keeps one sensor's row from matching another
        // whose name it prefixes; the marker's serial is expected zero-padded to 8 digits.
        bool Shows(Screen screen, (string sensor, string values) row) =>
            screen.Rows.Any(r => r.StartsWith(row.sensor + " ") && r.Contains(row.values));
        try
        {
            StartApp();
            foreach (var sensor in Sensors)
                sensor.Place();

            // Waits until every expected row is shown at once, not just one at a time.
            var screen = AndroidPhone.WaitForScreen(s => expected.All(row => Shows(s, row)), Timeout);

            Assert.Equal(AGResources.StringListSesnors, screen.Title);
            Assert.All(expected, row => Assert.True(Shows(screen, row), $"no row {row}: {screen}"));

            // Bluetooth off and on again: the new scan hears the LSWL's level too.
            Radio.BluetoothOn = false;
            // With Bluetooth off, the list empties before the rescan.
            Assert.Empty(AndroidPhone.WaitForScreen(s => s.Rows.Count == 0, Timeout).Rows);
            Radio.BluetoothOn = true;
            // The trailing space stops a reading such as 8000 from passing as 800.
            var level = (expected[1].sensor, $"{AGResources.StringFuelLevel} 800 ");
            Assert.True(Shows(AndroidPhone.WaitForScreen(s => Shows(s, level), Timeout), level));
        }
        finally
        {
            TakeSensorsOutOfRange();
        }
    }

    // The scan waits for the BLE permission (a denial at start); the user's grant reaches it through the activity.
    [Fact]
    public void ScanWaitingForBlePermissionStartsOnceTheUserGrantsIt()
    {
        const string scan = Android.Manifest.Permission.BluetoothScan;
        bool started = false;
        // Runs an empty call on the main thread so work already queued there finishes first.
        void Flush() => AndroidPhone.OnMainThread(() => 0);
        try
        {
            StartApp();
            AndroidHost.SetPermissionGranted(scan, false);
            AndroidPhone.OnMainThread(() =>
            {
                // The hook records the scan start instead of scanning.
                PlatformDroidPrinera.StartScan = () => started = true;
                PlatformDroidPrinera.CheckPermissionsForBle(false, null);
                return 0;
            });
            Flush();
            // A second flush also covers work posted by the first, so a scan that would start on
            // its own would have done so by now.
            Flush();
            Assert.False(started);

            AndroidHost.SetPermissionGranted(scan, true);

            Jobs.Drive.WaitUntil(() => started, "the scan starts once the permission is granted");
        }
        finally
        {
            // Restores the grant and the real scan hook so other tests are unaffected.
            AndroidHost.SetPermissionGranted(scan, true);
            PlatformDroidPrinera.StartScan = null;
        }
    }

    [Fact]
    public void WithBluetoothOffTheListSaysSo()
    {
        try
        {
            StartApp();
            Radio.BluetoothOn = false;

            // The screen shows these texts in upper case, so the resources are upper-cased before
            // comparing.
            var screen = AndroidPhone.WaitForScreen(s => s.Texts.Contains(AGResources.StringBluetoothDisabled1.ToUpper()), Timeout);

            Assert.Contains(AGResources.StringBluetoothDisabled2.ToUpper(), screen.Texts);
            Assert.Empty(screen.Rows);
        }
        finally
        {
            TakeSensorsOutOfRange();
        }
    }
}
