using BelleVan.Host;
using MauiLibrary;

namespace BelleVan.Tests.Jobs;

/// <summary>
/// Drives the started app as a user would: reads the page in front, taps list rows, presses
/// buttons, and waits on the main loop for what follows. Call these off the main thread.
/// </summary>
public static class Drive
{
    public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

    /// <summary>Runs a function on the main thread.</summary>
    public static T Main<T>(Func<T> function) => AndroidPhone.OnMainThread(function);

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
}
