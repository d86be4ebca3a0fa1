using BelleVan.Cells.ItemBleDevices;
using JalroLioPages;

namespace BelleVan.Classes.DataTemplateSelectors;

/// <summary>
/// Rows of a sensor's device-info list: a row with neither name nor value is a gap between
/// groups, every other row shows its name and value.
/// </summary>
public class ItemBleTemplateSelector : DataTemplateSelector
{
	public DataTemplate DTBleItemCell { get; set; }
	public DataTemplate DTBleSpaceCell { get; set; }

	public ItemBleTemplateSelector()
	{
		DTBleItemCell = new DataTemplate(typeof(BleItemCell));
		DTBleSpaceCell = new DataTemplate(typeof(BleSpaceCell));
	}

	protected override DataTemplate? OnSelectTemplate(object item, BindableObject container) =>
		item is ConfigurationCellItem cell && string.IsNullOrEmpty(cell.NameCell) && string.IsNullOrEmpty(cell.ValueCell)
			? DTBleSpaceCell
			: DTBleItemCell;
}
