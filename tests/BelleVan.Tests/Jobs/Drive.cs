using Android.App;
using BelleVan.Host;
using BelleVan.MyElements.CarouselViews;
using BelleVan.Resources.Strings;
using JalroLio.Devices;
using MauiLibrary;
using Plugin.BLE.Simulation;
using SimulatedSensors;

namespace BelleVan.Tests.Jobs;

/// <summary>
/// Drives the started app as a user would: reads the page in front, taps list rows, presses
/// buttons, and waits on the main loop for what follows. Call these off the main thread.
/// </summary>
public static class Drive
{
    public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

    /// <summary>Runs a function on the main thread (at once when called there).</summary>
    public static T Main<T>(Func<T> function) =>
        Android.OS.Looper.MainLooper?.IsCurrentThread == true ? function() : AndroidPhone.OnMainThread(function);

    public static void Main(Action action) => AndroidPhone.OnMainThread(() => { action(); return 0; });

    /// <summary>Polls a probe on the main thread until it returns a value (not null/false), or fails after the timeout.</summary>
    public static T WaitUntil<T>(Func<T?> probe, string what, TimeSpan? timeout = null)
    {
        var end = DateTime.UtcNow + (timeout ?? Timeout);
        while (true)
        {
            var value = Main(probe);
            if (value is not null && value is not false)
                return value;
            if (DateTime.UtcNow > end)
                throw new TimeoutException($"waited for {what}; the screen shows:{Environment.NewLine}{AndroidPhone.ReadScreen()}");
            Thread.Sleep(100);
        }
    }

    public static void WaitUntil(Func<bool> probe, string what, TimeSpan? timeout = null) =>
        WaitUntil<object>(() => probe() ? true : null, what, timeout);

    /// <summary>The page in front, once it is of the given type.</summary>
    public static T WaitForPage<T>() where T : Page =>
        WaitUntil(() => AndroidPhone.CurrentPage as T, "page " + typeof(T).Name);

    /// <summary>The elements of a type under an element, in tree order.</summary>
    public static IEnumerable<T> Find<T>(IVisualTreeElement root)
    {
        foreach (var child in root.GetVisualChildren())
        {
            if (child is T found)
                yield return found;
            foreach (var inner in Find<T>(child))
                yield return inner;
        }
    }

    /// <summary>Closes the dialogs left open and goes back to the home list (the shell's root page).</summary>
    public static Page Home()
    {
        Main(() =>
        {
            foreach (var dialog in Android.App.AlertDialog.ShownDialogs.Where(d => d.IsShowing))
                dialog.Cancel();
            Acr.UserDialogs.UserDialogs.Reset();
            Shell.Current.Navigation.PopToRootAsync(false);
        });
        return WaitUntil(() => AndroidPhone.CurrentPage is { } page && Shell.Current.Navigation.NavigationStack.Count <= 1 ? page : null, "the home list");
    }

    /// <summary>Taps the row of a list that shows the item (the list's ItemTapped).</summary>
    public static void TapRow(ListView list, Func<object, bool> item) => Main(() =>
    {
        var items = list.ItemsSource.Cast<object>().ToList();
        var index = items.FindIndex(i => item(i));
        Assert.True(index >= 0, "no such row");
        list.NotifyRowTapped(index, null);
    });

    /// <summary>Taps a view as a user would: the platform raises its tap gesture (event and command).</summary>
    public static void Tap(View view) => Main(() =>
    {
        var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().First();
        typeof(TapGestureRecognizer).GetMethod("SendTapped", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
            .Invoke(tap, [view, null]);
    });

    /// <summary>Taps a button as a user would (the button animates, then calls back).</summary>
    public static void Press(AnimatedButton button) => Tap(button);

    /// <summary>Presses the page's button shown with that name in its XAML.</summary>
    public static void Press(Element page, string name) =>
        Press(Main(() => Assert.IsType<AnimatedButton>(page.FindByName(name) ?? Find<AnimatedButton>(page).FirstOrDefault(b => b.StyleId == name))));

    /// <summary>Types a password into the shown password dialog with that title and presses OK.</summary>
    public static void AnswerPassword(string title, string password)
    {
        var dialog = WaitUntil(() => Android.App.AlertDialog.Showing is { } d && d.Title == title ? d : null, "password dialog " + title);
        Main(() =>
        {
            ((Android.Widget.EditText)dialog.View!.FindViewById(global::MauiLibrary.Resource.Id.dialog_edittext)!).Text = password;
            dialog.Press(Android.Content.DialogButtonType.Positive);
        });
    }

    /// <summary>Waits for the open confirmation with that title and answers it: OK (true) or Cancel.</summary>
    public static void Confirm(string title, bool ok)
    {
        var confirm = WaitUntil(() => Acr.UserDialogs.UserDialogs.Open.OfType<Acr.UserDialogs.ConfirmConfig>().LastOrDefault(c => c.Title == title), "confirmation " + title);
        Main(() => Acr.UserDialogs.UserDialogs.Answer(confirm, ok));
    }

    /// <summary>Waits for an open alert, presses its OK, and returns its message.</summary>
    public static string Alert()
    {
        var alert = WaitUntil(() => Acr.UserDialogs.UserDialogs.Open.OfType<Acr.UserDialogs.AlertConfig>().LastOrDefault(), "an alert");
        Main(() => Acr.UserDialogs.UserDialogs.Answer(alert));
        return alert.Message;
    }

    /// <summary>Does what the user does, then gives the last intent the app started since (another app, once it gets it).</summary>
    public static Android.Content.Intent Starts(Action user)
    {
        int before = AndroidHost.StartedActivities.Count;
        user();
        return WaitUntil(() => AndroidHost.StartedActivities.Skip(before).LastOrDefault(), "an app started");
    }

    /// <summary>The files an intent hands on (its stream extra), as real paths.</summary>
    public static string[] Files(Android.Content.Intent intent) =>
        (intent.GetParcelableArrayListExtra(Android.Content.Intent.ExtraStream)?.Cast<object>() ?? [intent.GetParcelableExtra(Android.Content.Intent.ExtraStream)!])
            .Select(uri => Java.IO.File.Map(new Uri(uri.ToString()!).LocalPath)).ToArray();

    /// <summary>Starts the app if needed and puts the sensor in radio range.</summary>
    public static T Place<T>(T sensor) where T : SimSensor
    {
        if (AndroidHost.CurrentActivity == null)
            AndroidHost.FileSystemRoot = Directory.CreateTempSubdirectory("android").FullName;
        Radio.BluetoothOn = true;
        sensor.Place();
        AndroidPhone.Start();
        return sensor;
    }

    /// <summary>
    /// From the home list: taps the sensor's row, waits until its page is connected, presses
    /// "Settings" (a sensor still on "testtest" is given the new password, one whose password the
    /// app does not know gets it typed) and returns the menu.
    /// </summary>
    public static TMenu OpenSettings<TMenu>(SimSensor sensor, string newPassword = "pass1234") where TMenu : Page
    {
        var home = Home();
        var list = Main(() => Find<ListView>(home).First());
        WaitUntil(() => list.ItemsSource.Cast<BaseDeviceBle>().Any(d => d.SerialNumberLLS == sensor.Serial), "the sensor's row");
        TapRow(list, i => ((BaseDeviceBle)i).SerialNumberLLS == sensor.Serial);
        var page = WaitForPage<ItemBleDevicesPage>();
        WaitUntil(() => AndroidPhone.CurrentPage == page && Screen.Read(page) is { Rows.Count: > 0 } s && !s.Texts.Contains(AGResources.StringConnectToPRINERA), "the device info");
        Press(Main(() => Find<ItemBleDevicesMain>(page).First()), "buttonConfig");
        // The saved password opens the menu; the default one must be changed; another is asked for.
        var asked = WaitUntil(() => AndroidPhone.CurrentPage is TMenu ? "" : Android.App.AlertDialog.Showing?.Title, "the settings menu or a password dialog");
        if (asked == AGResources.StringChangePassword)
            AnswerPassword(asked, newPassword);
        else if (asked == AGResources.StringEnterSensorPassword)
            AnswerPassword(asked, sensor.Password);
        return WaitForPage<TMenu>();
    }
}
