/*
 * Displays a popup with a list of items and passes the tapped item to the resultItemSelect
 * callback after the popup has closed. Init builds the whole view tree: a 3x3 grid whose center
 * cell holds an optional title with a separator, the list, and an optional cancel button. The four
 * margin cells hold transparent overlays. In closable mode, the cancel button, a tap on any
 * overlay, and a tap outside the popup all close it. When not closable, only selecting an item
 * closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui; 


namespace MauiLibrary;


public class SelectPopupList<T> : Popup
{
    /// <summary>
    /// Callback type that receives the selected item, already cast to T.
    /// </summary>
    public delegate void ResultItemSelect(T result);
    /// <summary>
    /// Invoked after the popup finishes closing. If it is null, a tap only closes the popup.
    /// </summary>
    public ResultItemSelect resultItemSelect;
    private AnimatedButton btnClose;
    /// <summary>
    /// Forwards to the close button, which Init creates during construction.
    /// </summary>
    public ImageSource ImageButtonClose
    {
        get { return btnClose.ImageButton; }
        set { btnClose.ImageButton = value; }
    }
    public Microsoft.Maui.Graphics.Color TextColorClose
    {
        get { return btnClose.TextColor; }
        set { btnClose.TextColor = value; }
    }
    IEnumerable<T> _arrayItems;
    /// <summary>
    /// Setting this also replaces the list's ItemsSource, so the displayed rows change right away.
    /// </summary>
    public IEnumerable<T> ArrayItems
    {
        get { return _arrayItems; }
        set
        {
            _arrayItems = value;
            listView.ItemsSource = _arrayItems;
        }
    }

    ListView listView;

    /// <summary>
    /// Overwritten by Init in both constructors. It controls whether the cancel button and the
    /// dismiss-on-tap overlays are set up.
    /// </summary>
    Boolean _isClosable = true;

    /// <summary>
    /// Same as the other constructor, with isClosable set to true.
    /// </summary>
    public SelectPopupList(string title, Microsoft.Maui.Graphics.Color colorTitle, IEnumerable<T> arrayItems, string fildName, string stringCancel, DataTemplate customCell  )
    {
        Init(title, colorTitle, arrayItems, fildName, stringCancel, customCell, true);
    }

    public SelectPopupList(string title, Microsoft.Maui.Graphics.Color colorTitle, IEnumerable<T> arrayItems, string fildName, string stringCancel, DataTemplate customCell, bool isClosable)
    {
        Init(title, colorTitle, arrayItems, fildName, stringCancel, customCell, isClosable);
    }


    void Init(string title, Microsoft.Maui.Graphics.Color colorTitle, IEnumerable<T> arrayItems, string fildName, string stringCancel, DataTemplate customCell, bool isClosable)
    {
        Color = Colors.Transparent; // Для overlay прохождения жестов
        VerticalOptions = Microsoft.Maui.Primitives.LayoutAlignment.Start;
        HorizontalOptions = Microsoft.Maui.Primitives.LayoutAlignment.Start;

        _isClosable = isClosable;

        // Tapping the close button starts CloseAsync without awaiting it.
        btnClose = new AnimatedButton { TextButton = stringCancel, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 40 };
        btnClose.callback = () =>
        {
            CloseAsync();
        };

        Grid gridBtnClose = new Grid
        {
            Padding = 5,
            
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
            },
            RowDefinitions = new RowDefinitionCollection {
                new RowDefinition{ Height=new GridLength(0, GridUnitType.Auto) },
            },
        };
        gridBtnClose.Add(btnClose, 0,0);



        // Assigns the field directly rather than ArrayItems, because the property setter uses
        // listView, which has not been created yet.
        this._arrayItems = arrayItems;
        listView = new ListView(ListViewCachingStrategy.RecycleElement)
        {
            BackgroundColor = Colors.Transparent,
            ItemsSource = arrayItems,

            VerticalOptions = LayoutOptions.FillAndExpand,
        };
        // Lets each cell size itself to its content instead of using a fixed row height.
        listView.HasUnevenRows = true;

        // Разделение между item
        listView.SeparatorVisibility = SeparatorVisibility.None;

        // A custom template takes precedence. Otherwise each row is a PopUpCell with black text
        // bound to fildName. For example, "Name" shows each item's Name property.
        if (customCell != null)
        {
            listView.ItemTemplate = customCell;
        }
        else
        {
            listView.ItemTemplate = new DataTemplate(() =>
            {
                var view = new PopUpCell { };
                view.SetTextColor(Colors.Black);
                view.SetBinding(PopUpCell.TextProperty, fildName);
                return view;
            });
        }

        listView.ItemTapped += (object? sender, ItemTappedEventArgs e) =>
        {
            // The scheduler is captured on the tapping thread so the continuation, and the
            // callback with it, runs back on the UI context.
            var uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            CloseAsync().ContinueWith((antecedent) =>
            {
                // The tapped item is cast to T, so ItemsSource is expected to contain only T
                // values.
                if (resultItemSelect != null) resultItemSelect.Invoke((T)e.Item);
            }, uiScheduler);
        };

        // The side columns are 40 units wide and the top and bottom rows are 30 units tall. For
        // example, a 400x800 area leaves a 320x740 center cell for the content.
        Grid overlayGird = new Grid()
        {
            VerticalOptions = LayoutOptions.Fill,
            HorizontalOptions = LayoutOptions.Fill,
            BackgroundColor = Colors.Transparent,
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition{ Width = new GridLength(40, GridUnitType.Absolute) },
                new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition{ Width = new GridLength(40, GridUnitType.Absolute) },
            },
            RowDefinitions = {
                new RowDefinition{ Height=new GridLength(30, GridUnitType.Absolute) },
                new RowDefinition{ Height=new GridLength(1, GridUnitType.Star) },
                new RowDefinition{ Height=new GridLength(30, GridUnitType.Absolute) },
            },
        };

        ContentView topOverlay = new ContentView
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            BackgroundColor = Colors.Transparent,
        };
        // The top and bottom overlays span all three columns, and the left and right overlays fill
        // only the middle row, so the four overlays do not overlap.
        Grid.SetColumnSpan(topOverlay, 3);
        Grid.SetRow(topOverlay, 0);

        ContentView bottomOverlay = new ContentView
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            BackgroundColor = Colors.Transparent,
        };
        Grid.SetColumnSpan(bottomOverlay, 3);
        Grid.SetRow(bottomOverlay, 2);

        ContentView leftOverlay = new ContentView
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            BackgroundColor = Colors.Transparent,
        };
        Grid.SetColumn(leftOverlay, 0);
        Grid.SetRow(leftOverlay, 1);

        ContentView rightOverLay = new ContentView
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            BackgroundColor = Colors.Transparent,
        };
        Grid.SetColumn(rightOverLay, 2);
        Grid.SetRow(rightOverLay, 1);


        


        // Add all content here
        StackLayout mainPage = new StackLayout
        {
            Spacing = 0,
            BackgroundColor = Colors.White,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
        };


        // The title label and its 1-unit separator line are added only when a title is given.
        if (!string.IsNullOrEmpty(title))
        {
            var label = new Label
            {
                Text = title,
                FontSize = 22,

                HorizontalOptions = LayoutOptions.Center,
                TextColor = colorTitle,
                Margin = new Thickness(5, 10),
            };
            BoxView line = new BoxView
            {
                HeightRequest = 1,
                Color = Color.FromArgb("#E0E0E0"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(2, 0),
            };

            // The resource's font family is applied only when it resolves to a string. Otherwise
            // the label keeps the default font.
            if (Application.Current != null && Application.Current.Resources != null)
            {
                string fontFamily = Application.Current.Resources["Roboto_Condensed"] as string;
                if (fontFamily != null)
                {
                    label.FontFamily = fontFamily;
                }
            }
            mainPage.Children.Add(label);
            mainPage.Children.Add(line);
        }
        mainPage.Children.Add(listView);

        // In closable mode, one shared tap recognizer is attached to all four overlays, and the
        // cancel button is placed below the list.
        if (_isClosable)
        {
            mainPage.Children.Add(gridBtnClose);

            // Enable tap to dismiss for overlays
            CanBeDismissedByTappingOutsideOfPopup = true;
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) => CloseAsync();

            leftOverlay.GestureRecognizers.Add(tapGestureRecognizer);
            rightOverLay.GestureRecognizers.Add(tapGestureRecognizer);

            topOverlay.GestureRecognizers.Add(tapGestureRecognizer);
            bottomOverlay.GestureRecognizers.Add(tapGestureRecognizer);
        }
        else
        {
            // Without closable mode there is no cancel button and no overlay tap handling, so the
            // popup closes only when an item is tapped.
            CanBeDismissedByTappingOutsideOfPopup = false;
        }
        // The content sits in the center cell, surrounded by the overlays.
        Grid.SetColumn(mainPage, 1);
        Grid.SetRow(mainPage, 1);

        overlayGird.Add(topOverlay);
        overlayGird.Add(bottomOverlay);
        overlayGird.Add(mainPage);
        overlayGird.Add(leftOverlay);
        overlayGird.Add(rightOverLay);

        Content = overlayGird;
    }
}
