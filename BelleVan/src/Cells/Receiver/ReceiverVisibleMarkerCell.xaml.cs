/*
 * A MAUI list cell whose layout comes from its paired XAML, compiled at build time.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace BelleVan.Cells.Receiver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiverVisibleMarkerCell : ViewCell
    {
        public ReceiverVisibleMarkerCell()
        {
            // Builds the views declared in the XAML; without this call the cell shows nothing.
            this.InitializeComponent();
        }
    }
}
