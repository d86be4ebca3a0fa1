/*
 * Drives the flyout's NFC item on a started app against simulated ST25DV tags whose memory a
 * SimulatedNfcSensor serves, and checks the dialogs, popups, sensor state and saved settings that
 * follow. Each test starts or reuses the shared Android host and taps the item so the app listens.
 * It then holds the tag through Hold, which waits until the item turns grey before tapping. Many
 * flows need two holds: the first read raises a question, and after it is answered a second hold
 * writes to the sensor. Sensor passwords live in per-device settings keyed by the name derived
 * from the serial. Every test ends in Home, so no dialog, popup or listening is left for the next
 * one.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Nfc;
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
    /// <summary>
    /// Shared by all tests. The last UID byte is pre-incremented, so the first tag gets 0x81 and
    /// the next 0x82, and tags made in one run differ. As a byte it wraps from 0xFF to 0x00 without
    /// error.
    /// </summary>
    static byte _nextUid = 0x80;

    /// <summary>
    /// Only the last UID byte varies; the other seven are the same for every tag.
    /// </summary>
    static SimulatedSt25dvTag NewTag() =>
        new(new byte[] { 0xE0, 0x02, 0x26, 0x00, 0x44, 0x55, 0x66, ++_nextUid });

    static AppShell StartApp()
    {
        // The file-system root is set only while no activity is current, so a host that is already
        // running keeps its root and the settings files under it.
        if (AndroidHost.CurrentActivity == null)
            AndroidHost.FileSystemRoot = Directory.CreateTempSubdirectory("android").FullName;
        Radio.BluetoothOn = true;
        AndroidPhone.Start();
        // Shell.Current is read through Drive.Main, as all UI state in these tests is.
        return Drive.Main(() => (AppShell)Shell.Current);
    }

    /// <summary>
    /// Read anew on each call, so callers get whatever item sits in slot 0 at that moment rather
    /// than a cached instance.
    /// </summary>
    static MainMenuItem NfcItem(AppShell shell) => Drive.Main(() => shell.MainMenuItems[0]);

    /// <summary>Taps "Sensor activation NFC" in the flyout.</summary>
    static void TapNfcItem(AppShell shell) => Drive.Main(() =>
        ((CollectionView)shell.FlyoutContent).SelectedItem = shell.MainMenuItems[0]);

    /// <summary>Holds the tag to the phone once the app listens (its NFC item is grey).</summary>
    static void Hold(AppShell shell, SimulatedSt25dvTag tag)
    {
        // Enable turns false once the app listens, so waiting on it puts the tap after the app is
        // ready.
        Drive.WaitUntil(() => !shell.MainMenuItems[0].Enable, "the app listening for a tag");
        // TapTag reports whether the simulated adapter delivered the tag; each hold makes a fresh
        // Tag object over the same simulated tag.
        Assert.True(NfcAdapter.GetDefaultAdapter(null)!.TapTag(tag.CreateTag()));
    }

    /// <summary>
    /// Single throws unless exactly one AnimatedButton shows this text, so the text must match
    /// exactly, case included; the reset-popup test therefore passes upper-cased resource strings.
    /// </summary>
    static void Press(Popup popup, string text) =>
        Drive.Press(Drive.Main(() => Drive.Find<AnimatedButton>(popup.Content!).Single(b => b.TextButton == text)));

    /// <summary>
    /// Returns the most recently opened popup of type T that passes shows; the type name serves as
    /// the wait's description.
    /// </summary>
    static T WaitForPopup<T>(Func<T, bool> shows) where T : Popup =>
        Drive.WaitUntil(() => Popup.Open.OfType<T>().LastOrDefault(shows), typeof(T).Name);

    static bool HasText(Popup popup, string text) => Drive.Find<Label>(popup.Content!).Any(l => l.Text == text);

    /// <summary>
    /// The pattern yields null until the dialog on screen has this title, which keeps WaitUntil
    /// polling.
    /// </summary>
    static AlertDialog WaitForDialog(string title) =>
        Drive.WaitUntil(() => AlertDialog.Showing is { } d && d.Title == title ? d : null, "dialog " + title);

    static string SavedPassword(string name) => SettingsClass.GetIndividualSensorSettings(name).password;

    /// <summary>
    /// Reads, changes and writes back the whole settings record, so the other fields saved for the
    /// device are kept.
    /// </summary>
    static void SavePassword(string name, string password)
    {
        var settings = SettingsClass.GetIndividualSensorSettings(name);
        settings.password = password;
        SettingsClass.SaveIndividualSensorSettings(name, settings);
    }

    /// <summary>Stops listening (Cancel on its dialog), closes the popups and goes back to the home list.</summary>
    static void Home()
    {
        Drive.Main(() =>
        {
            // Only showing dialogs that have a Negative button are pressed; on the listening
            // dialog that is Cancel, which stops listening.
            foreach (var dialog in AlertDialog.ShownDialogs.Where(d => d.IsShowing && d.ButtonText(DialogButtonType.Negative) != null))
                dialog.Press(DialogButtonType.Negative);
            foreach (var popup in Popup.Open)
                popup.Close();
        });
        Drive.Home();
    }

    [Fact]
    public void TheNfcItemListensAndStaysGreyUntilTheListeningStops()
    {
        var shell = StartApp();
        // Both colours come from the app's resource dictionary, so the checks follow the theme
        // rather than fixed values.
        var colors = Drive.Main(() => (Active: (Color)Microsoft.Maui.Controls.Application.Current!.Resources["TextColor"], Grey: (Color)Microsoft.Maui.Controls.Application.Current.Resources["NfcDisable"]));
        try
        {
            // The flyout is opened first so the test can check that tapping the item closes it.
            Drive.Main(() => shell.FlyoutIsPresented = true);
            TapNfcItem(shell);

            var listening = NfcItem(shell);
            // Listening state: disabled and drawn in the NfcDisable colour.
            Assert.Equal((false, colors.Grey), (listening.Enable, listening.TextColor));
            Assert.False(Drive.Main(() => shell.FlyoutIsPresented));
            // A second tap while listening must leave the same item object in slot 0.
            TapNfcItem(shell);
            Assert.Same(listening, NfcItem(shell));

            // Cancel on the listening dialog ends listening; after it the item is enabled again
            // and back to TextColor.
            Drive.Main(() => AlertDialog.Showing!.Press(DialogButtonType.Negative));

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
        // Counted before the tap, so only activities started by this test are searched for the NFC
        // settings action.
        var started = AndroidHost.StartedActivities.Count;
        try
        {
            // The adapter is shared by the host, so finally switches it back on even when an
            // assert fails.
            adapter.IsEnabled = false;

            TapNfcItem(shell);

            // Toast.Shown keeps every toast; only the latest must be the prompt to switch NFC on.
            Assert.Equal(AGResources.StringActivateNFC, CommunityToolkit.Maui.Alerts.Toast.Shown.LastOrDefault());
            // With NFC off no listening starts, so the item stays enabled.
            Assert.True(NfcItem(shell).Enable);
            Drive.WaitUntil(() => AndroidHost.StartedActivities.Skip(started).Any(i => i.Action == Android.Provider.Settings.ActionNfcSettings), "the NFC settings");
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
        // The app uses this derived name in dialog titles, page titles and the per-device
        // settings.
        var name = PRINERAConfigConst.NameDeviceFromSerial(serial);
        var shell = StartApp();
        var tag = NewTag();
        // The sensor starts deactivated and on its default password.
        var sensor = new SimulatedNfcSensor(tag, serial, "LSWL-3.12", StatusWirelessSensor.DstDeactivate);
        // The BLE advertiser for the same serial is built now but placed only after the NFC write,
        // so the app cannot find it earlier.
        var ble = new SensorSpec("LSWL", "NFC811", serial).Create();
        try
        {
            TapNfcItem(shell);
            Hold(shell, tag);

            var prompt = WaitForDialog($"{name}. {AGResources.StringChangePassword}");
            // Until the prompt is answered, the stored setting holds the default password.
            Assert.Equal(SimulatedNfcSensor.DefaultPassword, SavedPassword(name));
            Drive.AnswerPassword(prompt.Title!, "newpass1");
            // The answer alone does not reach the sensor: a second hold writes the new password
            // and config mode.
            Hold(shell, tag);

            Drive.WaitUntil(() => SavedPassword(name) == "newpass1", "the new password saved");
            Assert.Equal(("newpass1", StatusWirelessSensor.DstConfigure), (sensor.Password, sensor.Mode));

            // The sensor in config mode advertises: the home list opens it.
            ble.Place();
            // The cast yields null until that page is on top, which keeps the wait polling.
            var page = Drive.WaitUntil(() => AndroidPhone.CurrentPage as ItemBleDevicesPage, "the sensor's page");
            Assert.Equal(name, Drive.Main(() => page.Title));
        }
        finally
        {
            // The peripheral is removed from the shared radio so later tests do not see it.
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
        // Kept only for its effect on the tag: connectable and configured with a non-default
        // password, the sensor gets the connect question instead of a password change.
        new SimulatedNfcSensor(tag, serial, "LSWL-3.12", StatusWirelessSensor.DstConfigure, connectable: true, password: "secret12");
        var ble = new SensorSpec("LSWL", "NFC817", serial).Create();
        try
        {
            TapNfcItem(shell);
            Hold(shell, tag);

            // The confirm is matched by its title, the device name.
            var confirm = Drive.WaitUntil(() => UserDialogs.Current<ConfirmConfig>() is { } c && c.Title == name ? c : null, "the connect question");
            Assert.Equal(AGResources.StringDeviceIsActivatedConnect, confirm.Message);
            Drive.Main(() => UserDialogs.Answer(confirm, true));

            ble.Place();
            var page = Drive.WaitUntil(() => AndroidPhone.CurrentPage as ItemBleDevicesPage, "the sensor's page");
            Assert.Equal(name, Drive.Main(() => page.Title));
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
        // The first hold reads the sensor and shows the operation-mode sheet. After the
        // storage-mode choice, the second hold carries out the write, so callers see what that
        // write led to.
        TapNfcItem(shell);
        Hold(shell, tag);
        // The sheet is recognised by a label joining the device name and the operation-mode text.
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
        // The sensor and the saved settings share the password, so the write needs no prompt.
        SavePassword(name, "secret12");
        try
        {
            var sheet = PickStorageMode(shell, tag, name);

            // By the time the second hold returns, the sheet has closed.
            Assert.False(sheet.IsOpen);
            Drive.WaitUntil(() => sensor.Mode == StatusWirelessSensor.DstOff, "the sensor in storage mode");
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
        // The saved password is one the sensor rejects.
        SavePassword(name, "wrongpwd");
        try
        {
            PickStorageMode(shell, tag, name);

            var prompt = WaitForDialog(AGResources.StringEnterSensorPassword);
            // Nothing is written while the prompt waits.
            Assert.Equal(StatusWirelessSensor.DstWork, sensor.Mode);
            Drive.AnswerPassword(prompt.Title!, "secret12");
            Hold(shell, tag);

            Drive.WaitUntil(() => sensor.Mode == StatusWirelessSensor.DstOff, "the sensor in storage mode");
            // The password that worked replaces the wrong one in the settings.
            Drive.WaitUntil(() => SavedPassword(name) == "secret12", "the right password saved");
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
        // No password argument, so the sensor keeps its default and the app asks for a new one
        // before writing the mode.
        var sensor = new SimulatedNfcSensor(tag, serial, "LSWL-3.12", StatusWirelessSensor.DstWork);
        try
        {
            PickStorageMode(shell, tag, name);

            var prompt = WaitForDialog(AGResources.StringChangePassword);
            Assert.Equal(StatusWirelessSensor.DstWork, sensor.Mode);
            Drive.AnswerPassword(prompt.Title!, "newpass2");
            Hold(shell, tag);

            Drive.WaitUntil(() => SavedPassword(name) == "newpass2", "the new password saved");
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
            // The forgot-password button sits in the native prompt's view and is clicked directly.
            Drive.Main(() => ((Android.Widget.Button)prompt.View!.FindViewById(global::MauiLibrary.Resource.Id.dialog_buttonforgotpassword)!).PerformClick());

            var popup = WaitForPopup<ResetPassworNfcPage>(_ => true);
            // entries[0] shows the hash, and entries[1] takes the reset code.
            var entries = Drive.Main(() => Drive.Find<Entry>(popup.Content!).ToList());
            Press(popup, AGResources.StringReceiveHash.ToUpper());
            Hold(shell, tag);
            // LastHash is null until the sensor has given one; its hex must then appear in the
            // first entry.
            Drive.WaitUntil(() => sensor.LastHash is { } hash && entries[0].Text == PRINERAConfigConst.BytesToHexString(hash), "the hash shown");

            // The 32 hex digits are the 16 bytes 0x01 to 0x10, checked below against ResetCodes.
            Drive.Main(() => entries[1].Text = "0102030405060708090A0B0C0D0E0F10");
            Press(popup, AGResources.StringResetPassword.ToUpper());
            Hold(shell, tag);
            // The sensor refuses the code; the alert shows the status name lcVerifyErr under the
            // error title.
            Drive.WaitUntil(() => UserDialogs.Current<AlertConfig>() is { } a && a.Title == AGResources.StringError && a.Message == nameof(ELoaderCmd.lcVerifyErr), "the refusal shown");
            // Exactly one code reached the sensor, and the password is unchanged.
            Assert.Equal(Enumerable.Range(1, 16).Select(i => (byte)i), Assert.Single(sensor.ResetCodes));
            Assert.Equal("secret12", sensor.Password);

            Press(popup, AGResources.StringCancel.ToUpper());
            Drive.WaitUntil(() => !popup.IsOpen, "the popup closed");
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
            // Out of the field, the first read fails and the app offers a repeat.
            tag.InField = false;
            TapNfcItem(shell);
            Hold(shell, tag);

            var confirm = Drive.WaitUntil(() => UserDialogs.Current<ConfirmConfig>() is { } c && c.Title == AGResources.StringFailedAttempt ? c : null, "the repeat question");
            Assert.Equal(AGResources.StringRepeat + "?", confirm.Message);
            // The tag is back in the field before the yes, so the read retried on the next hold
            // succeeds.
            tag.InField = true;
            Drive.Main(() => UserDialogs.Answer(confirm, true));
            Hold(shell, tag);

            WaitForPopup<ActionSheetPopupPage>(p => HasText(p, $"{name}. {AGResources.StringSensorInOperationMode}"));
        }
        finally
        {
            Home();
        }
    }

    [Fact]
    public void ATagWithABrokenRecordIsReportedByItsStatus()
    {
        var shell = StartApp();
        var tag = NewTag();
        new SimulatedNfcSensor(tag, 12012818, "LSWL-3.12", StatusWirelessSensor.DstWork);
        // XOR with 0x01 flips the lowest bit of the byte at offset 10, so that byte changes
        // whatever it held.
        tag.WriteMemory(10, new byte[] { (byte)(tag.ReadMemory(10, 1)[0] ^ 0x01) });
        try
        {
            TapNfcItem(shell);
            Hold(shell, tag);

            // The alert message is the status name CMD_INVALID_CRC.
            Drive.WaitUntil(() => UserDialogs.Current<AlertConfig>()?.Message == nameof(ELoaderCmd.CMD_INVALID_CRC), "the record's status shown");
        }
        finally
        {
            Home();
        }
    }
}
