using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Nfc;
using Android.Widget;
using BelleVan.Classes;
using BelleVan.Host;
using BelleVan.Pages.PopupPages;
using BelleVan.Resources.Strings;
using CommunityToolkit.Maui.Views;
using MauiLibrary;
using Plugin.BLE.Simulation;
using PrineraConsts;
using SimulatedNfcTag;
using SimulatedSensors;

namespace BelleVan.Tests.Jobs;

/// <summary>
/// The flyout's "Sensor activation NFC" and what AppShell does with the tag a user then holds to
/// the phone: a simulated ST25DV tag with a sensor behind its mailbox, tapped on the started app.
/// </summary>
[Collection("Android host")]
public class NfcTests
{
    static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
    static byte _nextUid = 0x80;

    static SimulatedSt25dvTag NewTag() =>
        new(new byte[] { 0xE0, 0x02, 0x26, 0x00, 0x44, 0x55, 0x66, ++_nextUid });

    static T Main<T>(Func<T> function) => AndroidPhone.OnMainThread(function);

    static void Main(Action action) => Main(() => { action(); return 0; });

    /// <summary>Polls on the main thread until the probe gives a value (not null or false).</summary>
    static T WaitFor<T>(Func<T?> probe, string what)
    {
        var end = DateTime.UtcNow + Timeout;
        while (true)
        {
            var value = Main(probe);
            if (value is not null && value is not false)
                return value;
            if (DateTime.UtcNow > end)
                throw new TimeoutException($"waited for {what}; the screen shows:{Environment.NewLine}{AndroidPhone.ReadScreen()}");
            Thread.Sleep(50);
        }
    }

    static AppShell StartApp()
    {
        if (AndroidHost.CurrentActivity == null)
            AndroidHost.FileSystemRoot = Directory.CreateTempSubdirectory("android").FullName;
        Radio.BluetoothOn = true;
        AndroidPhone.Start();
        return Main(() => (AppShell)Shell.Current);
    }

    static MainMenuItem NfcItem(AppShell shell) => Main(() => shell.MainMenuItems[0]);

    /// <summary>Taps "Sensor activation NFC" in the flyout.</summary>
    static void TapNfcItem(AppShell shell) => Main(() =>
        ((CollectionView)shell.FlyoutContent).SelectedItem = shell.MainMenuItems[0]);

    /// <summary>Holds the tag to the phone once the app listens (its NFC item is grey).</summary>
    static void Hold(AppShell shell, SimulatedSt25dvTag tag)
    {
        WaitFor(() => !shell.MainMenuItems[0].Enable, "the app listening for a tag");
        Assert.True(NfcAdapter.GetDefaultAdapter(null)!.TapTag(tag.CreateTag()));
    }

    static IEnumerable<T> Find<T>(IVisualTreeElement root)
    {
        foreach (var child in root.GetVisualChildren())
        {
            if (child is T found)
                yield return found;
            foreach (var inner in Find<T>(child))
                yield return inner;
        }
    }

    static void Press(Popup popup, string text) => Main(() =>
        Find<AnimatedButton>(popup.Content!).Single(b => b.TextButton == text).callback!());

    static T WaitForPopup<T>(Func<T, bool> shows) where T : Popup =>
        WaitFor(() => Popup.Open.OfType<T>().LastOrDefault(shows), typeof(T).Name);

    static bool HasText(Popup popup, string text) => Find<Label>(popup.Content!).Any(l => l.Text == text);

    static AlertDialog WaitForDialog(string title) =>
        WaitFor(() => AlertDialog.ShownDialogs.LastOrDefault(d => d.IsShowing && d.Title == title), "dialog " + title);

    static void TypePassword(AlertDialog dialog, string password) => Main(() =>
    {
        ((EditText)dialog.View!.FindViewById(global::MauiLibrary.Resource.Id.dialog_edittext)!).Text = password;
        dialog.Press(DialogButtonType.Positive);
    });

    static string SavedPassword(string name) => SettingsClass.GetIndividualSensorSettings(name).password;

    static void SavePassword(string name, string password)
    {
        var settings = SettingsClass.GetIndividualSensorSettings(name);
        settings.password = password;
        SettingsClass.SaveIndividualSensorSettings(name, settings);
    }

    /// <summary>Closes what a test left open and goes back to the home list.</summary>
    static void Home() => Main(() =>
    {
        foreach (var dialog in AlertDialog.ShownDialogs.Where(d => d.IsShowing))
            dialog.Cancel();
        foreach (var popup in Popup.Open)
            popup.Close();
        UserDialogs.Reset();
        Shell.Current.Navigation.PopToRootAsync(false);
    });

    [Fact]
    public void TheNfcItemListensAndStaysGreyUntilTheListeningStops()
    {
        var shell = StartApp();
        var colors = Main(() => (Active: (Color)Microsoft.Maui.Controls.Application.Current!.Resources["TextColor"], Grey: (Color)Microsoft.Maui.Controls.Application.Current.Resources["NfcDisable"]));
        try
        {
            Main(() => shell.FlyoutIsPresented = true);
            TapNfcItem(shell);

            var listening = NfcItem(shell);
            Assert.Equal((false, colors.Grey), (listening.Enable, listening.TextColor));
            Assert.False(Main(() => shell.FlyoutIsPresented));
            TapNfcItem(shell);
            Assert.Same(listening, NfcItem(shell));

            Main(() => AlertDialog.Showing!.Press(DialogButtonType.Negative));

            var idle = NfcItem(shell);
            Assert.Equal((true, colors.Active), (idle.Enable, idle.TextColor));
        }
        finally
        {
            Home();
        }
    }

    [Fact]
    public void WithNfcOffTheItemAsksToSwitchItOn()
    {
        var shell = StartApp();
        var adapter = NfcAdapter.GetDefaultAdapter(null)!;
        var started = AndroidHost.StartedActivities.Count;
        try
        {
            adapter.IsEnabled = false;

            TapNfcItem(shell);

            Assert.Equal(AGResources.StringActivateNFC, CommunityToolkit.Maui.Alerts.Toast.Shown.LastOrDefault());
            Assert.True(NfcItem(shell).Enable);
            WaitFor(() => AndroidHost.StartedActivities.Skip(started).Any(i => i.Action == Android.Provider.Settings.ActionNfcSettings), "the NFC settings");
        }
        finally
        {
            adapter.IsEnabled = true;
            Home();
        }
    }

    [Fact]
    public void FirstActivationSetsANewPasswordAndOpensTheSensorWhenTheScanFindsIt()
    {
        const int serial = 12012811;
        var name = PRINERAConfigConst.NameDeviceFromSerial(serial);
        var shell = StartApp();
        var tag = NewTag();
        var sensor = new SimulatedNfcSensor(tag, serial, "LSWL-3.12", StatusWirelessSensor.DstDeactivate);
        var ble = new SensorSpec("LSWL", "NFC811", serial).Create();
        try
        {
            TapNfcItem(shell);
            Hold(shell, tag);

            var prompt = WaitForDialog($"{name}. {AGResources.StringChangePassword}");
            Assert.Equal(SimulatedNfcSensor.DefaultPassword, SavedPassword(name));
            TypePassword(prompt, "newpass1");
            Hold(shell, tag);

            WaitFor(() => SavedPassword(name) == "newpass1", "the new password saved");
            Assert.Equal(("newpass1", StatusWirelessSensor.DstConfigure), (sensor.Password, sensor.Mode));

            // The sensor in config mode advertises: the home list opens it.
            ble.Place();
            var page = WaitFor(() => AndroidPhone.CurrentPage as ItemBleDevicesPage, "the sensor's page");
            Assert.Equal(name, Main(() => page.Title));
        }
        finally
        {
            Radio.Remove(ble.Peripheral);
            Home();
        }
    }

    [Fact]
    public void AConfiguredSensorThatCanConnectIsOfferedTheConnection()
    {
        const int serial = 12012817;
        var name = PRINERAConfigConst.NameDeviceFromSerial(serial);
        var shell = StartApp();
        var tag = NewTag();
        new SimulatedNfcSensor(tag, serial, "LSWL-3.12", StatusWirelessSensor.DstConfigure, connectable: true, password: "secret12");
        var ble = new SensorSpec("LSWL", "NFC817", serial).Create();
        try
        {
            TapNfcItem(shell);
            Hold(shell, tag);

            var confirm = WaitFor(() => UserDialogs.Current<ConfirmConfig>() is { } c && c.Title == name ? c : null, "the connect question");
            Assert.Equal(AGResources.StringDeviceIsActivatedConnect, confirm.Message);
            Main(() => UserDialogs.Answer(confirm, true));

            ble.Place();
            var page = WaitFor(() => AndroidPhone.CurrentPage as ItemBleDevicesPage, "the sensor's page");
            Assert.Equal(name, Main(() => page.Title));
        }
        finally
        {
            Radio.Remove(ble.Peripheral);
            Home();
        }
    }

    /// <summary>An activated sensor in operation mode: the app offers its modes and writes the one picked.</summary>
    static ActionSheetPopupPage PickStorageMode(AppShell shell, SimulatedSt25dvTag tag, string name)
    {
        TapNfcItem(shell);
        Hold(shell, tag);
        var sheet = WaitForPopup<ActionSheetPopupPage>(p => HasText(p, $"{name}. {AGResources.StringSensorInOperationMode}"));
        Press(sheet, AGResources.StringPutSensorStorageMode);
        Hold(shell, tag);
        return sheet;
    }

    [Fact]
    public void AnActivatedSensorTakesTheModePickedWithTheSavedPassword()
    {
        const int serial = 12012812;
        var name = PRINERAConfigConst.NameDeviceFromSerial(serial);
        var shell = StartApp();
        var tag = NewTag();
        var sensor = new SimulatedNfcSensor(tag, serial, "LSWL-3.12", StatusWirelessSensor.DstWork, password: "secret12");
        SavePassword(name, "secret12");
        try
        {
            var sheet = PickStorageMode(shell, tag, name);

            Assert.False(sheet.IsOpen);
            WaitFor(() => sensor.Mode == StatusWirelessSensor.DstOff, "the sensor in storage mode");
            Assert.Equal("secret12", sensor.Password);
        }
        finally
        {
            Home();
        }
    }

    [Fact]
    public void AWrongSavedPasswordIsAskedForAndTheRightOneWritesTheMode()
    {
        const int serial = 12012813;
        var name = PRINERAConfigConst.NameDeviceFromSerial(serial);
        var shell = StartApp();
        var tag = NewTag();
        var sensor = new SimulatedNfcSensor(tag, serial, "LSWL-3.12", StatusWirelessSensor.DstWork, password: "secret12");
        SavePassword(name, "wrongpwd");
        try
        {
            PickStorageMode(shell, tag, name);

            var prompt = WaitForDialog(AGResources.StringEnterSensorPassword);
            Assert.Equal(StatusWirelessSensor.DstWork, sensor.Mode);
            TypePassword(prompt, "secret12");
            Hold(shell, tag);

            WaitFor(() => sensor.Mode == StatusWirelessSensor.DstOff, "the sensor in storage mode");
            WaitFor(() => SavedPassword(name) == "secret12", "the right password saved");
        }
        finally
        {
            Home();
        }
    }

    [Fact]
    public void ASensorStillOnTheDefaultPasswordIsGivenANewOneWithTheMode()
    {
        const int serial = 12012816;
        var name = PRINERAConfigConst.NameDeviceFromSerial(serial);
        var shell = StartApp();
        var tag = NewTag();
        var sensor = new SimulatedNfcSensor(tag, serial, "LSWL-3.12", StatusWirelessSensor.DstWork);
        try
        {
            PickStorageMode(shell, tag, name);

            var prompt = WaitForDialog(AGResources.StringChangePassword);
            Assert.Equal(StatusWirelessSensor.DstWork, sensor.Mode);
            TypePassword(prompt, "newpass2");
            Hold(shell, tag);

            WaitFor(() => SavedPassword(name) == "newpass2", "the new password saved");
            Assert.Equal(("newpass2", StatusWirelessSensor.DstOff), (sensor.Password, sensor.Mode));
        }
        finally
        {
            Home();
        }
    }

    [Fact]
    public void TheLostPasswordLinkOpensTheResetPopup_WhichShowsTheHashAndTheSensorsAnswerToACode()
    {
        const int serial = 12012814;
        var name = PRINERAConfigConst.NameDeviceFromSerial(serial);
        var shell = StartApp();
        var tag = NewTag();
        var sensor = new SimulatedNfcSensor(tag, serial, "LSWL-3.12", StatusWirelessSensor.DstWork, password: "secret12");
        SavePassword(name, "wrongpwd");
        try
        {
            PickStorageMode(shell, tag, name);
            var prompt = WaitForDialog(AGResources.StringEnterSensorPassword);
            Main(() => ((Android.Widget.Button)prompt.View!.FindViewById(global::MauiLibrary.Resource.Id.dialog_buttonforgotpassword)!).PerformClick());

            var popup = WaitForPopup<ResetPassworNfcPage>(_ => true);
            var entries = Main(() => Find<Entry>(popup.Content!).ToList());
            Press(popup, AGResources.StringReceiveHash.ToUpper());
            Hold(shell, tag);
            WaitFor(() => sensor.LastHash is { } hash && entries[0].Text == PRINERAConfigConst.BytesToHexString(hash), "the hash shown");

            Main(() => entries[1].Text = "0102030405060708090A0B0C0D0E0F10");
            Press(popup, AGResources.StringResetPassword.ToUpper());
            Hold(shell, tag);
            WaitFor(() => UserDialogs.Current<AlertConfig>() is { } a && a.Title == AGResources.StringError && a.Message == nameof(ELoaderCmd.lcVerifyErr), "the refusal shown");
            Assert.Equal(Enumerable.Range(1, 16).Select(i => (byte)i), Assert.Single(sensor.ResetCodes));
            Assert.Equal("secret12", sensor.Password);

            Press(popup, AGResources.StringCancel.ToUpper());
            Assert.False(popup.IsOpen);
        }
        finally
        {
            Home();
        }
    }

    [Fact]
    public void ATagThatLeavesTheFieldIsReadAgainOnRepeat()
    {
        const int serial = 12012815;
        var name = PRINERAConfigConst.NameDeviceFromSerial(serial);
        var shell = StartApp();
        var tag = NewTag();
        new SimulatedNfcSensor(tag, serial, "LSWL-3.12", StatusWirelessSensor.DstWork, password: "secret12");
        try
        {
            tag.InField = false;
            TapNfcItem(shell);
            Hold(shell, tag);

            var confirm = WaitFor(() => UserDialogs.Current<ConfirmConfig>() is { } c && c.Title == AGResources.StringFailedAttempt ? c : null, "the repeat question");
            Assert.Equal(AGResources.StringRepeat + "?", confirm.Message);
            tag.InField = true;
            Main(() => UserDialogs.Answer(confirm, true));
            Hold(shell, tag);

            WaitForPopup<ActionSheetPopupPage>(p => HasText(p, $"{name}. {AGResources.StringSensorInOperationMode}"));
        }
        finally
        {
            Home();
        }
    }
}
