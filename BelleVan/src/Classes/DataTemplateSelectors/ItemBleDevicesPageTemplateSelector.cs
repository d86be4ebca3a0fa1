using BelleVan.MyElements.CarouselViews;
using BelleVan.ViewModels.CarouselView;

namespace BelleVan.Classes.DataTemplateSelectors;

/// <summary>
/// The two carousel pages of a sensor: the live view and the device-info list.
/// </summary>
public class ItemBleDevicesPageTemplateSelector : DataTemplateSelector
{
	public DataTemplate DTItemBleDevicesMain { get; set; }
	public DataTemplate DTItemBleDevicesConfiguration { get; set; }

	public ItemBleDevicesPageTemplateSelector()
	{
		DTItemBleDevicesMain = new DataTemplate(typeof(ItemBleDevicesMain));
		DTItemBleDevicesConfiguration = new DataTemplate(typeof(ItemBleDevicesConfiguration));
	}

	protected override DataTemplate? OnSelectTemplate(object item, BindableObject container) => item switch
	{
		ItemBleConfiguration => DTItemBleDevicesConfiguration,
		_ => DTItemBleDevicesMain,
	};
}
