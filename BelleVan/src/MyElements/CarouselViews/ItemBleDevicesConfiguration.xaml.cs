/*
 * Shows the binding context's LsItemBle collection in a list, and sends presses of the
 * reset-password button to that same context's CallResetPassword.
 */
using BelleVan.ViewModels.CarouselView;

namespace BelleVan.MyElements.CarouselViews;


public partial class ItemBleDevicesConfiguration : ContentView
{
    private ItemBleConfiguration? _itemBleConfiguration;

    public ItemBleDevicesConfiguration()
	{
		InitializeComponent();
		buttonResetPassword.TextButton = BelleVan.Resources.Strings.AGResources.StringResetPassword.ToUpper();
        buttonResetPassword.callback = () =>
		{
			// A press does nothing until an ItemBleConfiguration context has been set.
			_itemBleConfiguration?.CallResetPassword();
		};
    }

    private void ContentView_BindingContextChanged(object sender, EventArgs e)
    {
        _itemBleConfiguration = BindingContext as ItemBleConfiguration;
		if (_itemBleConfiguration != null)
		{
			// If the new context is not an ItemBleConfiguration, the list keeps its previous
			// source.
			listView.BindingContext = _itemBleConfiguration.LsItemBle;
		}
    }
}
