/*
 * Presents a settings menu of five buttons whose labels are upper-cased resource strings and whose
 * callbacks push a subpage. Auto calibration and event log navigation depend on the sensor
 * settings, and show an alert instead when their check fails. Init subscribes to the device's
 * connection events so that a loading overlay appears while disconnected. Dispose removes that
 * subscription, and only on its first call.
 */
using BelleVan.Pages.TareTable;

using MauiLibrary;

using JalroLio;
using JalroLio.Devices;
using JalroLio.Events;

using PrineraConsts;

using Plugin.BLE.Abstractions.Extensions;

using BelleVan.Resources.Strings;

namespace BelleVan.Pages.CommonConfig;

public partial class MenuSettingsPage : BaseContentPage
{
    public MenuSettingsPage()
    {
        InitializeComponent();

        bConfiguration.TextButton = AGResources.StringConfiguration.ToUpper();
        bAutoCalibration.TextButton = AGResources.StringAutoCalibration.ToUpper();
        bManualCalibration.TextButton = AGResources.StringManualCalibration.ToUpper();
        bEventLog.TextButton = AGResources.StringEventLog.ToUpper();
        bObjectCard.TextButton = AGResources.StringAssetCard.ToUpper();

        bConfiguration.callback = new Action(() =>
        {
            NavigationPushAsync<ConfigurationPage>();
        });

        bAutoCalibration.callback = new Action(() =>
        {
            // Navigation happens only when outFreqMode equals 3; any other value shows an alert
            // instead. The value is read when the button is pressed, not when the page is built.
            if (_individualSensorSettings.outFreqMode == 3)
                NavigationPushAsync<AutoCalibrationPage>();
            else
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringSwitchFrequencyOutputToAutoCalibrationMode);
        });

        bEventLog.callback = new Action(() =>
        {
            // The event log needs PRINERA firmware 152 or later, or any AGLS firmware;
            // otherwise an error alert is shown instead of navigating.
            if ((_individualSensorSettings.CheckFW(TypePrefixFw.PRINERA, 152)) ||
                (_individualSensorSettings.CheckFW(TypePrefixFw.AGLS)))
            {
                NavigationPushAsync<EventLogPage>();
            }
            else
            {
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringNotSupportedCurrentFirmware, AGResources.StringError);
            }
        });

        bManualCalibration.callback = new Action(() =>
        {
            NavigationPushAsync<ManualCalibrationPage>();
        });

        bObjectCard.callback = new Action(() =>
        {
            NavigationPushAsync<ObjectCardPage>();
        });
    }
    internal override void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings)
    {
        base.Init(deviceBle, individualSensorSettings);

        // When no manager is returned, nothing is subscribed, so the loading overlay is never
        // toggled for this page.
        var managerConnectEvent = BluetoothService.GetManagerConnectEvent(deviceBle);
        if (managerConnectEvent != null)
            managerConnectEvent.UpdateFormConfig += UpdateConfigForm;

    }

    private void UpdateConfigForm(object? sender, UpdateConnectEventArgs e)
    {
        // The connection state is cached in _isConnect; while disconnected, the overlay covers the
        // page until a connected event hides it.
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
        // _disposable is set before cleanup, so a repeated Dispose call neither clears child pages
        // nor unsubscribes a second time.
        if  (!_disposable)
        {
            _disposable = true;
            ClearChildPage();
            // Removing the same handler that Init added stops the manager from calling into this
            // page after disposal.
            var managerConnectEvent = BluetoothService.GetManagerConnectEvent(_deviceBle);
            if (managerConnectEvent != null)
                managerConnectEvent.UpdateFormConfig -= UpdateConfigForm;

        }

    }

}
