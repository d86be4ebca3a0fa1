#pragma warning disable
namespace BelleVan.Cells.Logs;
[global::Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Cells\\Logs\\DetailLogInfoCell.xaml")]
[global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
public partial class DetailLogInfoCell : global::Microsoft.Maui.Controls.ViewCell
{
    /// <summary>
    /// Row for one log entry. The binding context must expose strDescription, which is shown as the
    /// row's only label.
    /// </summary>
    public DetailLogInfoCell()
    {
        // Builds the label from the markup.
        InitializeComponent();
    }
}
