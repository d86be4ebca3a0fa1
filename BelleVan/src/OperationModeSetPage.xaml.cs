/*
 * Lets the user choose between the sensor's work mode and its off (storage) mode, then writes only
 * that mode to the device over Bluetooth once the user confirms. Init subscribes to the device's
 * connect-event manager, and Dispose unsubscribes the same two handlers. One handler tracks the
 * connection state and the other receives the write result. A loading overlay covers the page
 * while the device is disconnected or a write is pending. A successful write returns the user to
 * the root page.
 */
using BelleVan.Resources.Strings;

using MauiLibrary;

using JalroLio;
using JalroLio.Devices;
using JalroLio.DevicesParam;
using JalroLio.Events;

using PrineraConsts;

namespace BelleVan
{
    public partial class OperationModeSetPage : BaseContentPage
    {
        /// <summary>
        /// Work mode until a tap selects the other radio button; read by the button callback and by
        /// WriteSettings.
        /// </summary>
        private StatusWirelessSensor _statusWirelessSensor = StatusWirelessSensor.DstWork;
        DeviceLlsParam _deviceLlsParam = new DeviceLlsParam();

        public OperationModeSetPage()
        {
            InitializeComponent();

            abWriteSettings.TextButton = AGResources.StringWriteSettings.ToUpper();
            // The two branches differ only in the confirmation message; in both, WriteSettings
            // runs only when the user presses OK.
            abWriteSettings.callback = () =>
            {
                if (_statusWirelessSensor == StatusWirelessSensor.DstWork)
                {
                    ManagerUserDialogs.GetConfirmConfig(AGResources.StringPutSensorOperationMode, AGResources.StringAfterClickingOk, AGResources.StringOK, AGResources.StringCancel, (isOk) =>
                    {
                        if (isOk)
                        {
                            WriteSettings();
                        }
                    });
                }
                else if (_statusWirelessSensor == StatusWirelessSensor.DstOff)
                {
                    ManagerUserDialogs.GetConfirmConfig(AGResources.StringPutSensorStorageMode, AGResources.StringAfterClickingOk, AGResources.StringOK, AGResources.StringCancel, (isOk) =>
                    {
                        if (isOk)
                        {
                            WriteSettings();
                        }
                    });
                }

            };
        }

        internal override void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings)
        {
            base.Init(deviceBle, individualSensorSettings);

            // If no manager exists for this device, neither handler is attached, so this page
            // never receives write results or connection changes.
            ManagerConnectEvent? managerConnectEvent = BluetoothService.GetManagerConnectEvent(deviceBle);

            if (managerConnectEvent != null)
            {
                managerConnectEvent.ResultWriteConfig += ResultWriteSettings;
                managerConnectEvent.UpdateFormConfig += UpdateConfigForm;
            }
        }

        private void ResultWriteSettings(object? sender, ResultWriteEventArgs e)
        {
            // Results that arrive while disconnected are ignored and the overlay stays up, so the
            // stale reply is never shown.
            if (_isConnect)
            {
                if (e.IsSuccess)
                {
                     Navigation.PopToRootAsync();
                }
                else
                {
                    ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringAnErrorOccuredWhenSavingSettings, AGResources.StringSavingParameters);
                }

                // Hidden after either outcome, so a failed write leaves the page usable for
                // another attempt.
                vwLoading.IsVisible = false;
            }
        }

        private void UpdateConfigForm(object? sender, UpdateConnectEventArgs e)
        {
            // Stored for ResultWriteSettings, which checks it before handling a write result.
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

        private void WriteSettings()
        {
            _deviceLlsParam.StateAirSensor = _statusWirelessSensor;
            // Writes only the air mode, guarded by the sensor password.
            BluetoothService.WriteParam(_deviceBle, DeviceBaseParam.OnlyWriteMode(_individualSensorSettings.password, _statusWirelessSensor));
            // Stays visible until ResultWriteSettings reports the outcome.
            vwLoading.SetActivityIndicator(AGResources.StringSavingParameters,TypeActivityIndicator.CLASSIC);
            vwLoading.IsVisible = true;
        }

        public override void Dispose()
        {
            // The flag makes repeated Dispose calls do nothing, so the handlers are removed only
            // once.
            if (!_disposable)
            {
                _disposable = true;

                ClearChildPage();

                ManagerConnectEvent? managerConnectEvent = BluetoothService.GetManagerConnectEvent(_deviceBle);

                if (managerConnectEvent != null)
                {
                    // Without these removals the manager would keep calling into this disposed
                    // page.
                    managerConnectEvent.ResultWriteConfig -= ResultWriteSettings;
                    managerConnectEvent.UpdateFormConfig -= UpdateConfigForm;
                }
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
        {
            // The tap comes from a Frame inside a radio button; any other sender or parent leaves
            // the selection unchanged.
            RadioButton? radioButton = (sender as Frame)?.Parent as RadioButton;

            if (radioButton != null)
            {
                radioButton.IsChecked = true;

                // Any radio button other than rbWorkMode selects off mode.
                if (radioButton == rbWorkMode)
                {
                    _statusWirelessSensor = StatusWirelessSensor.DstWork;
                }
                else
                {
                    _statusWirelessSensor = StatusWirelessSensor.DstOff;
                }
            }
        }
    }
}
