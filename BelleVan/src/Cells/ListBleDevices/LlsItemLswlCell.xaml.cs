/*
 * Shows a list cell for a BLE device. When the binding context changes, it picks the status,
 * stabilization and connectability icons from application resources according to the bound
 * DeviceLls. Any other context gets the error and not-connectable icons. The constructor hooks a
 * child control's callback so that it forwards to the bound device's ActionUpList.
 */
using JalroLio.Devices;

namespace BelleVan.Cells.ListBleDevices;

public partial class LlsItemLswlCell : ViewCell
{
	public LlsItemLswlCell()
	{
		InitializeComponent();

        // upList reads BindingContext only when it is invoked, so it acts on whichever device is
        // bound at that moment.
        this.abUpList.callback = upList;
    }

    private void ViewCell_BindingContextChanged(object sender, EventArgs e)
    {
        if (BindingContext is DeviceLls devicells)
        {
            if (devicells.Error == (int)BaseDeviceBle.Errors.Correct)
            {
                image.Source = (ImageSource)Application.Current.Resources["LswlOk"];
                // The stabilization icon is shown only for error-free devices that report support;
                // NOT_SUPPORT hides it.
                if (devicells.LevelStabilization != JalroLio.StatusStabilization.NOT_SUPPORT)
                {
                    if (devicells.LevelStabilization == JalroLio.StatusStabilization.YES)
                    {
                        imageStabilization.Source = (ImageSource)Application.Current.Resources["Stabilization"];
                    }
                    else
                    {
                        imageStabilization.Source = (ImageSource)Application.Current.Resources["NoStabilization"];
                    }
                    imageStabilization.IsVisible = true;
                }
                else
                {
                    imageStabilization.IsVisible = false;
                }
            }
            else
            {
                image.Source = (ImageSource)Application.Current.Resources["LswlError"];
                imageStabilization.IsVisible = false;
            }

            // Any value other than true selects the not-connectable icon.
            if (devicells.IsConnectable == true)
            {
                imageAirStatus.Source = (ImageSource)Application.Current.Resources["AirConnectable"];
            }
            else
            {
                imageAirStatus.Source = (ImageSource)Application.Current.Resources["AirNotConnectable"];
            }
        }
        else
        {
            // A null or non-DeviceLls context sets all three images to the error state.
            image.Source = (ImageSource)Application.Current.Resources["LswlError"];
            imageStabilization.IsVisible = false;
            imageAirStatus.Source = (ImageSource)Application.Current.Resources["AirNotConnectable"];
        }
    }

    /// <summary>
    /// Does nothing when the context is null or not a BaseDeviceBle.
    /// </summary>
    private void upList()
    {
        (BindingContext as BaseDeviceBle)?.ActionUpList();
    }
}
