/*
 * MAUI list cell whose constructor loads its XAML-declared layout through InitializeComponent.
 */
#pragma warning disable
namespace BelleVan.Cells.Logs;
public partial class DetailLogInfoCell : global::Microsoft.Maui.Controls.ViewCell
{
    public DetailLogInfoCell()
    {
        InitializeComponent();
    }
}
