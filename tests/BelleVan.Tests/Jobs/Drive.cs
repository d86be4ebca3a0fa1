using Android.App;
using Android.Widget;
using BelleVan.Host;
using MauiLibrary;

namespace BelleVan.Tests.Jobs;

/// <summary>Drives the started app as a user would: all on the main loop, waiting with a timeout.</summary>
public static class Drive
{
    public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

    public static T OnMain<T>(Func<T> function) => AndroidPhone.OnMainThread(function);

    public static void OnMain(Action action) => AndroidPhone.OnMainThread(() => { action(); return 0; });

    /// <summary>Polls (on the main loop) until the function gives a value, or fails with what was awaited.</summary>
    public static T Until<T>(Func<T?> function, string what) where T : class
    {
        var end = DateTime.UtcNow + Timeout;
        while (true)
        {
            if (OnMain(function) is { } result)
                return result;
            if (DateTime.UtcNow > end)
                throw new TimeoutException($"no {what}; the screen shows: {AndroidPhone.ReadScreen()}");
            Thread.Sleep(100);
        }
    }

    public static void Until(Func<bool> condition, string what) => Until(() => condition() ? "" : null, what);

    /// <summary>Goes back to the home list, as the back key pressed until it shows.</summary>
    public static void Home() => OnMain(() => AndroidPhone.CurrentPage?.Navigation.PopToRootAsync(false));

    /// <summary>The page in front once it is of the given type.</summary>
    public static T Page<T>() where T : Page => Until(() => AndroidPhone.CurrentPage as T, typeof(T).Name);

    public static T Find<T>(Element root, string name) where T : Element => OnMain(() => (T)root.FindByName(name));

    /// <summary>Taps the first row of the list whose item matches (the list's ItemTapped).</summary>
    public static void TapRow(ListView list, Func<object, bool> which) => OnMain(() =>
    {
        var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
        int index = list.ItemsSource.Cast<object>().ToList().FindIndex(i => which(i));
        Assert.True(index >= 0, "no such row");
        list.NotifyRowTapped(index, items[index]);
    });

    /// <summary>Presses an AnimatedButton: its click runs the callback once the press animation ends.</summary>
    public static void Press(AnimatedButton button) => OnMain(() => button.callback!());

    /// <summary>The view a carousel shows for one of its items, built from its template as the renderer does.</summary>
    public static T Show<T>(CarouselView carousel, object item) where T : View => OnMain(() =>
    {
        var template = carousel.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, carousel) : carousel.ItemTemplate;
        var view = (T)template.CreateContent();
        carousel.AddLogicalChild(view);
        view.BindingContext = item;
        return view;
    });

    /// <summary>Types into the Android password dialog with the given title and presses OK.</summary>
    public static void EnterPassword(string title, string password)
    {
        var dialog = Until(() => AlertDialog.Showing is { } d && d.Title == title ? d : null, $"dialog '{title}'");
        OnMain(() =>
        {
            ((EditText)dialog.View!.FindViewById(global::MauiLibrary.Resource.Id.dialog_edittext)!).Text = password;
            dialog.Press(Android.Content.DialogButtonType.Positive);
        });
    }

    /// <summary>The message of the newest alert shown after the given count of dialogs.</summary>
    public static Acr.UserDialogs.AlertConfig Alert(int after) =>
        Until(() => Acr.UserDialogs.UserDialogs.Shown.Skip(after).OfType<Acr.UserDialogs.AlertConfig>().LastOrDefault(), "alert");
}
