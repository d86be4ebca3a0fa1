/*
 * Builds a settings menu whose six buttons each open a different page, and shows or hides a
 * loading overlay as the device's connection state changes. Init must run after construction to
 * subscribe UpdateConfigForm to the device's connection event. Dispose removes that subscription
 * only on its first call.
 */
using MauiLibrary;
using JalroLio.Devices;
using JalroLio;
using BelleVan.Resources.Strings;
using JalroLio.Events;
using System;
using Newtonsoft.Json;
using Microsoft.Maui.Controls;
using BelleVan.Pages.TareTable;
using Plugin.Maui.Audio;

namespace BelleVan.Pages.CommonConfig;

public partial class MenuSettingsLswlPage : BaseContentPage
{
     public MenuSettingsLswlPage()
    {
        InitializeComponent();

        // Captions are upper-cased here, whatever the casing of the resource strings.
        bConfiguration.TextButton = AGResources.StringConfiguration.ToUpper();
        bManualCalibration.TextButton = AGResources.StringOnlyCalibration.ToUpper();
        bEventLog.TextButton = AGResources.StringEventLog.ToUpper();
        bObjectCard.TextButton = AGResources.StringAssetCard.ToUpper();
        bSetWorkMode.TextButton = AGResources.StringOperationModeSet.ToUpper();
        bUpdateFw.TextButton = AGResources.StringUpdatingFirmware.ToUpper();

        bConfiguration.callback = () => NavigationPushAsync<ConfigurationPage>();
        bEventLog.callback = () => NavigationPushAsync<EventLogPage>();
        bManualCalibration.callback = () => NavigationPushAsync<ManualCalibrationPage>();
        bUpdateFw.callback = () => NavigationPushAsync<UpdateFwSelectorPage>();
        bObjectCard.callback = () => NavigationPushAsync<ObjectCardPage>();
        bSetWorkMode.callback = () => NavigationPushAsync<OperationModeSetPage>();
    }

    internal override void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings)
    {
        base.Init(deviceBle, individualSensorSettings);
        ManagerConnectEvent connectEvent = BluetoothService.GetManagerConnectEvent(deviceBle);
        // If the device has no connect event, no handler is attached and the overlay never changes
        // from its initial state.
        if (connectEvent != null)
        {
            connectEvent.UpdateFormConfig += UpdateConfigForm;
        }
    }

    void UpdateConfigForm(object sender, UpdateConnectEventArgs e)
    {
        _isConnect = e.IsConnect;
        if (_isConnect)
        {
            vwLoading.IsVisible = false;
        }
        else
        {
            // While disconnected, the overlay shows a connecting message and stays visible until a
            // later event reports IsConnect true.
            vwLoading.SetActivityIndicator(AGResources.StringConnectToPRINERA);
            vwLoading.IsVisible = true;
        }
    }

    public override void Dispose()
    {
        if (!_disposable)
        {
            // Setting the flag first turns repeated Dispose calls into no-ops.
            _disposable = true;
            ClearChildPage();
            // The handler is only detached if this lookup returns the same event object that Init
            // subscribed to.
            ManagerConnectEvent connectEvent = BluetoothService.GetManagerConnectEvent(_deviceBle);
            if (connectEvent != null)
            {
                connectEvent.UpdateFormConfig -= UpdateConfigForm;
            }
        }
    }
}
