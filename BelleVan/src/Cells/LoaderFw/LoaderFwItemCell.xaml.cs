/*
 * A list view cell whose layout comes entirely from its XAML, compiled at build time.
 */
using Acr.UserDialogs;

using PrineraConsts;


using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using System.Diagnostics.CodeAnalysis;

namespace BelleVan.Cells.LoaderFw;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LoaderFwItemCell : ViewCell
{
public LoaderFwItemCell()
	{
		// Builds the content declared in XAML; named elements stay null until this runs.
		InitializeComponent();
	}
}
