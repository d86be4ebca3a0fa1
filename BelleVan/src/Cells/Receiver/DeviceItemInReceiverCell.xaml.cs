/*
 * A MAUI list cell whose layout is defined in paired XAML.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace BelleVan.Cells.Receiver;

public partial class DeviceItemInReceiverCell : ViewCell
{
    public DeviceItemInReceiverCell()
    {
        // Loads the XAML views; without this call the cell shows nothing.
        InitializeComponent();
    }
}
