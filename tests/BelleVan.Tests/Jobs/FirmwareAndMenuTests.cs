/*
 * Tests of the flyout menu and of sensor firmware updates, run against a local firmware server
 * that serves the image files a test writes to a temporary folder. The constructor points LoaderFw
 * at that server, starts the app and returns home; Dispose goes home again, removes each sensor
 * made through Sensor, stops the server and restores the saved address, so a test that repoints
 * LoaderFw.ServerAddress leaves it as it found it. Sensor gives each test sensors with names and
 * serials of their own, Image puts firmware files on the server, and OpenUpdateFw walks from the
 * home list through the password dialog to the update page. Menu, Press, Alert, Dialog and
 * TapRadio wrap Drive for the flyout, buttons and dialogs.
 */
using System.Net;
using System.Net.Sockets;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using BelleVan.Host;
using BelleVan.MainMenu;
using BelleVan.MyElements.CarouselViews;
using BelleVan.Resources.Strings;
using FrimwareTools.Server;
using JalroLio;
using JalroLio.Devices;
using MauiCustomRenderers;
using MauiLibrary;
using Plugin.BLE.Simulation;
using SimulatedSensors;

namespace BelleVan.Tests.Jobs;

// The flyout menu (type of devices, firmware store, settings, support, about) and the firmware
// update of a sensor, from the app's start on the stand-ins, with the firmware server stand-in
// serving a folder the test writes.
[Collection("Android host")]
public class FirmwareAndMenuTests : IDisposable
{
    /// <summary>
    /// Static because xUnit builds a new instance for each test; Interlocked.Increment gives every
    /// call a number of its own.
    /// </summary>
    private static int _next;

    private readonly string _folder = Directory.CreateTempSubdirectory("fw").FullName;
    private readonly FirmwareServer.FirmwareServer _server;
    private readonly List<SimSensor> _sensors = new();
    /// <summary>
    /// Field initializers run before the constructor body repoints the address, so this holds the
    /// address that was in place, for Dispose to put back.
    /// </summary>
    private readonly string _serverAddress = LoaderFw.ServerAddress;

    public FirmwareAndMenuTests()
    {
        _server = new FirmwareServer.FirmwareServer(_folder);
        LoaderFw.ServerAddress = _server.BaseAddress;
        // As in DeviceTests, a temporary file system root is made only while no activity exists.
        if (AndroidHost.CurrentActivity == null)
            AndroidHost.FileSystemRoot = Directory.CreateTempSubdirectory("android").FullName;
        Radio.BluetoothOn = true;
        AndroidPhone.Start();
        Drive.Home();
    }

    public void Dispose()
    {
        Drive.Home();
        foreach (var sensor in _sensors)
            Radio.Remove(sensor.Peripheral);
        _server.Dispose();
        LoaderFw.ServerAddress = _serverAddress;
    }

    /// <summary>A sensor of its own for the test, in range.</summary>
    private SimSensor Sensor(string family, int serialBase, string? version = null)
    {
        int n = Interlocked.Increment(ref _next);
        // For family LSWL, base 12000000 and n = 1, the name is FWL001 and the serial 12005001;
        // the counter keeps the sensors of different tests apart.
        var sensor = new SensorSpec(family, $"FW{family[0]}{n:D3}", serialBase + 5000 + n, Version: version).Create();
        _sensors.Add(sensor);
        sensor.Place();
        return sensor;
    }

    /// <summary>Puts an image "&lt;version&gt;_&lt;type&gt;.bin" of the length on the server.</summary>
    private void Image(string version, string type, int length = 1000)
    {
        var data = new byte[length];
        // Seeding Random with the length makes the bytes the same on every run for a given length.
        new Random(length).NextBytes(data);
        File.WriteAllBytes(Path.Combine(_folder, $"{version}_{type}.bin"), data);
    }

    private static string FreeAddress()
    {
        // Port 0 lets the system pick a free port; the listener is stopped at once, so the
        // returned address has nothing listening on it, which the server-down tests use to make
        // the connection fail.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return $"http://127.0.0.1:{port}/";
    }

    /// <summary>Picks the flyout menu item with the text.</summary>
    private static void Menu(string text) => Drive.Main(() =>
    {
        var list = Shell.Current.FindByName<CollectionView>("list");
        // Setting SelectedItem is what picks the item; Single throws if no item, or more than one,
        // has that name.
        list.SelectedItem = ((IEnumerable<MainMenuItem>)list.ItemsSource).Single(i => i.Name == text);
    });

    /// <summary>Presses the shown button of the page in front with the text.</summary>
    private static void Press(string text) => Drive.Press(Drive.WaitUntil(() => Drive.Find<AnimatedButton>(AndroidPhone.CurrentPage!)
        .FirstOrDefault(b => b.TextButton == text && IsShown(b)), "button " + text));

    private static bool IsShown(Element element)
    {
        // Walks up through the parents: an element counts as shown only if neither it nor any
        // ancestor has IsVisible set to false.
        for (Element? e = element; e != null; e = e.Parent)
            if (e is VisualElement { IsVisible: false })
                return false;
        return true;
    }

    /// <summary>
    /// Returns the latest open dialog of the type that matches, polling up to the Drive timeout.
    /// </summary>
    private static T Dialog<T>(Func<T, bool> match) where T : class =>
        Drive.WaitUntil(() => UserDialogs.Open.OfType<T>().LastOrDefault(match), typeof(T).Name);

    /// <summary>Waits for the alert whose title or message is the text and presses OK.</summary>
    private static void Alert(string text)
    {
        var alert = Dialog<AlertConfig>(a => a.Title == text || a.Message == text);
        Drive.Main(() => UserDialogs.Answer(alert));
    }

    private static void Answer(ConfirmConfig confirm, bool ok) => Drive.Main(() => UserDialogs.Answer(confirm, ok));

    /// <summary>
    /// Takes the one radio button whose value is a NameCheck with that name and taps the first
    /// Frame under it; the cast throws if a radio button's value is of another type.
    /// </summary>
    private static void TapRadio(Page page, string text) => Drive.Tap(Drive.Main(() =>
        Drive.Find<Frame>(Drive.Find<RadioButton>(page).Single(r => ((NameCheck)r.Value).Name == text)).First()));

    [Fact]
    public void TypeOfDevicesFiltersTheHomeList()
    {
        var lswl = Sensor("LSWL", 12000000);
        var amwl = Sensor("AMWL", 13000000);
        string lswlRow = $"S/N {lswl.Serial}", amwlRow = $"S/N {amwl.Serial}";
        // Both rows must be listed before the filter is picked, or the filtered check could pass
        // only because the LSWL row had not appeared yet.
        AndroidPhone.WaitForScreen(s => s.Rows.Any(r => r.Contains(amwlRow)) && s.Rows.Any(r => r.Contains(lswlRow)), Drive.Timeout);
        try
        {
            PickType(PRINERAStringConst.ArrayTypeDevices[2].Name);

            var screen = AndroidPhone.WaitForScreen(s => s.Rows.Any(r => r.Contains(amwlRow)) && !s.Rows.Any(r => r.Contains(lswlRow)), Drive.Timeout);
            Assert.Contains(screen.Rows, r => r.Contains(amwlRow));
            Assert.DoesNotContain(screen.Rows, r => r.Contains(lswlRow));
        }
        finally
        {
            // The finally picks the type at index 0 again so the filter does not stay in force for
            // later tests; the assert after it checks that the LSWL row is back.
            PickType(PRINERAStringConst.ArrayTypeDevices[0].Name);
        }
        Assert.Contains(AndroidPhone.WaitForScreen(s => s.Rows.Any(r => r.Contains(lswlRow)), Drive.Timeout).Rows, r => r.Contains(lswlRow));
    }

    // Opens "Type of devices", taps the type and goes back to the list.
    private static void PickType(string type)
    {
        Menu(AGResources.StringTypeOfDevices.ToUpper());
        TapRadio(Drive.WaitForPage<global::JalroLioPages.EditCheckListPage>(), type);
        // Drive.Home after the tap pops back to the home list.
        Drive.Home();
    }

    [Fact]
    public void DownloadFirmwareFillsTheStoreFromTheServer()
    {
        // Both images are served, but only the LSWL Release image may be listed in the store after
        // the download.
        Image("LSWL-07.01", "Release");
        Image("AMWL-07.02", "Beta");

        Menu(AGResources.StringDownloadFwCell.ToUpper());
        Drive.WaitForPage<LoaderFwPage>();
        Alert(AGResources.StringSuccessfullyUploadedFws);

        var screen = AndroidPhone.ReadScreen();
        Assert.Contains(screen.Rows, r => r.StartsWith("LSWL-07.01 "));
        Assert.DoesNotContain(screen.Rows, r => r.StartsWith("AMWL-07.02 "));
    }

    [Fact]
    public void DownloadFirmwareWithTheServerDownOffersToRepeat()
    {
        // Nothing listens at this address, so the download fails.
        LoaderFw.ServerAddress = FreeAddress();

        Menu(AGResources.StringDownloadFwCell.ToUpper());
        Drive.WaitForPage<LoaderFwPage>();
        var first = Dialog<ConfirmConfig>(c => c.Title == AGResources.StringNoConnectionServer);
        // The cancel button carries the repeat text: answering false repeats, which must bring a
        // second confirm distinct from the first; answering true on that one gives up, and the
        // loading overlay must then go away.
        Assert.Equal(AGResources.StringRepeat, first.CancelText);
        Answer(first, false);

        var second = Dialog<ConfirmConfig>(c => c.Title == AGResources.StringNoConnectionServer && c != first);
        Answer(second, true);
        Drive.WaitUntil(() => !AndroidPhone.CurrentPage!.FindByName<View>("vwLoading").IsVisible, "the loading overlay to go");
    }

    [Fact]
    public void SettingsSavesTheScreenAutoLock()
    {
        // The current value is read first and the opposite answer picked, so the test makes a
        // change whatever an earlier run left saved.
        bool before = Classes.SettingsClass.GetScreenBrightControl();
        string wanted = before ? AGResources.StringNo : AGResources.StringYes;

        Menu(AGResources.StringSettings.ToUpper());
        var settings = Drive.WaitForPage<SettingsPage>();
        Drive.TapRow(Drive.Main(() => Drive.Find<ListView>(settings).First()), i => i is global::JalroLioPages.ConfigurationCellItem c && c.configurationCellType == global::JalroLioPages.ConfigurationCellType.PARAM_ST_SCREEN_AUTO_BLOCK);
        TapRadio(Drive.WaitForPage<global::JalroLioPages.EditCheckListPage>(), wanted);
        // The edit list page is popped without animation and the returned task awaited, so the
        // settings page is back in front before the checks.
        Drive.Main(() => settings.Navigation.PopAsync(false)).Wait(Drive.Timeout);

        Assert.Equal(!before, Classes.SettingsClass.GetScreenBrightControl());
        Assert.Contains(AndroidPhone.ReadScreen().Rows, r => r.StartsWith(AGResources.StringScreenAutoLock) && r.EndsWith(wanted));
    }

    [Fact]
    public void SupportSendsTheLogFileToTheSupportAddress()
    {
        Menu(AGResources.StringSupport.ToUpper());
        Drive.WaitForPage<SupportPage>();

        // Drive.Starts returns the intent the press starts; it must name the support address and
        // hand on a log file that exists.
        var mail = Drive.Starts(() => Press(AGResources.StringSendLogs.ToUpper()));

        Assert.Equal(["support@vendor.example"], mail.GetStringArrayExtra(Intent.ExtraEmail));
        Assert.Contains(Drive.Files(mail), f => f.EndsWith("/logs/tklstlogs.csv") && File.Exists(f));
    }

    [Fact]
    public void AboutShowsTheVersionAndItsRowsCallTheirApps()
    {
        var activity = AndroidHost.CurrentActivity!;
        // The package is marked installed so that the last row has an app to start.
        activity.PackageManager.SetInstalled("com.skype.raider", true);

        Menu(AGResources.StringAbout.ToUpper());
        var about = Drive.WaitForPage<AboutPage>();
        var cells = Drive.Main(() => ((TableView)about.Content).Root.SelectMany(s => s).ToList());
        Assert.Contains(cells, c => c is ViewCell { View: Label l } && l.Text == AndroidHost.VersionName);

        // Address, the two phones, e-mail, Skype.
        Intent Tap(int row) =>
            Drive.Starts(() => Drive.Main(() => ((ITableViewController)about.Content).Model.RowSelected(cells.OfType<ViewCellTapped>().ElementAt(row))));

        // Tap indexes only the tappable cells, in table order: 0 is the address, 2 the second
        // phone, 3 the e-mail and 4 the last row; row 1 is not checked.
        var maps = Tap(0);
        // Only the part of the maps data before '?' is compared.
        Assert.Equal(("com.google.android.apps.maps", "geo:55.000000,61.000000"), (maps.Package, maps.Data!.ToString()!.Split('?')[0]));
        var dial = Tap(2);
        Assert.Equal((Intent.ActionDial, "tel:+15550100002"), (dial.Action, dial.Data!.ToString()));
        Assert.Equal(["support@app-vendor.example"], Tap(3).GetStringArrayExtra(Intent.ExtraEmail));
        Assert.Equal("skype:app.vendor.support?call", Tap(4).Data!.ToString());
    }

    /// <summary>
    /// Opens the sensor from the home list, enters its settings (the default password must be
    /// replaced first), and from its settings menu "Updating firmware" and the source.
    /// </summary>
    private static UpdateFwPage OpenUpdateFw(SimSensor sensor, bool fromServer)
    {
        var home = Drive.Home();
        var list = Drive.Main(() => Drive.Find<ListView>(home).First());
        Drive.WaitUntil(() => list.ItemsSource.Cast<BaseDeviceBle>().Any(d => d.SerialNumberLLS == sensor.Serial), "the sensor's row");
        Drive.TapRow(list, i => ((BaseDeviceBle)i).SerialNumberLLS == sensor.Serial);
        var page = Drive.WaitForPage<ItemBleDevicesPage>();
        // Here the sensor counts as connected once the loading overlay is hidden and the main view
        // is present.
        Drive.WaitUntil(() => !page.FindByName<View>("vwLoading").IsVisible && Drive.Find<ItemBleDevicesMain>(page).Any(), "the sensor to connect");
        Drive.Press(Drive.Main(() => Drive.Find<ItemBleDevicesMain>(page).First()), "buttonConfig");
        // Each sensor from Sensor is new and so still on the default password, which must be
        // replaced, here by "qwerty12", before the menu opens.
        Drive.AnswerPassword(AGResources.StringChangePassword, "qwerty12");

        Drive.WaitUntil(() => AndroidPhone.CurrentPage is BaseContentPage p && p.GetType().Name.StartsWith("MenuSettings"), "the settings menu");
        Press(AGResources.StringUpdatingFirmware.ToUpper());
        Drive.WaitForPage<UpdateFwSelectorPage>();
        Press((fromServer ? AGResources.StringUpdateFwFromServer : AGResources.StringUpdateFwFromLocal).ToUpper());
        return Drive.WaitForPage<UpdateFwPage>();
    }

    private static bool Shown(Page page, string name) => IsShown(page.FindByName<View>(name));

    private static string Text(Page page, string name) => page.FindByName<Label>(name).Text;

    [Theory]
    [InlineData("LSWL", 12000000, "LSWL-3.12", "LSWL-03.14", "LSWL-03.15")]
    [InlineData("AMWL", 13000000, "AMWL-1.05", "AMWL-01.07", "AMWL-02.00")]
    [InlineData("MKWL", 1000000, "MKWL-2.01", "MKWL-02.02", "MKWL-02.03")]
    [InlineData("RDWL", 14000000, "RDWL-1.00", "RDWL-01.03", "RDWL-01.10")]
    public void UpdateFromTheServerInstallsTheNewerRelease(string family, int serialBase, string version, string release, string beta)
    {
        // The release and beta images differ in length, and after Download and install the sensor
        // must report the release version, not the beta.
        Image(release, "Release", 3000);
        Image(beta, "Beta", 500);
        var sensor = Sensor(family, serialBase, version);

        var page = OpenUpdateFw(sensor, fromServer: true);
        Drive.WaitUntil(() => Shown(page, "gReleaseFw") && Shown(page, "gBetaFw"), "the release and beta offered");
        Assert.Equal(release, Drive.Main(() => Text(page, "lVersionReleaseFw")));
        Assert.Equal(beta, Drive.Main(() => Text(page, "lVersionBetaFw")));

        Press(AGResources.StringDownloadAndInstall.ToUpper());

        Alert(AGResources.StringFremwareInstalledSuccessfully);
        Assert.Equal(release, sensor.Version);
    }

    [Fact]
    public void TheBetaIsInstalledOnlyAfterTheUserConfirms()
    {
        Image("LSWL-03.40", "Release");
        Image("LSWL-03.41", "Beta", 1500);
        var sensor = Sensor("LSWL", 12000000);
        var page = OpenUpdateFw(sensor, fromServer: true);
        Drive.WaitUntil(() => Shown(page, "gBetaFw"), "the beta offered");

        // Declining the are-you-sure confirm must leave the loading overlay hidden; the same
        // press, confirmed, then installs the beta.
        Drive.Press(page, "bUpdateBeta");
        Answer(Dialog<ConfirmConfig>(c => c.Title == AGResources.StringAreYouSure), false);
        Assert.False(Drive.Main(() => Shown(page, "vwLoading")), "a load started without the confirmation");
        Drive.Press(page, "bUpdateBeta");
        Answer(Dialog<ConfirmConfig>(c => c.Title == AGResources.StringAreYouSure), true);

        Alert(AGResources.StringFremwareInstalledSuccessfully);
        Assert.Equal("LSWL-03.41", sensor.Version);
    }

    [Fact]
    public void ALoadBrokenOffContinuesAfterTheReconnect()
    {
        Image("LSWL-03.30", "Release", 8000);
        var sensor = Sensor("LSWL", 12000000);
        var page = OpenUpdateFw(sensor, fromServer: true);
        Drive.WaitUntil(() => Shown(page, "gReleaseFw"), "the release offered");
        Press(AGResources.StringDownloadAndInstall.ToUpper());
        // Waiting for a tenth of the progress makes the link drop during the load; the 8000-byte
        // image gives the load time to be caught part way.
        Drive.WaitUntil(() => Drive.Find<ProgressBar>(page).Single().Progress >= 0.1, "a tenth of the image loaded");

        Radio.Remove(sensor.Peripheral);
        Drive.WaitUntil(() => Screen.Read(page).Texts.Contains(AGResources.StringConnectToPRINERA), "the lost connection shown");
        // Placing the sensor back and confirming the lost connection dialog must finish the
        // install, leaving the sensor on the served version.
        sensor.Place();

        Answer(Dialog<ConfirmConfig>(c => c.Title == AGResources.StringConnectionWithDeviceLost), true);
        Alert(AGResources.StringFremwareInstalledSuccessfully);
        Assert.Equal("LSWL-03.30", sensor.Version);
    }

    [Fact]
    public void UpdateFromTheStoreInstallsAnImageDownloadedBefore()
    {
        Image("LSWL-03.20", "Release");
        Menu(AGResources.StringDownloadFwCell.ToUpper());
        Alert(AGResources.StringSuccessfullyUploadedFws);
        Drive.Home();
        // The server is stopped after the download, so the update can only use the image the store
        // already holds.
        _server.Dispose();
        var sensor = Sensor("LSWL", 12000000);

        var page = OpenUpdateFw(sensor, fromServer: false);
        Drive.WaitUntil(() => Shown(page, "gReleaseFw"), "the stored release offered");
        Assert.Equal("LSWL-03.20", Drive.Main(() => Text(page, "lVersionReleaseFw")));
        Press(AGResources.StringDownloadAndInstall.ToUpper());

        Alert(AGResources.StringFremwareInstalledSuccessfully);
        Assert.Equal("LSWL-03.20", sensor.Version);
    }

    [Fact]
    public void AnImageOfAnotherDeviceIsRefusedAsIncompatible()
    {
        // Its name starts as the sensor's prefix does, so the store offers it to the sensor.
        Image("LSWLX-09.00", "Release");
        Menu(AGResources.StringDownloadFwCell.ToUpper());
        Alert(AGResources.StringSuccessfullyUploadedFws);
        Drive.Home();
        var sensor = Sensor("LSWL", 12000000);

        var page = OpenUpdateFw(sensor, fromServer: false);
        Drive.WaitUntil(() => Shown(page, "gReleaseFw"), "the stored image offered");
        Press(AGResources.StringDownloadAndInstall.ToUpper());

        Alert(AGResources.StringIncompatibleFirmware);
        // The sensor keeps LSWL-3.12, the version it reports when Sensor is given none.
        Assert.Equal("LSWL-3.12", sensor.Version);
    }

    [Fact]
    public void WithNothingNewerOnTheServerTheStoreIsOfferedAndSaysWhenItIsEmpty()
    {
        // The store holds only what the server has: no image for the angle sensor.
        Image("LSWL-03.50", "Release");
        Menu(AGResources.StringDownloadFwCell.ToUpper());
        Alert(AGResources.StringSuccessfullyUploadedFws);
        Drive.Home();
        var sensor = Sensor("AMWL", 13000000);

        var page = OpenUpdateFw(sensor, fromServer: true);
        // With no newer image for the AMWL sensor, only install from the store is offered;
        // pressing it opens a second update page, which must say that no firmware is downloaded.
        Drive.WaitUntil(() => Shown(page, "gLoadFromHdd"), "install from the store offered");
        Assert.False(Drive.Main(() => Shown(page, "gReleaseFw") || Shown(page, "gBetaFw")));
        Drive.Press(page, "bLoadFromHdd");

        var store = Drive.WaitUntil(() => AndroidPhone.CurrentPage is UpdateFwPage p && p != page ? p : null, "the store's update page");
        Drive.WaitUntil(() => Text(store, "lLoadFw") == AGResources.StringNoDownloadedFwInMobileDevice, "no downloaded firmware");
    }

    [Fact]
    public void UpdateWithTheServerDownOffersToRepeat()
    {
        LoaderFw.ServerAddress = FreeAddress();
        var sensor = Sensor("LSWL", 12000000);

        OpenUpdateFw(sensor, fromServer: true);

        // Declining the no-connection confirm repeats the request, which must bring a new confirm
        // with the same title, as on the download page from the menu.
        var dialog = Dialog<ConfirmConfig>(c => c.Title == AGResources.StringNoConnectionServer);
        Answer(dialog, false);
        Dialog<ConfirmConfig>(c => c.Title == AGResources.StringNoConnectionServer && c != dialog);
    }
}
