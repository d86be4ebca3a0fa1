/*
 * Code-behind for a MAUI spacer cell that only loads its XAML layout.
 */
using Microsoft.Maui.Controls;

namespace BelleVan.Cells.ItemBleDevices
{
	public partial class BleSpaceCell : ViewCell
	{
		public BleSpaceCell ()
		{
			this.InitializeComponent ();
		}
	}
}
