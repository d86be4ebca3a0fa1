/*
 * Drives the whole app through AndroidHost and AndroidPhone against one simulated sensor per test.
 * Each test starts the phone, taps the sensor's row, presses Settings and answers the
 * change-password prompt, then opens the configuration page and waits for its read. It then opens
 * a cell's edit page, changes it, goes back, presses Write, and checks both the alert and the
 * bytes the sensor stored. Every test runs Leave in finally, which returns home and takes the
 * sensor off the radio.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using BelleVan.Host;
using BelleVan.MyElements;
using BelleVan.MyElements.CarouselViews;
using BelleVan.Resources.Strings;
using BelleVan.ViewModels.CarouselView;
using JalroLio;
using JalroLio.Devices;
using JalroLioPages;
using MauiLibrary;
using Plugin.BLE.Simulation;
using PrineraConsts;
using SimulatedSensors;
using static BelleVan.Tests.Jobs.Drive;

namespace BelleVan.Tests.Jobs;

/// <summary>
/// A sensor's settings: reached from its page's Settings button and the password check, the
/// configuration page reads, edits and writes the sensor's parameters.
/// </summary>
[Collection("Android host")]
public class ConfigurationTests
{
    /// <summary>
    /// The answer to the change-password prompt that OpenMenu meets after the Settings button.
    /// </summary>
    private const string NewPassword = "pass4321";

    private static void Start(SimSensor sensor)
    {
        // A temporary file-system root is created only when no activity is current; otherwise the
        // existing root is kept.
        if (AndroidHost.CurrentActivity == null)
            AndroidHost.FileSystemRoot = Directory.CreateTempSubdirectory("android").FullName;
        Radio.BluetoothOn = true;
        sensor.Place();
        AndroidPhone.Start();
    }

    /// <summary>Back to the home list (the app disconnects there), the sensor out of range.</summary>
    private static void Leave(SimSensor sensor)
    {
        Home();
        Radio.Remove(sensor.Peripheral);
    }

    /// <summary>Taps the sensor's row on the home list and waits for its page to connect.</summary>
    private static ItemBleDevicesPage OpenSensor(SimSensor sensor)
    {
        var home = Home();
        // The first ListView on the home page is taken as the sensor list.
        var list = Main(() => Find<ListView>(home).First());
        WaitUntil(() => list.ItemsSource.Cast<BaseDeviceBle>().Any(d => d.SerialNumberLLS == sensor.Serial), "the sensor's row");
        TapRow(list, d => ((BaseDeviceBle)d).SerialNumberLLS == sensor.Serial);
        var page = WaitForPage<ItemBleDevicesPage>();
        var loading = Main(() => (View)page.FindByName("vwLoading"));
        // The page counts as connected only once its first carousel page knows the firmware prefix
        // and the loading view is hidden.
        WaitUntil(() => ((ItemBleMain)page.CarouselViewPages[0]).PrefixFw != TypePrefixFw.IUnknown && !loading.IsVisible, "the connected sensor");
        return page;
    }

    /// <summary>Settings button, then the new password the default one must be replaced by: the settings menu opens.</summary>
    private static Page OpenMenu(ItemBleDevicesPage page)
    {
        Press(Main(() => Find<ItemBleDevicesMain>(page).First()), "buttonConfig");
        AnswerPassword(AGResources.StringChangePassword, NewPassword);
        // The menu is whichever page becomes current that is not the sensor page. Until then the
        // probe gives null and WaitUntil keeps waiting.
        return WaitUntil(() => AndroidPhone.CurrentPage is { } p && p != page ? p : null, "the settings menu");
    }

    /// <summary>
    /// The serial is the family's base plus the suffix: LSWL with 77001 gives 12077001, and MKWL
    /// gives 1077001. The name is "CFG" plus a family letter, which
    /// TheSensorsNameIsReadEditedAndWritten expects back.
    /// </summary>
    private static SimSensor Sensor(string family, int serialSuffix) => family switch
    {
        "AGLS" => new PrineraSensor("CFGA", 11000000 + serialSuffix),
        "PRINERA" => new PrineraSensor("CFGP", 10000000 + serialSuffix, "PRINERA-1.52"),
        "LSWL" => new LswlSensor("CFGL", 12000000 + serialSuffix),
        "AMWL" => new AmwlSensor("CFGM", 13000000 + serialSuffix),
        "MKWL" => new MkwlSensor("CFGK", 1000000 + serialSuffix),
        _ => new RdwlSensor("CFGR", 14000000 + serialSuffix),
    };

    /// <summary>From the start to the sensor's configuration page, its cells filled from the sensor.</summary>
    private static ConfigurationPage OpenConfiguration(SimSensor sensor)
    {
        Start(sensor);
        var menu = OpenMenu(OpenSensor(sensor));
        Press(menu, "bConfiguration");
        var page = WaitForPage<ConfigurationPage>();
        var loading = Main(() => (View)page.FindByName("vwLoading"));
        // The read counts as done only when the loading view is hidden.
        WaitUntil(() => !loading.IsVisible, "the configuration read");
        return page;
    }

    private static ConfigurationCellItem Cell(ConfigurationPage page, string name) =>
        Main(() => ((ListView)page.FindByName("listView")).ItemsSource.OfType<ConfigurationCellItem>().Single(c => c.NameCell == name));

    /// <summary>Taps a cell and gives the edit page it opens.</summary>
    private static T Edit<T>(ConfigurationPage page, string name) where T : Page
    {
        TapRow(Main(() => (ListView)page.FindByName("listView")), i => i is ConfigurationCellItem c && c.NameCell == name);
        return WaitForPage<T>();
    }

    /// <summary>
    /// Pops without animation; going back is how an edit reaches the configuration page's cells.
    /// </summary>
    private static void Back() => Main(() => AndroidPhone.CurrentPage!.Navigation.PopAsync(false));

    /// <summary>Presses "Write settings" and gives the alert that follows.</summary>
    private static AlertConfig Write(ConfigurationPage page)
    {
        // Dialogs shown before the press are skipped, so an earlier alert cannot be taken for this
        // write's answer; the last new alert is used.
        int shown = UserDialogs.Shown.Count;
        Press(page, "abWriteSettings");
        return WaitUntil(() => UserDialogs.Shown.Skip(shown).OfType<AlertConfig>().LastOrDefault(), "an alert");
    }

    [Theory]
    [InlineData("AGLS")]
    [InlineData("PRINERA")]
    [InlineData("LSWL")]
    [InlineData("AMWL")]
    [InlineData("MKWL")]
    [InlineData("RDWL")]
    public void TheSensorsNameIsReadEditedAndWritten(string family)
    {
        var sensor = Sensor(family, 77001);
        // MKWL and RDWL label the name cell with a different resource string than the other
        // families.
        string cell = family is "MKWL" or "RDWL" ? AGResourcesTklb.StringDeviceName : AGResources.StringIdentifier;
        try
        {
            var page = OpenConfiguration(sensor);
            Assert.Equal("CFG" + family switch { "AGLS" => "A", "PRINERA" => "P", "LSWL" => "L", "AMWL" => "M", "MKWL" => "K", _ => "R" }, Cell(page, cell).ValueCell);

            var edit = Edit<EditEntryPage>(page, cell);
            Main(() => ((Entry)edit.FindByName("entry")).Text = "NEWID");
            Back();
            Assert.Equal("NEWID", Cell(page, cell).ValueCell);

            var alert = Write(page);

            Assert.Equal(AGResources.StringSettingsHaveBeenSaved, alert.Message);
            // The sensor keeps the name in SimSensor.Text form with length 7.
            Assert.Equal(SimSensor.Text("NEWID", 7), sensor.Get((byte)EParamCommonWrite.GetSetBtId));
        }
        finally
        {
            Leave(sensor);
        }
    }

    private static void TapRadio(Page page, string text) => Tap(Main(() =>
        Find<Frame>(Find<RadioButton>(page).Single(r => ((NameCheck)r.Value).Name == text)).First()));

    [Fact]
    public void StepperAndCheckListEditsAreWritten()
    {
        var sensor = Sensor("AGLS", 77002);
        try
        {
            var page = OpenConfiguration(sensor);

            var stepper = Edit<EditStepperPage>(page, AGResources.StringNetworkAddress);
            Main(() => ((Entry)stepper.FindByName("entry")).Text = "5");
            Back();
            var list = Edit<EditCheckListPage>(page, AGResources.StringBaudRate);
            TapRadio(list, "9600");
            Back();
            Assert.Equal(("5", "9600"), (Cell(page, AGResources.StringNetworkAddress).ValueCell, Cell(page, AGResources.StringBaudRate).ValueCell));

            Assert.Equal(AGResources.StringSettingsHaveBeenSaved, Write(page).Message);
            // Address 5 is stored as one byte, and the baud rate as a 32-bit value.
            Assert.Equal(new byte[] { 5 }, sensor.Get(Consts.CMD_RD_WR_ADDR));
            Assert.Equal(SimSensor.U32(9600), sensor.Get(Consts.CMD_RD_WR_SPEED_BYTE));
        }
        finally
        {
            Leave(sensor);
        }
    }

    [Theory]
    [InlineData("AGLS")]
    [InlineData("LSWL")]
    [InlineData("PRINERA")]
    public void TheFullTankEditorShowsTheLiveLevelAndItsValueIsWritten(string family)
    {
        var sensor = Sensor(family, 77003);
        try
        {
            var page = OpenConfiguration(sensor);

            var edit = Edit<EditEntryPage>(page, AGResources.StringFullTank);
            Main(() => Find<EmptyFullTankView>(edit).Single());
            // Waits until the editor shows the not-stable text in capitals together with 1500.
            // After the sensor's level is set to 1200, the shown value must turn to 1700.
            var shown = AndroidPhone.WaitForScreen(s => s.Texts.Contains(AGResources.StringNotStable.ToUpper()) && s.Texts.Contains("1500"), Drive.Timeout);
            Assert.Contains("1500", shown.Texts);
            ((LlsSensor)sensor).Level = 1200;
            Assert.Contains("1700", AndroidPhone.WaitForScreen(s => s.Texts.Contains("1700"), Drive.Timeout).Texts);
            Main(() => ((Entry)edit.FindByName("entry")).Text = "3000");
            Back();

            Assert.Equal(AGResources.StringSettingsHaveBeenSaved, Write(page).Message);
            Assert.Equal(SimSensor.U32(3000), sensor.Get(Consts.CMD_RD_WR_FULLTANK));
        }
        finally
        {
            Leave(sensor);
        }
    }

    [Fact]
    public void MarkerCoordinatesArePastedFromTheClipboardAndWritten()
    {
        var sensor = new MkwlSensor("CFGK", 1077007, "MKWL-1.14");
        try
        {
            var page = OpenConfiguration(sensor);
            var sub = Edit<ConfigurationSubPage>(page, AGResourcesTklb.StringInputCoordinates);
            // The clipboard holds latitude, then longitude, separated by a comma; abAction pastes
            // them into the sub-page's cells.
            Main(() => Clipboard.SetTextAsync("55.751244, 37.618423"));

            Press(sub, "abAction");

            // Done once every sub-cell shows the digits of one of the two fractions.
            WaitUntil(() => sub.SubConfigurationCellItems.All(c => c.ValueCell.Contains("751244") || c.ValueCell.Contains("618423")), "the pasted coordinates");
            Back();
            Assert.Equal(AGResources.StringSettingsHaveBeenSaved, Write(page).Message);
            Assert.Equal((55.751244, 37.618423), (BitConverter.ToDouble(sensor.Get(TKMKConfigConst.PARAM_LAT)), BitConverter.ToDouble(sensor.Get(TKMKConfigConst.PARAM_LNG))));
        }
        finally
        {
            Leave(sensor);
        }
    }

    [Fact]
    public void AnOutputsThresholdsOutOfOrderAreRefused()
    {
        var sensor = Sensor("AMWL", 77008);
        try
        {
            var page = OpenConfiguration(sensor);
            // The operation mode is set to the second AMWL outputs entry. The upper threshold is
            // then set to 10 and the lower to 20, so the lower lies above the upper.
            TapRadio(Edit<EditCheckListPage>(page, AGResourcesTkam.StringOperationMode), PRINERAStringConst.ArrayOutputsModeAmwl[1].Name);
            Back();
            var sub = Edit<ConfigurationSubPage>(page, AGResourcesTkam.StringOperationModeSettings);
            var rows = Main(() => (ListView)sub.FindByName("listView"));
            foreach (var (cell, value) in new[] { (AGResourcesTkam.StringUpperThreshold, "10"), (AGResourcesTkam.StringLowerThreshold, "20") })
            {
                TapRow(rows, i => i is ConfigurationCellItem c && c.NameCell == cell);
                var edit = WaitForPage<EditEntryPage>();
                Main(() => ((Entry)edit.FindByName("entry")).Text = value);
                Back();
                // Each edit ends back on the sub-page before the next row is tapped.
                WaitForPage<ConfigurationSubPage>();
            }
            Back();
            WaitForPage<ConfigurationPage>();

            var alert = Write(page);

            Assert.Equal($"{AGResourcesTkam.StringIncorrectSettingsOutput1} {AGResourcesTkam.StringLowerThresholdMustNotExceedUpperThreshold}", alert.Message);
            // Nothing reaches the sensor: its parameter 32 still holds one zero byte.
            Assert.Equal(new byte[] { 0 }, sensor.Get(32));
        }
        finally
        {
            Leave(sensor);
        }
    }

    [Fact]
    public void ACalibrationTheRuleRejectsIsNotWritten()
    {
        var sensor = Sensor("AGLS", 77004);
        try
        {
            var page = OpenConfiguration(sensor);
            var edit = Edit<EditEntryPage>(page, AGResources.StringEmptyTank);
            // Empty tank is set to 4095, which the calibration rule rejects before writing, so the
            // sensor keeps 0.
            Main(() => ((Entry)edit.FindByName("entry")).Text = "4095");
            Back();

            var alert = Write(page);

            Assert.Equal((AGResources.StringIncorretEmptyFullTankCalibration, AGResources.StringError), (alert.Message, alert.Title));
            Assert.Equal(SimSensor.U32(0), sensor.Get(Consts.CMD_RD_WR_EMPTY));
        }
        finally
        {
            Leave(sensor);
        }
    }

    [Fact]
    public void ANewPasswordIsWrittenAndTheNextWriteUsesIt()
    {
        var sensor = Sensor("LSWL", 77007);
        try
        {
            var page = OpenConfiguration(sensor);
            var edit = Edit<EditEntryPage>(page, AGResources.StringPassword);
            Main(() => ((Entry)edit.FindByName("entry")).Text = "newpass9");
            Back();
            Assert.Equal(AGResources.StringSettingsHaveBeenSaved, Write(page).Message);
            // The new password is now in force on the sensor, and the second write, made after it,
            // must succeed too.
            Assert.Equal("newpass9", sensor.Password);

            edit = Edit<EditEntryPage>(page, AGResources.StringIdentifier);
            Main(() => ((Entry)edit.FindByName("entry")).Text = "NEWID");
            Back();

            Assert.Equal(AGResources.StringSettingsHaveBeenSaved, Write(page).Message);
            Assert.Equal(SimSensor.Text("NEWID", 7), sensor.Get((byte)EParamCommonWrite.GetSetBtId));
        }
        finally
        {
            Leave(sensor);
        }
    }

    [Fact]
    public void APasswordChangedMeanwhileGivesInvalidPassword()
    {
        var sensor = Sensor("LSWL", 77005);
        try
        {
            var page = OpenConfiguration(sensor);
            var edit = Edit<EditEntryPage>(page, AGResources.StringIdentifier);
            Main(() => ((Entry)edit.FindByName("entry")).Text = "NEWID");
            Back();
            // Another phone sets another password.
            sensor.Password = "other123";

            // The write is refused with the invalid-password alert, and the name stays the
            // sensor's starting CFGL.
            var alert = Write(page);

            Assert.Equal(AGResources.StringInvalidPassword, alert.Message);
            Assert.Equal(SimSensor.Text("CFGL", 7), sensor.Get((byte)EParamCommonWrite.GetSetBtId));
        }
        finally
        {
            Leave(sensor);
        }
    }

    [Fact]
    public void ResetPasswordMailsTheHashAndShowsWhyTheSensorRefusesTheCode()
    {
        var sensor = Sensor("LSWL", 77006);
        try
        {
            Start(sensor);
            var page = OpenSensor(sensor);
            Press(Main(() => Find<ItemBleDevicesConfiguration>(page).First()), "buttonResetPassword");
            var resetPage = WaitForPage<ResetPassworSettingsPage>();
            var reset = Main(() => Find<ResetPassworView>(resetPage).Single());

            Press(reset, "bGetHash");
            var hash = Main(() => (Entry)reset.FindByName("entryHash"));
            // The expected hash is the hex MD5 of the serial, a colon and "testtest" in UTF-8;
            // serial 12077006 hashes "12077006:testtest".
            string expected = PRINERAConfigConst.BytesToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes($"{sensor.Serial}:testtest")));
            WaitUntil(() => hash.Text == expected, "the hash");
            // Starts captures the intent the button launches, which must carry the hash as its
            // text and exactly one recipient.
            var mail = Starts(() => Press(reset, "bSendHashToEmail"));
            Assert.Equal((expected, "support@vendor.example"), (mail.GetStringExtra(Intent.ExtraText), mail.GetStringArrayExtra(Intent.ExtraEmail)!.Single()));

            int shown = UserDialogs.Shown.Count;
            // A code the sensor does not accept yields an error alert whose message is
            // lcVerifyErr's name, and the password stays "testtest".
            Main(() => ((Entry)reset.FindByName("entryResetText")).Text = "00112233445566778899AABBCCDDEEFF");
            Press(reset, "bResetPassword");
            var alert = WaitUntil(() => UserDialogs.Shown.Skip(shown).OfType<AlertConfig>().LastOrDefault(), "an alert");

            Assert.Equal((ELoaderCmd.lcVerifyErr.ToString(), AGResources.StringError), (alert.Message, alert.Title));
            Assert.Equal("testtest", sensor.Password);
        }
        finally
        {
            Leave(sensor);
        }
    }
}
