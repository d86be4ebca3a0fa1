/*
 * A settings menu page whose three buttons each open another page, and which covers itself with a
 * loading overlay while the device is disconnected. Init subscribes to the connection manager's
 * form-update event for the given device. Dispose looks that manager up again from _deviceBle and
 * unsubscribes.
 */
using MauiLibrary;
using JalroLio.Devices;
using JalroLio;
using JalroLio.Events;
using BelleVan.Resources.Strings;

namespace BelleVan.Pages.CommonConfig;

public partial class MenuSettingsAmwlPage : BaseContentPage
{
    public MenuSettingsAmwlPage()
	{
		InitializeComponent();

        bConfiguration.TextButton = AGResources.StringConfiguration.ToUpper();
        bSetWorkMode.TextButton = AGResources.StringOperationModeSet.ToUpper();
        bUpdateFw.TextButton = AGResources.StringUpdatingFirmware.ToUpper();
        // The lambdas defer navigation until a button fires, so nothing is pushed during
        // construction.
        bConfiguration.callback = () => NavigationPushAsync<ConfigurationPage>();
        bSetWorkMode.callback = () => NavigationPushAsync<OperationModeSetPage>();
        bUpdateFw.callback = () => NavigationPushAsync<UpdateFwSelectorPage>();
	}

    internal override void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings)
    {
        base.Init(deviceBle, individualSensorSettings);

        // If no manager exists for the device, no connection updates reach this page and the
        // overlay keeps its current state.
        ManagerConnectEvent managerConnect = BluetoothService.GetManagerConnectEvent(deviceBle);
        if (managerConnect != null)
        {
            managerConnect.UpdateFormConfig += UpdateConfigForm;
        }
    }

    private void UpdateConfigForm(object sender, UpdateConnectEventArgs e)
    {
        // A lost connection shows the overlay with a text prompt until a connected update hides it
        // again.
        _isConnect = e.IsConnect;
        if (_isConnect)
        {
            vwLoading.IsVisible = false;
        }
        else
        {
            vwLoading.SetActivityIndicator(AGResources.StringConnectToPRINERA, TypeActivityIndicator.Text);
            vwLoading.IsVisible = true;
        }
    }

    public override void Dispose()
    {
        // The flag limits cleanup to the first call, so later calls do nothing and the handler is
        // removed only once.
        if (!_disposable)
        {
            _disposable = true;

            ClearChildPage();
            ManagerConnectEvent managerConnect = BluetoothService.GetManagerConnectEvent(_deviceBle);
            if (managerConnect != null)
            {
                // Removing the handler stops the manager's event from keeping a reference to this
                // page after disposal.
                managerConnect.UpdateFormConfig -= UpdateConfigForm;
            }
        }
    }
}
