/*
 * Offers two firmware-update choices for a device and shows a loading overlay while its connection
 * is down. Both buttons push the same UpdateFwPage with the device and sensor settings held by the
 * base page, plus a flag that is true for the server source and false for the local one. Init
 * subscribes to the device's connection events and Dispose unsubscribes them.
 */
using BelleVan.Resources.Strings;
using MauiLibrary;
using JalroLio;
using JalroLio.Devices;
using JalroLio.Events;

namespace BelleVan;

public partial class UpdateFwSelectorPage : BaseContentPage
{
    public UpdateFwSelectorPage()
    {
        InitializeComponent();

        bUpdateFwFromServer.TextButton = AGResources.StringUpdateFwFromServer.ToUpper();
        // The handlers read _deviceBle and _individualSensorSettings only when clicked, so they
        // pass whatever Init stored.
        bUpdateFwFromServer.callback = () =>
        {
            NavigationPushAsync<UpdateFwPage>(sender => sender.Init(_deviceBle, _individualSensorSettings, true));
        };

        bUpdateFwFromLocal.TextButton = AGResources.StringUpdateFwFromLocal.ToUpper();
        bUpdateFwFromLocal.callback = () =>
        {
            NavigationPushAsync<UpdateFwPage>(sender => sender.Init(_deviceBle, _individualSensorSettings, false));
        };
    }

    internal override void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings)
    {
        base.Init(deviceBle, individualSensorSettings);
        ManagerConnectEvent _ble = BluetoothService.GetManagerConnectEvent(deviceBle);
        // With no connection manager for the device, nothing is subscribed and the overlay never
        // changes.
        if (_ble != null)
        {
            _ble.UpdateFormConfig += UpdateConfigForm;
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
            vwLoading.SetActivityIndicator(AGResources.StringConnectToPRINERA, TypeActivityIndicator.CLASSIC);
            vwLoading.IsVisible = true;
        }
    }

    public override void Dispose()
    {
        if (!_disposable)
        {
            // Setting the flag first makes any later Dispose call do nothing.
            _disposable = true;
            ClearChildPage();
            ManagerConnectEvent connectEvent = BluetoothService.GetManagerConnectEvent(_deviceBle);
            if (connectEvent != null)
            {
                connectEvent.UpdateFormConfig -= UpdateConfigForm;
            }
        }
    }
}
