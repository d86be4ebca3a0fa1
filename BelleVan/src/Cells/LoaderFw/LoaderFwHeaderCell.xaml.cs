/*
 * A list cell whose layout comes entirely from its compiled XAML markup.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace BelleVan.Cells.LoaderFw
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoaderFwHeaderCell : ViewCell
	{
		public LoaderFwHeaderCell ()
		{
			// Builds the XAML-defined views; named elements stay null until this runs.
			InitializeComponent ();
		}

    }
}
