/*
 * Builds raw 32-byte device log records, wraps them in LogsDeviceItem, and checks two things. One
 * is the date text and command code that the list shows. The other is the rows that
 * DetailLogInfoPage produces for a record. The popup is built on the Android host's main thread
 * after the app resources it looks up are set. These tests therefore belong to the "Android host"
 * collection. A settings-change record expands into one row per changed parameter, and any other
 * command yields a single row.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Text;
using Android.App;
using global::BelleVan.Pages.PopupPages;
using global::BelleVan.Resources.Strings;
using JalroLio;
using JalroLio.Devices;
using Plugin.BLE.Simulation;

namespace BelleVan.Tests.BelleVan;

/// <summary>
/// A device log record as EventLogPage lists it (date, command) and as its detail popup
/// (DetailLogInfoPage, opened by tapping the row) describes it.
/// </summary>
[Collection("Android host")]
public class EventLogTests
{
    /// <summary>
    /// The first four bytes of a record count whole seconds from this moment.
    /// </summary>
    private static readonly DateTime LogEpoch = new(2014, 1, 1);

    // 32-byte record: seconds since 01.01.2014 (LE), command, one unused byte, then the parameters.
    private static LogsDeviceItem Record(DateTime time, byte command, params byte[] parameters)
    {
        var record = new byte[32];
        // The cast to uint truncates fractional seconds. BitConverter writes in machine byte
        // order, which gives the little-endian layout the record expects.
        BitConverter.GetBytes((uint)(time - LogEpoch).TotalSeconds).CopyTo(record, 0);
        record[4] = command;
        // Parameters start at offset 6, after the command at 4 and the unused byte at 5. With 32
        // bytes in all, at most 26 parameter bytes fit, and more would make CopyTo throw.
        parameters.CopyTo(record, 6);
        return new LogsDeviceItem(record, false);
    }

    private static async Task<string[]> DetailRows(LogsDeviceItem item)
    {
        string[] rows = null!;
        // The popup is a UI element, so it is created inside the main-thread call. rows is filled
        // there and read only after the await completes.
        await AndroidHost.InvokeOnMainThreadAsync(() =>
        {
            // The popup takes these from the app's resources (App.xaml).
            var app = Microsoft.Maui.Controls.Application.Current ??= new Microsoft.Maui.Controls.Application();
            app.Resources["ButtonFontSize"] = 16d;
            app.Resources["TextColor"] = Colors.White;
            app.Resources["BarBackgroundColor"] = Colors.Black;
            app.Resources["Roboto_Condensed"] = "RobotoCondensed";
            // The popup needs a device, so a DeviceLls over a fresh SimPeripheral named "LSWL" is
            // passed in. Each row's strDescription is the text the tests compare.
            var device = new DeviceLls(new SimPeripheral(Guid.NewGuid(), "LSWL"), null);
            var popup = new DetailLogInfoPage(new ObservableCollection<LogsDeviceItem> { item }, item, device);
            rows = popup.listLogsDeviceItemParams.Select(p => p.strDescription).ToArray();
        });
        return rows;
    }

    [Fact]
    public async Task SettingsChange_ListsEachChangedParameter()
    {
        // Command 244 is 0xF4. Exactly three rows are expected, so the final 0xFF byte adds no
        // row.
        var item = Record(new DateTime(2024, 3, 5, 14, 7, 9), 244,
            0x00, 5,                                // network address 5
            0x12,                                   // password saved
            0x2C, (byte)'A', (byte)'B', (byte)'C', 0, 0, 0, 0, // BT identifier "ABC"
            0xFF);

        // The date is formatted as day.month.year hour:minute:second with two-digit parts. The
        // command shows as two uppercase hex digits, so 244 becomes "F4".
        Assert.Equal("05.03.2024 14:07:09", item.dtStrFix);
        Assert.Equal("F4", item.strCommand);
        Assert.Equal(new[]
        {
            $"{AGResources.StringChangingAddressTo} 5",
            AGResources.StringChangingPassword,
            $"{AGResources.StringChangingBTIdentifierTo} ABC",
        }, await DetailRows(item));
    }

    [Theory]
    [InlineData(2, nameof(AGResources.StringUpdatingFirmwareTillReleaseVersion))]
    [InlineData(3, nameof(AGResources.StringUpdatingFirmwareTillBetaVersion))]
    [InlineData(22, nameof(AGResources.StringUpdatingFirmwareTillAlphaVersion))]
    [InlineData(242, null)]
    public async Task OtherCommands_OneRow(byte command, string? text)
    {
        var item = Record(new DateTime(2025, 1, 1), command, Encoding.ASCII.GetBytes("LSWL-3.12"));

        // Commands 2, 3 and 22 yield their firmware-update text, a space and the version string
        // read from the parameter bytes. Command 242 has no text, so its single row is the command
        // in hex, "F2".
        string expected = text == null ? command.ToString("X2")
            : (string)typeof(AGResources).GetProperty(text, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.GetValue(null)! + " LSWL-3.12";
        Assert.Equal(new[] { expected }, await DetailRows(item));
    }
}
