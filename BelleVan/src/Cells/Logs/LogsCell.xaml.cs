/*
 * Defines a MAUI ViewCell whose content comes from XAML compiled at build time.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;


namespace BelleVan.Cells.Logs;

[XamlCompilation(XamlCompilationOptions.Compile)]

public partial class LogsCell : ViewCell
{

    public LogsCell()
    {
        // Builds the views declared in the XAML, so call it before using them.
        InitializeComponent();
    
    }


}
