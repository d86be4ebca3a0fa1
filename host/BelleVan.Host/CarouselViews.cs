using System.Collections.Specialized;

namespace BelleVan.Host;

/// <summary>
/// What the platform's carousel does once it is on screen: a view from the item template for each
/// item, bound to it and kept as the carousel's child; a replaced item rebinds its view when the
/// template is the same (the view is recycled), else gets a new view.
/// </summary>
static class CarouselViews
{
    static readonly BindableProperty TemplateProperty =
        BindableProperty.CreateAttached("Template", typeof(DataTemplate), typeof(CarouselViews), null);

    /// <summary>Realizes each carousel that joins the application's tree from now on.</summary>
    public static void Attach(Application application) =>
        application.DescendantAdded += (_, e) =>
        {
            if (e.Element is CarouselView carousel)
                Realize(carousel);
        };

    static void Realize(CarouselView carousel)
    {
        if (carousel.GetValue(TemplateProperty) != null)
            return;
        carousel.SetValue(TemplateProperty, new DataTemplate());
        var views = new List<View>();
        INotifyCollectionChanged? source = null;
        void Sync()
        {
            var items = carousel.ItemsSource?.Cast<object>().ToList() ?? [];
            for (var i = 0; i < items.Count; i++)
            {
                var template = carousel.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(items[i], carousel) : carousel.ItemTemplate;
                if (i < views.Count && views[i].GetValue(TemplateProperty) == template)
                {
                    views[i].BindingContext = items[i];
                    continue;
                }
                var view = (View)template.CreateContent();
                view.SetValue(TemplateProperty, template);
                view.BindingContext = items[i];
                if (i < views.Count)
                {
                    carousel.RemoveLogicalChild(views[i]);
                    views[i] = view;
                }
                else
                    views.Add(view);
                carousel.AddLogicalChild(view);
            }
            for (var i = views.Count - 1; i >= items.Count; i--)
            {
                carousel.RemoveLogicalChild(views[i]);
                views.RemoveAt(i);
            }
        }
        void Bind()
        {
            if (source != null)
                source.CollectionChanged -= Changed;
            source = carousel.ItemsSource as INotifyCollectionChanged;
            if (source != null)
                source.CollectionChanged += Changed;
            Sync();
        }
        void Changed(object? sender, NotifyCollectionChangedEventArgs e) => Sync();
        carousel.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == ItemsView.ItemsSourceProperty.PropertyName)
                Bind();
        };
        Bind();
    }
}
