/*
 * Picks the row cell for the firmware list: a FirmwareStoreHeader gets the header cell, and every
 * other item gets the item cell.
 */
using BelleVan.Cells.LoaderFw;
using BelleVan.Classes.LoaderFws;

namespace BelleVan.Classes.DataTemplateSelectors;

public class LoaderFwsTemplateSelector : DataTemplateSelector
{
	public DataTemplate DTLoaderFwHeaderCell { get; set; }
	public DataTemplate DTLoaderFwItemCell { get; set; }

	public LoaderFwsTemplateSelector()
	{
		// Both templates are built once here and reused for every row.
		DTLoaderFwHeaderCell = new DataTemplate(typeof(LoaderFwHeaderCell));
		DTLoaderFwItemCell = new DataTemplate(typeof(LoaderFwItemCell));
	}

	protected override DataTemplate? OnSelectTemplate(object item, BindableObject container)
	{
		// Never returns null, since null and unknown items fall to the discard arm.
		return item switch
		{
			FirmwareStoreHeader => DTLoaderFwHeaderCell,
			_ => DTLoaderFwItemCell,
		};
	}
}
