/*
 * Renders one log entry: each time the cell gets a LogsDeviceItem, it refills the Settings and
 * Calibration collections shown by two bindable layouts and sets the firmware and command labels.
 */
using JalroLio;

namespace BelleVan.Cells.Logs;

public partial class LogsCell : ViewCell
{
    public LogsCell()
    {
        BindableLayout.SetItemsSource(ChangesLogSettings, Settings);
        BindableLayout.SetItemsSource(ChangesLogCalibration, Calibration);
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        if (BindingContext is LogsDeviceItem logsDeviceItem)
        {
            Loading.IsVisible = false;
            // The loading indicator is shown only for entries flagged as updates.
            if (logsDeviceItem.IsUpdate)
            {
                Loading.SetActivityIndicator("Update", true);
                Loading.IsVisible = true;
            }
            // Clearing first keeps a reused cell from showing rows of its previous item.
            Settings.Clear();
            Calibration.Clear();
            foreach (var change in logsDeviceItem.logPoint.SettingsChange)
            {
                Settings.Add(new ChangesLogItem(change.Key, string.IsNullOrEmpty(change.Value) ? "Error param" : change.Value));
            }
            
            // A nonempty calibration list must hold at least three entries: index 0 fills the
            // calibration layout, and indices 1 and 2 are added to the settings rows.
            if (logsDeviceItem.logPoint.CalibrationChanges.Count > 0)
            {
                ChangesLogCalibration.IsVisible = true;
                Calibration.Add(new ChangesLogItem("Calibration", logsDeviceItem.logPoint.CalibrationChanges[0]));
                Settings.Add(new ChangesLogItem("Calibration VwP1 Handheld", logsDeviceItem.logPoint.CalibrationChanges[1]));
                Settings.Add(new ChangesLogItem("Calibration VwP1 Vehicle", logsDeviceItem.logPoint.CalibrationChanges[2]));
            }
            else
            {
                ChangesLogCalibration.IsVisible = false;
            }
            FirmwareVersion.Text = logsDeviceItem.logPoint.FirmwareVersion;
            CommandLog.Text = logsDeviceItem.strCommand;
        }
    }
    
}
