/*
 * Drives the tare-table, auto-calibration and event-log pages end to end against simulated sensors
 * on the Android host. Each test builds a sensor, opens its settings menu through OnMenu, presses
 * named controls through Drive and waits for pages, alerts, prompts or started intents. It then
 * checks both what the screen shows and what the simulated sensor holds afterwards: its tare
 * table, logs or auto-calibration state. Sensors shared by a test are changed from the test thread
 * while the app polls them, so each check waits for the page to catch up rather than asserting at
 * once.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using BelleVan.Classes;
using BelleVan.Host;
using BelleVan.MyElements.CarouselViews;
using BelleVan.Pages.CommonConfig;
using BelleVan.Pages.PopupPages;
using BelleVan.Pages.TareTable;
using BelleVan.Resources.Strings;
using CommunityToolkit.Maui.Views;
using JalroLio;
using JalroLio.DevicesParam;
using JalroLioPages;
using MauiLibrary;
using Plugin.BLE.Simulation;
using PrineraConsts;
using SimulatedSensors;

namespace BelleVan.Tests.Jobs;

/// <summary>
/// The tare and log pages, reached from a sensor's settings menu: manual and automatic
/// calibration, the tare table's actions, and the event log.
/// </summary>
[Collection("Android host")]
public class TareAndLogsTests
{
    /// <summary>Runs the job on the settings menu of the sensor, then takes it out of range.</summary>
    private static void OnMenu<TMenu>(SimSensor sensor, Action<TMenu> job) where TMenu : Page
    {
        // The finally block returns home and takes the sensor's peripheral out of Radio even when
        // an assertion inside job throws, so the next test starts from home without this sensor.
        try
        {
            job(Drive.OpenSettings<TMenu>(Drive.Place(sensor)));
        }
        finally
        {
            Drive.Home();
            Radio.Remove(sensor.Peripheral);
        }
    }

    /// <summary>
    /// The rows are copied to an array inside Drive.Main, so later comparisons work on a snapshot.
    /// Cast throws if the list holds anything but TarePoint.
    /// </summary>
    private static TarePoint[] Rows(ListView list) => Drive.Main(() => list.ItemsSource.Cast<TarePoint>().ToArray());

    private static ListView List(Element element, string name) => Drive.Main(() => (ListView)element.FindByName(name));

    [Fact]
    public void ManualCalibration_ShowsTheLiveLevel_AddsRemovesAndClearsRows_AndOpensItsParameters()
    {
        var sensor = new PrineraSensor("TARE01", 11077801, level: 1500);
        OnMenu<MenuSettingsPage>(sensor, menu =>
        {
            Drive.Press(menu, "bManualCalibration");
            var page = Drive.WaitForPage<ManualCalibrationPage>();
            var table = Drive.Main(() => (ContentView)page.FindByName("tareTableView"));
            var level = Drive.Main(() => (Label)table.FindByName("ltextLevelAdcFr"));
            var list = List(table, "listViewTare");
            Drive.WaitUntil(() => level.Text == "1500", "the live level");
            // The table may already hold rows when the page opens, so the counts that follow are
            // relative to this number, until the clear at the end.
            int before = Rows(list).Length;

            Drive.Press(table, "abAddRow");
            Drive.WaitUntil(() => Rows(list).Length == before + 1, "a row");
            // Changing the simulated level must reach the label. The second row then records 1700,
            // so each added row takes the live level at the moment of the press.
            sensor.Level = 1700;
            Drive.WaitUntil(() => level.Text == "1700", "the new level");
            Drive.Press(table, "abAddRow");
            Drive.WaitUntil(() => Rows(list).Length == before + 2, "a second row");
            Assert.Equal(new ushort[] { 1500, 1700 }, Rows(list).Skip(before).Select(p => p.Value));
            Drive.Press(table, "abSubRow");
            Drive.WaitUntil(() => Rows(list).Length == before + 1, "a row less");
            // Clearing asks for confirmation and empties the whole table, including any rows that
            // were there before, so the wait is for zero rather than for before.
            Drive.Press(table, "abDeleteAllRow");
            Drive.Confirm(AGResources.StringClearCalibrationTable, true);
            Drive.WaitUntil(() => Rows(list).Length == 0, "an empty table");

            Drive.Press(table, "abSettings");
            var param = Drive.WaitForPage<ManualCalibrationParamPage>();
            var cells = List(param, "listView");
            Drive.TapRow(cells, c => ((ConfigurationCellItem)c).configurationCellType == ConfigurationCellType.PARAM_MT_STEP_TARE_LITERS);
            var editor = Drive.WaitForPage<EditEntryPage>();
            // No save button is pressed. The edit is committed by popping the editor page, and the
            // parameter list must then show the new step.
            Drive.Main(() => ((Entry)editor.FindByName("entry")).Text = "25");
            Drive.Main(() => { Shell.Current.Navigation.PopAsync(false); });
            Drive.WaitUntil(() => AndroidPhone.CurrentPage == param && Screen.Read(param).Rows.Contains($"{AGResources.StringCalibrationStep} 25"), "the new step");
        });
    }

    [Fact]
    public void TareTableActions_ReadTheSensorsTable_WriteItBack_AndSaveItToAFileThatLoadsAgain()
    {
        var sensor = new PrineraSensor("TARE02", 11077802);
        (uint, uint)[] table = [(0, 100), (5000, 600), (10000, 1100), (15000, 1600), (20000, 2100)];
        // Each pair is litres times 100 and the ADC value, as Shown reads them back: (5000, 600)
        // is 50.00 litres at 600.
        sensor.TareTable.AddRange(table);
        OnMenu<MenuSettingsPage>(sensor, menu =>
        {
            Drive.Press(menu, "bManualCalibration");
            var manual = Drive.WaitForPage<ManualCalibrationPage>();
            var list = List(Drive.Main(() => (Element)manual.FindByName("tareTableView")), "listViewTare");
            (uint, uint)[] Shown() => Rows(list).Select(p => ((uint)Math.Round(p.litrs * 100), (uint)p.Value)).ToArray();
            // Actions waits for the manual page to be current first, because the read from the
            // sensor returns there before the next action can be opened.
            ActionTareTablePage Actions()
            {
                Drive.WaitUntil(() => AndroidPhone.CurrentPage == manual, "the manual calibration");
                Drive.Press(manual, "bActionsWithCalibration");
                return Drive.WaitForPage<ActionTareTablePage>();
            }

            Drive.Press(Actions(), "bReadWithPrinera");
            Drive.Confirm(AGResources.StringReadTareTableFromPrinera, true);
            Assert.Equal(AGResources.StringCalibrationTableReadSuccessfully, Drive.Alert());
            Drive.WaitUntil(() => AndroidPhone.CurrentPage == manual && Shown().SequenceEqual(table), "the sensor's table");

            // Emptying the sensor's table first proves that the write puts the rows back from the
            // app, not that they were left over.
            sensor.TareTable.Clear();
            var actions = Actions();
            Drive.Press(actions, "bWriteToPrinera");
            Assert.Equal(AGResources.StringCalibrationTableSavedSuccessfully, Drive.Alert());
            // By the time the success alert is shown, the sensor already holds the whole table in
            // the same order.
            Assert.Equal(table, sensor.TareTable);
            // The file written here, named after the serial, is the one picked from the list
            // further down.
            Drive.Press(actions, "bWriteToFile");
            Assert.Equal(AGResources.StringCalibrationTableSavedSuccessfully, Drive.Alert());

            Drive.Main(() => { Shell.Current.Navigation.PopAsync(false); });
            Drive.WaitUntil(() => AndroidPhone.CurrentPage == manual, "the manual calibration");
            // Clearing the app's table before reading the file proves that the rows come from the
            // file.
            Drive.Press(Drive.Main(() => (Element)manual.FindByName("tareTableView")), "abDeleteAllRow");
            Drive.Confirm(AGResources.StringClearCalibrationTable, true);
            Drive.WaitUntil(() => Rows(list).Length == 0, "an empty table");
            Drive.Press(Actions(), "bReadWithFile");
            var files = Drive.WaitUntil(() => Popup.Current as SelectPopupList<DataFile>, "the list of files");
            var fileList = Drive.Main(() => Drive.Find<ListView>(files.Content!).First());
            // The file is picked by its serial suffix, since the test does not fix the part of the
            // name before the space.
            Drive.TapRow(fileList, f => ((DataFile)f).Name.EndsWith(" 11077802_ADC.txt"));
            Assert.Equal(AGResources.StringCalibrationTableReadSuccessfully, Drive.Alert());
            Drive.WaitUntil(() => AndroidPhone.CurrentPage == manual && Shown().SequenceEqual(table), "the table from the file");
        });
    }

    // A 32-byte log record as the sensor keeps it: seconds since 01.01.2014, command, 0, data.
    private static byte[] LogRecord(DateTime time, byte command, params byte[] data)
    {
        // Unused bytes stay 0xFF. Data goes in from offset 6, so it can hold at most 26 bytes;
        // more makes CopyTo throw.
        var record = Enumerable.Repeat((byte)0xFF, 32).ToArray();
        // Midnight on 1 Jan 2025 is 4018 days after 1 Jan 2014 (three leap days), which gives
        // 347155200 seconds.
        BitConverter.GetBytes((uint)(time - new DateTime(2014, 1, 1)).TotalSeconds).CopyTo(record, 0);
        record[4] = command;
        record[5] = 0;
        data.CopyTo(record, 6);
        return record;
    }

    [Fact]
    public void EventLog_ReadsTheCountThenTheRecords_ARowOpensItsChanges_AndClearingEmptiesIt()
    {
        var sensor = new LswlSensor("LOG01", 12077803);
        // Four records with command 243 on 1 to 4 Jan 2025, then one 244 record whose data is
        // 0x00, 7.
        for (int i = 0; i < 4; i++)
            sensor.Logs.Add(LogRecord(new DateTime(2025, 1, 1 + i), 243));
        sensor.Logs.Add(LogRecord(new DateTime(2025, 2, 1, 10, 20, 30), 244, 0x00, 7));
        OnMenu<MenuSettingsLswlPage>(sensor, menu =>
        {
            // The count is taken inside the job, after the menu has opened, so it holds whatever
            // the sensor logged while its settings were opened.
            int count = sensor.Logs.Count; // and the new password's record
            Drive.Press(menu, "bEventLog");
            var page = Drive.WaitForPage<EventLogPage>();

            Drive.Press(page, "buttonReadLog");

            Assert.Equal(AGResources.StringLogsReadSuccessfully, Drive.Alert());
            var rows = Drive.Main(() => Screen.Read(page).Rows);
            Assert.Equal(count, rows.Count);
            // Each 243 record is shown as a calibration-table change and the 244 record as a
            // settings change, dated dd.MM.yyyy HH:mm:ss.
            Assert.Equal(4, rows.Count(r => r.EndsWith(AGResources.StringChangingCalibrationTable)));
            Assert.Contains($"01.02.2025 10:20:30 {AGResources.StringChangingSettings}", rows);

            Drive.TapRow(List(page, "listView"), r => ((LogsDeviceItem)r).dtStrFix == "01.02.2025 10:20:30");
            var detail = Drive.WaitUntil(() => Popup.Current as DetailLogInfoPage, "the record's changes");
            // The single data pair of the 244 record gives exactly one change line, with the value
            // 7.
            Assert.Equal(new[] { $"{AGResources.StringChangingAddressTo} 7" }, Drive.Main(() => detail.listLogsDeviceItemParams.Select(p => p.strDescription).ToArray()));
            Drive.Main(() => detail.Close());

            Drive.Press(page, "buttonClearLog");
            Drive.Confirm(AGResources.StringAreYouSure, true);
            Assert.Equal(AGResources.StringLogsRemovedSuccessfully, Drive.Alert());
            Assert.Empty(Drive.Main(() => Screen.Read(page).Rows));
            // After clearing, the sensor keeps none of the 243 records. Other records are not
            // checked, so the sensor's list need not be empty.
            Assert.DoesNotContain(sensor.Logs, r => r[4] == 243);
        });
    }

    [Fact]
    public void EventLog_OfASensorWithoutRecords_SaysSo()
    {
        var sensor = new LswlSensor("LOG02", 12077804) { Password = "logs0001" };
        OnMenu<MenuSettingsLswlPage>(sensor, menu =>
        {
            Drive.Press(menu, "bEventLog");
            Drive.Press(Drive.WaitForPage<EventLogPage>(), "buttonReadLog");

            Assert.Equal(AGResources.StringNoLogs, Drive.Alert());
        });
    }

    /// <summary>Counts one record more than it holds: the block past its records comes back empty.</summary>
    private sealed class LogCountingAheadSensor(string name, int serial) : LswlSensor(name, serial)
    {
        /// <summary>
        /// Reading logs with data[0] == 0 asks for the count, which this sensor overstates by one.
        /// A later request carries its start index as a uint at data[1], and at or past the real
        /// count only OK comes back. With one record the count reads 2, and the request from index
        /// 1 gets [OK] alone.
        /// </summary>
        protected override byte[] Answer(byte cmd, byte[] data) => cmd != CMD_READ_LOGS ? base.Answer(cmd, data)
            : data[0] == 0 ? [OK, .. BitConverter.GetBytes(Logs.Count + 1)]
            : BitConverter.ToUInt32(data, 1) >= Logs.Count ? [OK] : base.Answer(cmd, data);
    }

    [Fact]
    public void EventLog_EndsAtAnEmptyBatch_WithTheRecordsRead()
    {
        var sensor = new LogCountingAheadSensor("LOG03", 12077808);
        sensor.Logs.Add(LogRecord(new DateTime(2025, 1, 1), 243));
        OnMenu<MenuSettingsLswlPage>(sensor, menu =>
        {
            int count = sensor.Logs.Count;
            Drive.Press(menu, "bEventLog");
            var page = Drive.WaitForPage<EventLogPage>();

            Drive.Press(page, "buttonReadLog");

            Assert.Equal(AGResources.StringLogsReadSuccessfully, Drive.Alert());
            // The page shows the records actually read, not the count the sensor reported.
            Assert.Equal(count, Drive.Main(() => Screen.Read(page).Rows).Count);
        });
    }

    [Theory]
    [InlineData("bEventLog", 10077805, nameof(AGResources.StringNotSupportedCurrentFirmware))]
    [InlineData("bAutoCalibration", 10077807, nameof(AGResources.StringSwitchFrequencyOutputToAutoCalibrationMode))]
    public void Menu_RefusesTheEventLogOnOldFirmware_AndAutoCalibrationOutsideItsOutputMode(string button, int serial, string message)
    {
        // The name is built from the serial, for example 10077805 % 100 = 5 gives "REF5". The
        // message is passed as a resource name because attribute arguments must be constants.
        var sensor = new PrineraSensor("REF" + serial % 100, serial, "PRINERA-1.51"); // frequency output mode 0
        OnMenu<MenuSettingsPage>(sensor, menu =>
        {
            Drive.Press(menu, button);

            Assert.Equal(AGResources.ResourceManager.GetString(message), Drive.Alert());
            // Assert.Same shows that the refusal left the menu in place and opened no page.
            Assert.Same(menu, AndroidPhone.CurrentPage);
        });
    }

    [Fact]
    public void AutoCalibration_OptionsAndStartAreWrittenToTheSensor_ItsPointsAreRead_AndStopEndsIt()
    {
        var sensor = new PrineraSensor("AUTO01", 11077806);
        // Mode 3 is set before the sensor is placed, so the menu does not refuse auto calibration
        // as it does in the previous test.
        sensor.Set(Consts.CMD_RD_WR_OUT_FREQ_MODE, [3]); // the frequency output set to auto calibration
        byte State() => sensor.Get(Consts.CMD_RD_WR_AUTO_TARE_START)[0];
        OnMenu<MenuSettingsPage>(sensor, menu =>
        {
            Drive.Press(menu, "bAutoCalibration");
            var page = Drive.WaitForPage<AutoCalibrationPage>();
            var loading = Drive.Main(() => (View)page.FindByName("vwLoading"));
            // The page hides its loading view once the sensor's settings are read; pressing
            // earlier could act on empty values.
            Drive.WaitUntil(() => !loading.IsVisible, "the sensor's settings");
            var main = Drive.Main(() => Drive.Find<AutoCalibrationMain>(page).First());

            Drive.Press(main, "bAutoCalibrationOptions");
            var options = Drive.WaitForPage<AutoCalibrationParamPage>();
            Drive.TapRow(List(options, "listView"), c => ((ConfigurationCellItem)c).configurationCellType == ConfigurationCellType.PARAM_AT_CAPACITY_TARE_TANK);
            var editor = Drive.WaitForPage<EditEntryPage>();
            Drive.Main(() => ((Entry)editor.FindByName("entry")).Text = "800");
            Drive.Main(() => { Shell.Current.Navigation.PopAsync(false); });
            Drive.WaitForPage<AutoCalibrationParamPage>();
            // Two pops are needed: the first leaves the editor and commits 800, the second leaves
            // the options page.
            Drive.Main(() => { Shell.Current.Navigation.PopAsync(false); });
            Drive.WaitUntil(() => AndroidPhone.CurrentPage == page, "the auto calibration");

            Drive.Press(main, "bAutoCalibrationStart");
            Drive.WaitUntil(() => State() == (byte)StateAutotareEnum.MOVE_TO_ZERO, "the start written");
            // By the time the start state is seen, the capacity of 800 entered above must already
            // be in the sensor's params, as a uint at offset 1.
            Assert.Equal(800u, BitConverter.ToUInt32(sensor.Get(Consts.CMD_RD_WR_AUTO_TARE_PARAMS), 1));

            // The sensor calibrates: pumping, two points passed.
            sensor.TareTable.AddRange([(0, 300), (10000, 900)]);
            sensor.Set(Consts.CMD_RD_WR_AUTO_TARE_START, [(byte)StateAutotareEnum.IN_PROGRESS, 2, 1, 0]);
            var table = Drive.Main(() => (Element)Drive.Find<AutoCalibrationTable>(page).First().FindByName("tareTableView"));
            var list = List(table, "listViewTare");
            // The page picks up the sensor's new state and table by itself, and its rows must show
            // the two ADC points in order.
            Drive.WaitUntil(() => Rows(list).Select(p => p.Value).SequenceEqual(new ushort[] { 300, 900 }), "the points read");

            Drive.Press(main, "bAutoCalibrationStop");
            Drive.WaitUntil(() => State() == (byte)StateAutotareEnum.NONE, "the stop written");
        });
    }

    /// <summary>Manual calibration with a row added, then the table's actions.</summary>
    private static ActionTareTablePage TareActions(Page menu)
    {
        Drive.Press(menu, "bManualCalibration");
        var manual = Drive.WaitForPage<ManualCalibrationPage>();
        var table = Drive.Main(() => (Element)manual.FindByName("tareTableView"));
        int rows = Rows(List(table, "listViewTare")).Length;
        Drive.Press(table, "abAddRow");
        Drive.WaitUntil(() => Rows(List(table, "listViewTare")).Length == rows + 1, "a row");
        Drive.Press(manual, "bActionsWithCalibration");
        return Drive.WaitForPage<ActionTareTablePage>();
    }

    [Fact]
    public void TareTableByMail_AsksForTheAddress_SendsTheZippedTable_AndOffersTheAddressAgain()
    {
        var sensor = new PrineraSensor("TARE03", 11077803);
        // The latest open prompt carrying the e-mail title is taken, so a prompt left from earlier
        // is not matched.
        PromptConfig Prompt() => Drive.WaitUntil(() => UserDialogs.Open.OfType<PromptConfig>().LastOrDefault(p => p.Title == AGResources.StringEnterEmail), "the e-mail prompt");
        OnMenu<MenuSettingsPage>(sensor, menu =>
        {
            var actions = TareActions(menu);

            // Drive.Starts returns the intent that the app starts while this block runs; the
            // prompt has to be answered inside it.
            var mail = Drive.Starts(() =>
            {
                Drive.Press(actions, "bWriteToMail");
                var prompt = Prompt();
                Drive.Main(() => UserDialogs.Answer(prompt, "fleet@example.com"));
            });

            Assert.Equal(["fleet@example.com"], mail.GetStringArrayExtra(Intent.ExtraEmail));
            // Exactly one file is attached: a zip holding a single entry, the table named after
            // the serial.
            using (var archive = System.IO.Compression.ZipFile.OpenRead(Assert.Single(Drive.Files(mail))))
                Assert.EndsWith(" 11077803_ADC.txt", archive.Entries.Single().Name);
            Drive.Home();
            // The menu is opened again without placing the sensor a second time. The new prompt
            // must offer the address entered before, so it is kept beyond a single page.
            Drive.Press(TareActions(Drive.OpenSettings<MenuSettingsPage>(sensor)), "bWriteToMail");
            Assert.Equal("fleet@example.com", Prompt().Text);
        });
    }

    [Fact]
    public void TareTableShare_HandsTheTableFileToTheShareSheet()
    {
        OnMenu<MenuSettingsPage>(new PrineraSensor("TARE04", 11077804), menu =>
        {
            var actions = TareActions(menu);

            var share = Drive.Starts(() => Drive.Press(actions, "bWriteToShareFile"));

            // The table is shared through a send intent titled with the calibration-table string.
            Assert.Equal((Intent.ActionSend, AGResources.StringCalibrationTable), (share.Action, share.GetStringExtra(Intent.ExtraTitle)));
            var file = Assert.Single(Drive.Files(share));
            Assert.EndsWith(" 11077804_ADC.txt", file);
            // The one attached file must exist on disk, not just be named, and its name ends with
            // the serial.
            Assert.True(File.Exists(file));
        });
    }
}
