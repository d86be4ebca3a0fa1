/*
 * MAUI list cell whose layout comes entirely from its XAML, compiled at build time.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace BelleVan.Cells.Receiver;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ReceiverEditListCell : ViewCell
{
    public ReceiverEditListCell()
    {
        // Builds the XAML-declared views; without this call the cell stays empty.
        InitializeComponent();
    }
}
