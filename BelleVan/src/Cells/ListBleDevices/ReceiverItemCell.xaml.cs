/*
 * Shows a BLE receiver in a list: the cell's up-list control calls the bound device's
 * ActionUpList, and each binding change picks a status image, RdwlOk only for a DeviceReceiver
 * whose Error equals Correct, RdwlError otherwise.
 */
using JalroLio.Devices;
using System;

namespace BelleVan.Cells.ListBleDevices;

public partial class ReceiverItemCell : ViewCell
{
    public ReceiverItemCell()
	{
        InitializeComponent();
        // Set after InitializeComponent, because abUpList exists only once the XAML is loaded.
        abUpList.callback = ActUpList;
    }

    /// <summary>
    /// The binding context is read when the control fires; if it is not a BaseDeviceBle, nothing
    /// happens.
    /// </summary>
    private void ActUpList()
    {
        (this.BindingContext as JalroLio.Devices.BaseDeviceBle)?.ActionUpList();
    }

    private void ViewCell_BindingContextChanged(object sender, EventArgs e)
    {
        var device = this.BindingContext as JalroLio.Devices.DeviceReceiver;
        if (device != null)
        {
            if (device.Error == (int)JalroLio.Devices.BaseDeviceBle.Errors.Correct)
            {
                image.Source = (ImageSource)App.Current.Resources["RdwlOk"];
            }
            else if (device.Error != (int)JalroLio.Devices.BaseDeviceBle.Errors.Correct && device.Error < 50)
            {
                image.Source = (ImageSource)App.Current.Resources["RdwlError"];
            }
            else
            {
                image.Source = (ImageSource)App.Current.Resources["RdwlError"];
            }
        }
        else
        {
            // A null or non-receiver binding context also gets the error image.
            image.Source = (ImageSource)App.Current.Resources["RdwlError"];
        }
    }
}
