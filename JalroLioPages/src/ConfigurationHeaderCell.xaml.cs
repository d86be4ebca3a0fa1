using MauiLibrary;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace JalroLioPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigurationHeaderCell : ViewCell
    {
        /// <summary>
        /// Header row for the settings list; its label binds to ValueCell and is picked by
        /// ConfigurationTemplateSelector for HANDLE items.
        /// </summary>
        public ConfigurationHeaderCell()
        {
            InitializeComponent();
        }
    }
}
