/*
 * A view that shows a tare table list bound to a view model and wires its add, remove, clear-all
 * and settings buttons to that model. The add and clear-all buttons first check the model's
 * readiness count and otherwise show a not-ready alert. Three bindable booleans show or hide the
 * header indicator, the settings button and the clear-all button, collapsing their grid columns
 * when hidden. A level icon pulses with a looping opacity animation while the level is not stable.
 * Init swaps in an outside view model and rebinds the list to it.
 */
using BelleVan.Cells;
using BelleVan.Resources.Strings;
using BelleVan.ViewModels;
using MauiLibrary;
using JalroLio;
using Microsoft.Maui.Controls.Xaml;

namespace BelleVan.MyElements;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TareTableView : ContentView
{
    /// <summary>
    /// Default model so the buttons work before Init; Init replaces this reference, which is why
    /// the list must be rebound afterwards.
    /// </summary>
    private TareTableViewModel _viewModel = new TareTableViewModel();
    /// <summary>
    /// Invoked only after a point was actually added, that is, when the table was ready.
    /// </summary>
    internal Action clickAddRow;
    const string INDICATOR_PULSE_ANIMATION = "loadingTareTableIndicatorPulseAnimation";

    /// <summary>
    /// Built in the constructor: the first half fades opacity from 0 to 1 and the second half from
    /// 1 to 0, so each 1500 ms cycle fades in and then out.
    /// </summary>
    Animation pulseAnimationLevel = new Animation();
    /// <summary>
    /// Defaults to true; the change callback shows either gHeaderValue or lHeaderValue, never both.
    /// </summary>
    public static readonly BindableProperty IndicatorStableVisibleProperty =
        BindableProperty.Create(nameof(IndicatorStableVisible), typeof(bool), typeof(TareTableView), true, BindingMode.TwoWay, null, OnIndicatorStableVisibleChanged);
    public static readonly BindableProperty ButtonSettingsVisibleProperty =
        BindableProperty.Create(nameof(ButtonSettingsVisible), typeof(bool), typeof(TareTableView), true, BindingMode.TwoWay, null, OnButtonSettingsVisibleChanged);
    public static readonly BindableProperty DeleteAllRowVisibleProperty =
        BindableProperty.Create(nameof(DeleteAllRowVisible), typeof(bool), typeof(TareTableView), true, BindingMode.TwoWay, null, OnDeleteAllRowVisibleChanged);
    public bool IndicatorStableVisible
    {
        get => (bool)GetValue(IndicatorStableVisibleProperty);
        set => SetValue(IndicatorStableVisibleProperty, value);
    }
    public bool ButtonSettingsVisible
    {
        get => (bool)GetValue(ButtonSettingsVisibleProperty);
        set => SetValue(ButtonSettingsVisibleProperty, value);
    }
    public bool DeleteAllRowVisible
    {
        get => (bool)GetValue(DeleteAllRowVisibleProperty);
        set => SetValue(DeleteAllRowVisibleProperty, value);
    }

    public event EventHandler ClickButtonSettings;
    /// <summary>
    /// Read through the current model, so after Init it reflects the model that was passed in.
    /// </summary>
    internal int LastLevelAdc => _viewModel.LastLevelAdc;

    public TareTableView()
    {
        InitializeComponent();
        listViewTare.BindingContext = _viewModel;

        abAddRow.callback = () =>
        {
            // A count of -1 or below means not ready; for example, a count of 0 still allows
            // adding a point.
            if (_viewModel.CountTareTableReady > -1)
            {
                AddPoint();
                if (clickAddRow is not null)
                    clickAddRow();
            }
            else
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringTableNotReady);
        };
        abSubRow.callback = () =>
        {
            // SubRow reports failure through its return value, and that failure gets the same
            // not-ready alert.
            if (!_viewModel.SubRow())
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringTableNotReady);
        };
        abDeleteAllRow.callback = () =>
        {
            // Rows are cleared only if the user confirms in the dialog.
            if (_viewModel.CountTareTableReady > -1)
                ManagerUserDialogs.GetConfirmConfig(AGResources.StringClearCalibrationTable, AGResources.StringYes, 
                    AGResources.StringNo, (IsClear) =>
                    {
                        if (IsClear)
                            _viewModel.DeleteAllRow();
                    });
            else
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringTableNotReady);
        };

        abSettings.callback = () =>
        {
            ClickButtonSettings?.Invoke(this, EventArgs.Empty);
        };
       
        pulseAnimationLevel.Add(0, 0.5, new Animation(alpha =>
        {
            iStatusLevel.Opacity = alpha;
        }, 0, 1, Easing.CubicOut));
        pulseAnimationLevel.Add(0.5, 1, new Animation(alpha =>
        {
            iStatusLevel.Opacity = alpha;
        }, 1, 0, Easing.CubicOut));
    }

    internal void RefreshBindingContext()
    {
        // Clearing first makes the list re-read the model even when the same instance is assigned
        // again, so changed rows show up.
        listViewTare.BindingContext = null;
        listViewTare.BindingContext = _viewModel;
    }

    internal void Init(TareTableViewModel viewModel)
    {
        _viewModel = viewModel;
        RefreshBindingContext();
        // Refreshes the header text from the new model, but only while the header is visible.
        UpdateLevelAdcFr();
    }
    internal void AddPoint()
	{
        TarePoint tarePoint = _viewModel.AddPoint();
        RefreshBindingContext();
        // Scrolls after rebinding so the new point is already among the list's items.
        listViewTare.ScrollTo(tarePoint, ScrollToPosition.MakeVisible, true);
    }

    internal void AnimationLevel(bool isStart)
    {
        if (isStart)
        {
            // Starts only if not already running, so repeated start calls keep a single cycle
            // going.
            if (!iStatusLevel.AnimationIsRunning(INDICATOR_PULSE_ANIMATION))
            {
                iStatusLevel.Source = "tare_table_not_stable.png";
                // Ticks every 10 ms over 1500 ms; the repeat callback returns true, so it loops
                // until aborted.
                pulseAnimationLevel.Commit(iStatusLevel, INDICATOR_PULSE_ANIMATION, 10, 1500,
                    null, null, () => { return true; });
            }
        }
        else
            if (iStatusLevel.AnimationIsRunning(INDICATOR_PULSE_ANIMATION))
        {
            iStatusLevel.Source = "tare_table_stable.png";
            // Aborting leaves opacity wherever the fade stopped, so it is reset to fully opaque.
            iStatusLevel.AbortAnimation(INDICATOR_PULSE_ANIMATION);
            iStatusLevel.Opacity = 1;
        }
    }

    internal void UpdateLevelAdcFr()
    {
        // While the header is hidden the model is not asked for a new value at all.
        if (gHeaderValue.IsVisible)
            ltextLevelAdcFr.Text = _viewModel.UpdateLevelAdcFr();
    }

    private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        // Clears the selection after each tap so no row stays highlighted.
        listViewTare.SelectedItem = null;
    }

    private static void OnIndicatorStableVisibleChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is TareTableView tareTableView)
        {
            bool isIndicatorVisible = (bool)newValue;

            tareTableView.gHeaderValue.IsVisible = isIndicatorVisible;
            tareTableView.lHeaderValue.IsVisible = !isIndicatorVisible;
        }
    }
    private static void OnButtonSettingsVisibleChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is TareTableView tareTableView)
        {
            bool isButtonSettingsVisible = (bool)newValue;
            tareTableView.abSettings.IsVisible = isButtonSettingsVisible;
            if (isButtonSettingsVisible)
            {
                // The star-sized spacer pushes the 50-unit settings column to the far edge; when
                // hidden, both columns collapse to zero width.
                tareTableView.columnSpaseSettings.Width = new GridLength(1, GridUnitType.Star);
                tareTableView.columnSettings.Width = new GridLength(50, GridUnitType.Absolute);
            }
            else
            {
                tareTableView.columnSpaseSettings.Width = new GridLength(0, GridUnitType.Absolute);
                tareTableView.columnSettings.Width = new GridLength(0, GridUnitType.Absolute);
            }
        }
    }
    private static void OnDeleteAllRowVisibleChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is TareTableView tareTableView)
        {
            bool isDeleteAllRowVisible = (bool)newValue;
            tareTableView.abDeleteAllRow.IsVisible = isDeleteAllRowVisible;
            // The column is 50 units wide when shown and collapses to zero when hidden, so the
            // other columns close the gap.
            if (isDeleteAllRowVisible)
                tareTableView.columnDeleteAllRow.Width = new GridLength(50, GridUnitType.Absolute);
            else
                tareTableView.columnDeleteAllRow.Width = new GridLength(0, GridUnitType.Absolute);
        }
    }
}
