/*
 * Code-behind for an XAML-compiled list cell; it only loads its markup, and its binding-context
 * handler does nothing.
 */
using Microsoft.Maui.Controls.Xaml;

namespace JalroLioPages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ConfigurationCell : ViewCell
{
    public ConfigurationCell()
    {
        InitializeComponent();
    }

    void ViewCell_BindingContextChanged(object sender, EventArgs e)
    {
    }
}
