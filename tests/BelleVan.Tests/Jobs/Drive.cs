using Acr.UserDialogs;
using Android.App;
using BelleVan.Host;
using MauiLibrary;
using Plugin.BLE.Simulation;
using SimulatedSensors;

namespace BelleVan.Tests.Jobs;

/// <summary>
/// Drives the app as a user would: starts it as the host does, opens flyout items, taps list
/// rows, presses buttons, answers dialogs and waits on the main loop for what the page shows.
/// </summary>
internal static class Drive
{
    internal static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

    /// <summary>Starts the app (once) with the sensors in radio range and goes back to the home list.</summary>
    internal static void Start(params SimSensor[] sensors)
    {
        if (AndroidHost.CurrentActivity == null)
            AndroidHost.FileSystemRoot = Directory.CreateTempSubdirectory("android").FullName;
        Radio.BluetoothOn = true;
        foreach (var sensor in sensors)
            sensor.Place();
        AndroidPhone.Start();
        Home();
    }

    /// <summary>Back to the home list (each page on the way disappears) and no dialog left open.</summary>
    internal static void Home()
    {
        Main(() => Shell.Current.Navigation.PopToRootAsync(false)).Wait(Timeout);
        UserDialogs.Reset();
    }

    internal static T Main<T>(Func<T> function) => AndroidPhone.OnMainThread(function);

    internal static void Main(Action action) => AndroidPhone.OnMainThread(() => { action(); return 0; });

    internal static Page Page => Main(() => AndroidPhone.CurrentPage!);

    /// <summary>Waits until the condition (checked on the main thread) holds; fails with what the page shows.</summary>
    internal static void Until(Func<bool> condition, string what)
    {
        var end = DateTime.UtcNow + Timeout;
        while (!Main(condition))
        {
            if (DateTime.UtcNow > end)
                Assert.Fail($"timed out waiting for {what}; screen: {AndroidPhone.ReadScreen()}; dialogs: {string.Join(" | ", UserDialogs.Open.Select(Describe))}");
            Thread.Sleep(50);
        }
    }

    /// <summary>Waits until a page of the type is in front and returns it.</summary>
    internal static T WaitPage<T>() where T : Page
    {
        Until(() => AndroidPhone.CurrentPage is T, typeof(T).Name);
        return (T)Page;
    }

    /// <summary>Picks the flyout menu item with the text.</summary>
    internal static void Menu(string text) => Main(() =>
    {
        var list = Shell.Current.FindByName<CollectionView>("list");
        list.SelectedItem = ((IEnumerable<MainMenuItem>)list.ItemsSource).Single(i => i.Name == text);
    });

    /// <summary>Presses the page's visible AnimatedButton with the text, as a tap does.</summary>
    internal static void Press(string text)
    {
        AnimatedButton? button = null;
        Until(() => (button = Descendants(AndroidPhone.CurrentPage!).OfType<AnimatedButton>()
            .FirstOrDefault(b => b.TextButton == text && IsShown(b))) != null, $"button {text}");
        Main(() => button!.callback!());
    }

    /// <summary>Taps the first row of the page's ListView whose item matches.</summary>
    internal static void TapRow(Func<object, bool> item) => Main(() =>
    {
        var list = Descendants(AndroidPhone.CurrentPage!).OfType<ListView>().First(IsShown);
        var items = list.ItemsSource.Cast<object>().ToList();
        int index = items.FindIndex(i => item(i));
        Assert.True(index >= 0, "no such row");
        list.NotifyRowTapped(index, null);
    });

    /// <summary>Taps a view as a finger does: its tap gesture recognizers fire.</summary>
    internal static void Tap(View view) => Main(() =>
    {
        var sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!;
        foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>())
            sendTapped.Invoke(recognizer, [view, null]);
    });

    /// <summary>Waits for an open dialog of the kind that matches and returns it.</summary>
    internal static T Dialog<T>(Func<T, bool>? match = null) where T : class
    {
        T? dialog = null;
        Until(() => (dialog = UserDialogs.Open.OfType<T>().LastOrDefault(d => match == null || match(d))) != null, typeof(T).Name);
        return dialog!;
    }

    /// <summary>Waits for an alert whose title or message contains the text, and presses OK.</summary>
    internal static AlertConfig Alert(string text)
    {
        var alert = Dialog<AlertConfig>(a => (a.Title ?? "").Contains(text) || (a.Message ?? "").Contains(text));
        Main(() => UserDialogs.Answer(alert));
        return alert;
    }

    /// <summary>Presses OK (true) or Cancel (false) on a confirmation, on the main thread as a finger does.</summary>
    internal static void Answer(ConfirmConfig confirm, bool ok) => Main(() => UserDialogs.Answer(confirm, ok));

    internal static bool IsShown(Element element)
    {
        for (Element? e = element; e != null; e = e.Parent)
            if (e is VisualElement { IsVisible: false })
                return false;
        return true;
    }

    internal static IEnumerable<Element> Descendants(Element element) =>
        ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().SelectMany(c => Descendants(c).Prepend(c));

    static string Describe(object dialog) => dialog switch
    {
        AlertConfig a => $"alert {a.Title}: {a.Message}",
        ConfirmConfig c => $"confirm {c.Title}: {c.Message}",
        PromptConfig p => $"prompt {p.Title}",
        _ => dialog.ToString() ?? "",
    };
}
