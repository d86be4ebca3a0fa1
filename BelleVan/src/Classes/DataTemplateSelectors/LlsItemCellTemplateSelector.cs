using BelleVan.Cells.ListBleDevices;
using JalroLio.Devices;
using PrineraConsts;

namespace BelleVan.Classes.DataTemplateSelectors;

/// <summary>
/// Селектор ячеек для списка доступных LLS.
/// Пока их немного - но они будут представлены разными классами-потомками базового BaseDeviceBle.
/// Этот код позволит показывать разные ячейки в списке LLS (и других устройств).
/// </summary>
public class LlsItemCellTemplateSelector : DataTemplateSelector
{
	/// <summary>
	/// Public setters let XAML swap any template; the constructor only sets defaults.
	/// </summary>
	public DataTemplate DtLlsItemCell { get; set; }
	public DataTemplate DtLlsItemLswlCell { get; set; }
	public DataTemplate DtAngleItemCell { get; set; }
	public DataTemplate DtMarkerItemCell { get; set; }
	public DataTemplate DtReceiverItemCell { get; set; }

	public LlsItemCellTemplateSelector()
	{
		DtLlsItemCell = new DataTemplate(typeof(LlsItemCell));
		DtLlsItemLswlCell = new DataTemplate(typeof(LlsItemLswlCell));
		DtAngleItemCell = new DataTemplate(typeof(AngleItemCell));
		DtMarkerItemCell = new DataTemplate(typeof(MarkerItemCell));
		DtReceiverItemCell = new DataTemplate(typeof(ReceiverItemCell));
	}

	protected override DataTemplate? OnSelectTemplate(object item,
		BindableObject container)
	{
		// Never returns null: items that are not BaseDeviceBle, and device types without their own
		// case, all get the plain LLS cell. A PRINERA advert carries battery, not frequency, so its
		// row is the cell with the battery.
		return item is BaseDeviceBle bdb
			? bdb.TypeDeviceBle switch
			{
				PrineraConsts.TypePrefixFw.LSWL => DtLlsItemLswlCell,
				PrineraConsts.TypePrefixFw.PRINERA => DtLlsItemLswlCell,
				PrineraConsts.TypePrefixFw.AMWL => DtAngleItemCell,
				PrineraConsts.TypePrefixFw.MKWL => DtMarkerItemCell,
				PrineraConsts.TypePrefixFw.RDWL => DtReceiverItemCell,
				_ => DtLlsItemCell
			}
			: DtLlsItemCell;
	}
}
