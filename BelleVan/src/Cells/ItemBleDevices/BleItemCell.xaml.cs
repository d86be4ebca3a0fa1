/*
 * Code-behind for a MAUI list cell; the constructor only loads its XAML layout.
 */
using Microsoft.Maui.Controls;

namespace BelleVan.Cells.ItemBleDevices
{
	public partial class BleItemCell : ViewCell
	{
		public BleItemCell ()
		{
			InitializeComponent ();
		}
	}
}
