/*
 * Code-behind for a XAML list cell; its constructor loads the cell's XAML-defined layout through
 * InitializeComponent.
 */
namespace BelleVan.Cells;
public partial class TareCell : ViewCell
{
	public TareCell()
	{
		InitializeComponent();
	}

	private void ViewCell_BindingContextChanged(object sender, EventArgs e)
	{

	}
}
