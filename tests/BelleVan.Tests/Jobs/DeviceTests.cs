/*
 * Tests that drive the running app against simulated BLE sensors: each test places a sensor in
 * radio range with Place, works the UI through Drive, then checks both the screen and the sensor's
 * own state, such as its password, a parameter byte or its version. Open, PressSettings and
 * OpenSettings build on one another to reach the device page and then its settings menu. Every
 * test ends in a finally block that calls Remove, which returns to the home list and takes the
 * sensor out of range, so the next test starts from the list with no sensor left from this one.
 * The class is in the "Android host" collection, so xUnit does not run its tests in parallel with
 * others in that collection.
 */
using Acr.UserDialogs;
using Android.App;
using BelleVan.Host;
using BelleVan.MyElements.CarouselViews;
using BelleVan.Pages.CommonConfig;
using BelleVan.Resources.Strings;
using CommunityToolkit.Maui.Alerts;
using JalroLio;
using JalroLio.Devices;
using JalroLioPages;
using MauiLibrary;
using Plugin.BLE.Simulation;
using PrineraConsts;
using SimulatedSensors;

namespace BelleVan.Tests.Jobs;

/// <summary>
/// One sensor of a family opened from the home list on ItemBleDevicesPage: its live values and
/// device info, the settings password check, and the pages of its settings menu.
/// </summary>
[Collection("Android host")]
public class DeviceTests
{
    /// <summary>
    /// Puts the sensor in range before the phone starts, with Bluetooth already on, so the app's
    /// scan can find it from the start.
    /// </summary>
    static SimSensor Place(SensorSpec spec)
    {
        // A temporary file system root is made only while no activity exists; once the app has
        // started, later calls keep the root and whatever the app stored in it.
        if (AndroidHost.CurrentActivity == null)
            AndroidHost.FileSystemRoot = Directory.CreateTempSubdirectory("android").FullName;
        Radio.BluetoothOn = true;
        var sensor = spec.Create();
        sensor.Place();
        AndroidPhone.Start();
        return sensor;
    }

    /// <summary>From the home list, taps the sensor's row and waits until its page shows the device info.</summary>
    static ItemBleDevicesPage Open(SimSensor sensor)
    {
        var home = Assert.IsType<ListBleDevicesPage>(Drive.Home());
        var list = Drive.Main(() => Drive.Find<ListView>(home).First());
        // The wait for the row must come first: TapRow asserts that the item exists, so tapping
        // before the scan has listed the sensor would fail instead of waiting.
        Drive.WaitUntil(() => list.ItemsSource.Cast<BaseDeviceBle>().Any(d => d.SerialNumberLLS == sensor.Serial), "the sensor's row");
        Drive.TapRow(list, i => ((BaseDeviceBle)i).SerialNumberLLS == sensor.Serial);
        var page = Drive.WaitForPage<ItemBleDevicesPage>();
        // The device info counts as shown only when this page is still in front, its screen has
        // rows, and the connect overlay text is gone; a page pushed on top, or a connection still
        // in progress, keeps the wait going.
        Drive.WaitUntil(() => AndroidPhone.CurrentPage == page && Screen.Read(page) is { Rows.Count: > 0 } s && !s.Texts.Contains(AGResources.StringConnectToPRINERA), "the device info");
        return page;
    }

    /// <summary>
    /// Presses the settings button of the first ItemBleDevicesMain view inside the page; the search
    /// runs on the main thread because it walks the live visual tree.
    /// </summary>
    static void PressSettings(ItemBleDevicesPage page) =>
        Drive.Press(Drive.Main(() => Drive.Find<ItemBleDevicesMain>(page).First()), "buttonConfig");

    /// <summary>Opens the sensor and its settings menu; a sensor still on "testtest" gets "pass1234".</summary>
    static BaseContentPage OpenSettings(SimSensor sensor)
    {
        var page = Open(sensor);
        PressSettings(page);
        // The check reads the sensor's current password, so a sensor already moved off "testtest"
        // gets no answer typed here and the method goes straight on to wait for the menu.
        if (sensor.Password == "testtest")
            Drive.AnswerPassword(AGResources.StringChangePassword, "pass1234");
        // Any page whose type name starts with MenuSettings is accepted, because each family opens
        // its own menu type; the probe returns null until then, which keeps WaitUntil polling.
        return Drive.WaitUntil(() => AndroidPhone.CurrentPage is BaseContentPage p && p.GetType().Name.StartsWith("MenuSettings") ? p : null, "the settings menu");
    }

    /// <summary>Back to the home list, then the sensor leaves radio range.</summary>
    static void Remove(SimSensor sensor)
    {
        // Dialogs are closed and the stack popped to the list before the peripheral leaves range.
        Drive.Home();
        Radio.Remove(sensor.Peripheral);
    }

    /// <summary>
    /// Each row gives the family, a serial, the expected live values joined by '|' and one device
    /// info row; for LSWL with Level 1234, the screen must show the three texts "52%", "1234" and
    /// "3600mV".
    /// </summary>
    [Theory]
    [InlineData("PRINERA", 10077701, "52%|1234|21 °C", "Min level 400")]
    [InlineData("LSWL", 12077701, "52%|1234|3600mV", "Max level 2000")]
    [InlineData("AMWL", 13077701, "7|-4|3600mV", "Identifier DEV01")]
    [InlineData("MKWL", 1077701, "1077701|3000mV|-60", "Group markers 3")]
    [InlineData("RDWL", 14077701, "S/N: 14077701|8", "Device name DEV01")]
    public void OpenedSensorConnects_AndShowsItsFamilysLiveValuesAndDeviceInfo(string family, int serial, string values, string info)
    {
        var sensor = Place(new SensorSpec(family, "DEV01", serial, Level: 1234, Roll: 7, Pitch: -4, Group: 3));
        try
        {
            Open(sensor);

            // WaitForScreen polls until every value is on screen, since values arrive after the
            // connection; the asserts below check the same screen again, so a failure names the
            // missing value.
            var screen = AndroidPhone.WaitForScreen(s => values.Split('|').All(s.Texts.Contains), Drive.Timeout);
            Assert.Equal($"{family} {serial}", screen.Title);
            Assert.All(values.Split('|'), v => Assert.Contains(v, screen.Texts));
            Assert.Contains(info, screen.Rows);
            // Only the first four characters of the sensor's version, followed by a dash, are
            // matched; the rest of the shown version row is not checked.
            Assert.Contains(screen.Rows, r => r.StartsWith($"{AGResources.StringFirmwareVersion} {sensor.Version[..4]}-"));
        }
        finally
        {
            Remove(sensor);
        }
    }

    /// <summary>
    /// Every family starts on the default password and must ask for a new one, write it to the
    /// sensor, and land on its own menu type.
    /// </summary>
    [Theory]
    [InlineData("PRINERA", 10077702, typeof(MenuSettingsPage))]
    [InlineData("LSWL", 12077702, typeof(MenuSettingsLswlPage))]
    [InlineData("AMWL", 13077702, typeof(MenuSettingsAmwlPage))]
    [InlineData("MKWL", 1077702, typeof(MenuSettingsMkwlPage))]
    [InlineData("RDWL", 14077702, typeof(MenuSettingsRdwlPage))]
    public void Settings_WithTheDefaultPassword_AsksForANewOne_WritesIt_AndOpensTheFamilysMenu(string family, int serial, Type menu)
    {
        var sensor = Place(new SensorSpec(family, "DEV02", serial));
        try
        {
            var page = Open(sensor);

            PressSettings(page);
            Drive.AnswerPassword(AGResources.StringChangePassword, "pass1234");

            Drive.WaitUntil(() => AndroidPhone.CurrentPage?.GetType() == menu, menu.Name);
            Assert.Equal("pass1234", sensor.Password);
        }
        finally
        {
            Remove(sensor);
        }
    }

    /// <summary>
    /// One refused password is too short and the other equals the sensor's serial; the message
    /// column holds a resource name, looked up through ResourceManager so the comparison uses the
    /// localized text.
    /// </summary>
    [Theory]
    [InlineData("short", 12077711, nameof(AGResources.StringShortPassword))]
    [InlineData("12077712", 12077712, nameof(AGResources.StringSerialNumberCannotUsedPassword))]
    public void Settings_ARefusedNewPassword_IsNotWritten_AndTheAlertSaysWhy(string password, int serial, string message)
    {
        var sensor = Place(new SensorSpec("LSWL", "DEV11", serial));
        try
        {
            PressSettings(Open(sensor));
            Drive.AnswerPassword(AGResources.StringChangePassword, password);

            var alert = Drive.WaitUntil(() => UserDialogs.Open.OfType<AlertConfig>().LastOrDefault(), "the alert");
            Assert.Equal(AGResources.ResourceManager.GetString(message), alert.Message);
            // The sensor keeping "testtest" and the device page staying in front show that nothing
            // was written and no menu opened.
            Assert.Equal("testtest", sensor.Password);
            Assert.IsType<ItemBleDevicesPage>(AndroidPhone.CurrentPage);
        }
        finally
        {
            Remove(sensor);
        }
    }

    [Fact]
    public void Settings_WithAWrongSavedPassword_ToastsAndAsks_AndTheRightOneOpensTheMenu()
    {
        var sensor = Place(new SensorSpec("LSWL", "DEV03", 12077703));
        try
        {
            // OpenSettings first moves the sensor to "pass1234" through the app, so the app's
            // saved password no longer matches once the sensor's is changed on the next line.
            OpenSettings(sensor);
            sensor.Password = "other123"; // set from another phone
            var page = Open(sensor);
            // Counting the toasts before the press lets the assert look only at toasts shown after
            // it, so an invalid password toast from earlier cannot satisfy it.
            var toasts = Toast.Shown.Count;

            PressSettings(page);
            Drive.AnswerPassword(AGResources.StringEnterSensorPassword, "other123");

            Drive.WaitForPage<MenuSettingsLswlPage>();
            Assert.Contains(AGResources.StringInvalidPassword, Toast.Shown.Skip(toasts));
        }
        finally
        {
            Remove(sensor);
        }
    }

    [Fact]
    public void ObjectCard_AnEditedCellIsShownAndKeptForTheSensor()
    {
        var sensor = Place(new SensorSpec("LSWL", "DEV04", 12077704));
        try
        {
            Drive.Press(OpenSettings(sensor), "bObjectCard");
            var card = Drive.WaitForPage<ObjectCardPage>();
            var list = Drive.Main(() => Drive.Find<ListView>(card).First());
            // The edit is made by setting the entry text and popping the edit page without
            // animation; the card must then show the vehicle number row with the new value.
            Drive.TapRow(list, i => ((ConfigurationCellItem)i).configurationCellType == ConfigurationCellType.PARAM_OC_VEHICLE_NUMBER);
            var edit = Drive.WaitForPage<EditEntryPage>();
            Drive.Main(() => ((Entry)edit.FindByName("entry")).Text = "A777AA");
            Drive.Main(() => { Shell.Current.Navigation.PopAsync(false); });
            var row = $"{AGResources.StringVehicleNumber} A777AA";
            Drive.WaitUntil(() => AndroidPhone.CurrentPage == card && Screen.Read(card).Rows.Contains(row), row);

            // OpenSettings goes through Home again, so the card page is built anew; NotSame proves
            // that, and the row must still read A777AA, so the value was kept for the sensor and
            // not only in the old page.
            Drive.Press(OpenSettings(sensor), "bObjectCard");

            var again = Drive.WaitForPage<ObjectCardPage>();
            Assert.NotSame(card, again);
            Assert.Contains(row, AndroidPhone.ReadScreen().Rows);
        }
        finally
        {
            Remove(sensor);
        }
    }

    [Fact]
    public void OperationMode_StorageIsWrittenToTheSensor_AndTheAppGoesBackToTheList()
    {
        var sensor = Place(new SensorSpec("AMWL", "DEV05", 13077705));
        try
        {
            Drive.Press(OpenSettings(sensor), "bSetWorkMode");
            var page = Drive.WaitForPage<OperationModeSetPage>();
            // The storage mode radio is tapped through the first Frame under it, which carries the
            // tap gesture that Drive.Tap raises.
            Drive.Tap(Drive.Main(() => Drive.Find<Frame>((Element)page.FindByName("rbStorageMode")).First()));
            Drive.Press(page, "abWriteSettings");
            // Writing the storage mode asks for a confirmation; answering OK must take the app
            // back to the list and leave DstOff in the first byte of the sensor's GetSetAirMode
            // parameter.
            var confirm = Drive.WaitUntil(() => UserDialogs.Open.OfType<ConfirmConfig>().LastOrDefault(c => c.Title == AGResources.StringPutSensorStorageMode), "the storage mode confirm");
            Drive.Main(() => UserDialogs.Answer(confirm, true));

            Drive.WaitForPage<ListBleDevicesPage>();
            Assert.Equal((byte)StatusWirelessSensor.DstOff, sensor.Get((byte)EParamCommonWrite.GetSetAirMode)[0]);
        }
        finally
        {
            Remove(sensor);
        }
    }

    [Fact]
    public void Marker_SetAngleZero_WritesTheLevelZeroFlag_AndSaysSaved()
    {
        var sensor = Place(new SensorSpec("MKWL", "DEV06", 1077706, Version: "MKWL-1.14"));
        try
        {
            var page = Open(sensor);
            // The button is matched by visibility and by its upper-cased text, so a hidden button
            // with the same text is passed over.
            var button = Drive.WaitUntil(() => Drive.Find<AnimatedButton>(page).FirstOrDefault(b => b.IsVisible && b.TextButton == AGResourcesTkam.StringSetZeroLevel.ToUpper()), "the set angle zero button");

            Drive.Press(button);

            Drive.WaitUntil(() => UserDialogs.Open.OfType<AlertConfig>().LastOrDefault(a => a.Message == AGResources.StringSettingsHaveBeenSaved), "the saved alert");
            Assert.Equal((byte)ELevelZero.WARNING_POWER_UP, sensor.Get((byte)ETypeGosPassword.LEVEL_ZERO)[0]);
        }
        finally
        {
            Remove(sensor);
        }
    }

    [Fact]
    public void ANonConnectableSensor_GivesTheAlert_AndStaysOnTheList()
    {
        var sensor = Place(new SensorSpec("LSWL", "DEV07", 12077707));
        // The peripheral is made non-connectable before any tap, so tapping its row must end in
        // the connection disabled alert, with the same home page instance still in front.
        sensor.Peripheral.IsConnectable = false;
        try
        {
            var home = Assert.IsType<ListBleDevicesPage>(Drive.Home());
            var list = Drive.Main(() => Drive.Find<ListView>(home).First());
            Drive.WaitUntil(() => list.ItemsSource.Cast<BaseDeviceBle>().Any(d => d.SerialNumberLLS == sensor.Serial), "the sensor's row");

            Drive.TapRow(list, i => ((BaseDeviceBle)i).SerialNumberLLS == sensor.Serial);

            Drive.WaitUntil(() => UserDialogs.Open.OfType<AlertConfig>().Any(a => a.Message == AGResources.StringConnectionToSensorDisable), "the connection disabled alert");
            Assert.Same(home, AndroidPhone.CurrentPage);
        }
        finally
        {
            Remove(sensor);
        }
    }

    [Fact]
    public void UpListButton_PutsTheSensorFirstInTheList()
    {
        var first = Place(new SensorSpec("PRINERA", "DEV08", 10077708));
        var second = Place(new SensorSpec("AMWL", "DEV09", 13077709));
        try
        {
            var home = Assert.IsType<ListBleDevicesPage>(Drive.Home());
            var list = Drive.Main(() => Drive.Find<ListView>(home).First());
            var serials = new[] { first.Serial, second.Serial };
            Drive.WaitUntil(() => serials.All(s => list.ItemsSource.Cast<BaseDeviceBle>().Any(d => d.SerialNumberLLS == s)), "both rows");
            // The row later in list order is the one moved, so the test proves the move whichever
            // order the scan listed the two sensors in.
            var last = Drive.Main(() => list.ItemsSource.Cast<BaseDeviceBle>().Last(d => serials.Contains(d.SerialNumberLLS)));

            // The up button sits inside the row's cell, so the cell is found among the list's
            // templated items by its binding context.
            var cell = Drive.Main(() => ((ITemplatedItemsView<Cell>)list).TemplatedItems.First(c => c.BindingContext == last));
            Drive.Press(Drive.Main(() => Assert.IsType<AnimatedButton>(cell.FindByName("abUpList"))));

            Drive.WaitUntil(() => list.ItemsSource.Cast<BaseDeviceBle>().First() == last, "the sensor first");
        }
        finally
        {
            Remove(first);
            Remove(second);
        }
    }

    [Fact]
    public void SensorOutOfRange_ShowsTheConnectOverlay_UntilItIsBack()
    {
        var sensor = Place(new SensorSpec("LSWL", "DEV10", 12077710, Level: 1234));
        try
        {
            Open(sensor);

            // Only the peripheral leaves range while the page stays open; the connect overlay must
            // appear, and placing the sensor back must clear it without reopening the page.
            Radio.Remove(sensor.Peripheral);
            AndroidPhone.WaitForScreen(s => s.Texts.Contains(AGResources.StringConnectToPRINERA), Drive.Timeout);
            Assert.Contains(AGResources.StringConnectToPRINERA, AndroidPhone.ReadScreen().Texts);

            sensor.Place();
            var screen = AndroidPhone.WaitForScreen(s => !s.Texts.Contains(AGResources.StringConnectToPRINERA), Drive.Timeout);
            Assert.DoesNotContain(AGResources.StringConnectToPRINERA, screen.Texts);
        }
        finally
        {
            Remove(sensor);
        }
    }
}
