namespace BelleVan.MyElements.ItemBleDevices;

public partial class ItemBleDevicesRdwlView : ItemBleDevicesBaseView, IItemBleLsView
{
}
