/*
 * Shows a tare table and a calibration button bound to an ACalibrationTable context. When the
 * context is set, it passes the context's ViewModel to the table and registers itself as the
 * actions view. The button then forwards to the context.
 */
using BelleVan.ViewModels;
using BelleVan.ViewModels.CarouselView;
using BelleVan.ViewModels.Classes;
namespace BelleVan.MyElements.CarouselViews;
public partial class AutoCalibrationTable : ContentView, IACActionsViewTable
{
    ACalibrationTable? _aCalibrationTable;
    public AutoCalibrationTable()
    {
        InitializeComponent();
        bActionsWithCalibration.TextButton = BelleVan.Resources.Strings.AGResources.StringProcessCalibration.ToUpper();
        bActionsWithCalibration.callback = new Action(() =>
        {
            // A tap before a matching binding context is set does nothing.
            _aCalibrationTable?.ActionsWithCalibration();
        });
    }
    private void ContentView_BindingContextChanged(object? sender, EventArgs e)
    {
        // Any other context type yields null, which drops the previous table and skips the setup
        // below.
        _aCalibrationTable = BindingContext as ACalibrationTable;
        if (_aCalibrationTable != null)
        {
            tareTableView.Init(_aCalibrationTable.ViewModel);
            _aCalibrationTable.SetActionsView(this);
        }
    }
    public void OnAppearing()
    {
        tareTableView.RefreshBindingContext();
        tareTableView.UpdateLevelAdcFr();
    }
}
