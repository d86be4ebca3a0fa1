/*
 * A menu page whose three buttons each push the configuration, operation-mode or firmware-update
 * page, and which shows a loading overlay while the device reports it is disconnected. Init
 * attaches a handler to the device's connection-event manager and Dispose detaches it, so
 * connection updates only reach the page between those two calls.
 */
namespace BelleVan.Pages.CommonConfig;

using BelleVan.Resources.Strings;
using MauiLibrary;
using JalroLio;
using JalroLio.Devices;
using JalroLio.Events;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MenuSettingsMkwlPage : BaseContentPage
{
    public MenuSettingsMkwlPage()
	{
		InitializeComponent();
        bConfiguration.TextButton = AGResources.StringConfiguration.ToUpper();
        bSetWorkMode.TextButton = AGResources.StringOperationModeSet.ToUpper();
        bUpdateFw.TextButton = AGResources.StringUpdatingFirmware.ToUpper();
        bConfiguration.callback = () => NavigationPushAsync<ConfigurationPage>();
        bSetWorkMode.callback = () => NavigationPushAsync<OperationModeSetPage>();
        bUpdateFw.callback = () => NavigationPushAsync<UpdateFwSelectorPage>();
    }

    internal override void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings)
    {
        base.Init(deviceBle, individualSensorSettings);
        // The lookup may return null; then no handler is attached and the overlay stays as it is.
        var manager = BluetoothService.GetManagerConnectEvent(deviceBle);
        if (manager is not null)
        {
            manager.UpdateFormConfig += UpdateConfigForm;
        }
    }

    private void UpdateConfigForm(object sender, UpdateConnectEventArgs e)
    {
        _isConnect = e.IsConnect;
        if (_isConnect)
        {
            vwLoading.IsVisible = false;
        }
        else
        {
            // The prompt text is set before the overlay becomes visible, so it shows with that
            // text.
            vwLoading.SetActivityIndicator(AGResources.StringConnectToPRINERA);
            vwLoading.IsVisible = true;
        }
    }

    public override void Dispose()
    {
        // The flag turns repeated Dispose calls into no-ops, so cleanup and unsubscribing run
        // once.
        if (!_disposable)
        {
            _disposable = true;
            ClearChildPage();
            // The manager is looked up again for _deviceBle instead of being kept from Init; if it
            // is null, nothing is detached.
            var manager = BluetoothService.GetManagerConnectEvent(_deviceBle);
            if (manager is not null)
            {
                manager.UpdateFormConfig -= UpdateConfigForm;
            }
        }
    }
}
