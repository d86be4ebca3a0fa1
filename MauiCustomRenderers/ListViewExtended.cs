namespace MauiCustomRenderers;

/// <summary>
/// ListView that reports the phases of a user's scroll (drag, then deceleration) and can switch
/// row selection off. A platform handler calls the Send… methods as the native list scrolls.
/// </summary>
public class ListViewExtended : ListView
{
    public static readonly BindableProperty EnableSelectionProperty =
        BindableProperty.Create(nameof(EnableSelection), typeof(bool), typeof(ListViewExtended), true,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (!(bool)newValue)
                {
                    ((ListViewExtended)bindable).SelectedItem = null;
                }
            });

    public event EventHandler StartDragging;
    public event EventHandler EndDragging;
    public event EventHandler StartDeceleration;
    public event EventHandler EndDeceleration;

    public ListViewExtended() : this(ListViewCachingStrategy.RetainElement) { }

    /// <summary>XAML passes the caching strategy as x:Arguments.</summary>
    public ListViewExtended(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
    {
        // A row tapped while selection is off is reported (ItemTapped) but stays unselected.
        ItemSelected += (sender, e) =>
        {
            if (!EnableSelection && e.SelectedItem != null)
            {
                SelectedItem = null;
            }
        };
    }

    public bool EnableSelection
    {
        get => (bool)GetValue(EnableSelectionProperty);
        set => SetValue(EnableSelectionProperty, value);
    }

    public void SendStartDragging() => StartDragging?.Invoke(this, EventArgs.Empty);

    public void SendEndDragging() => EndDragging?.Invoke(this, EventArgs.Empty);

    public void SendStartDeceleration() => StartDeceleration?.Invoke(this, EventArgs.Empty);

    public void SendEndDeceleration() => EndDeceleration?.Invoke(this, EventArgs.Empty);
}
