/*
 * MAUI list cell that builds its XAML layout each time an instance is constructed.
 */
#pragma warning disable
namespace BelleVan.Cells.Receiver;
public partial class ReceiverVisibleSensorCell : global::Microsoft.Maui.Controls.ViewCell
{
    public ReceiverVisibleSensorCell()
    {
        InitializeComponent();
    }
}
