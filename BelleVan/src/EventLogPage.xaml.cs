/*
 * Reads, shows and erases the event log stored on a Bluetooth sensor. Init gets a logs handler for
 * the device and subscribes to its connection and log events. The buttons send a count request or,
 * once confirmed, a clear request. UpdateLogsDevice handles each reply: a count reply starts block
 * reading, and further blocks are requested until the count is reached or a block comes back
 * empty. Tapping a row opens one detail popup at a time, and Dispose unsubscribes the event
 * handlers.
 */
using Acr.UserDialogs;
using BelleVan.Pages.PopupPages;
using BelleVan.Resources.Strings;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Views;
using MauiLibrary;
using JalroLio;
using JalroLio.ClassesSender;
using JalroLio.Devices;
using JalroLio.Events;
using JalroLio.InterfacesConnectHandler;
using NLog;
using PrineraConsts;
using System.Collections.ObjectModel;

namespace BelleVan;

public partial class EventLogPage : BaseContentPage
{
    /// <summary>
    /// Number of entries the sensor reported in its last count reply; block reading stops once the
    /// next start reaches it.
    /// </summary>
    private uint fullCount;

    public ObservableCollection<LogsDeviceItem> logList { get; set; }
    private DetailLogInfoPage _detailLogInfoPage;

    private ILogsDeviceConnectHandler? _logsDeviceConnectHandler;

    public EventLogPage()
	{
		InitializeComponent();
        // Reading starts with a count request; the reply arrives through UpdateLogsDevice, which
        // then asks for the entries themselves.
        buttonReadLog.callback = () => 
        {
            _logsDeviceConnectHandler?.ReadCountLogsDevice();
            vwLoading.SetActivityIndicator(AGResources.StringUpdate);
            vwLoading.IsVisible = true;
        };
        buttonClearLog.callback = () =>
        {
            // Clearing needs a confirmation; the request carries the sensor password and the
            // serial number cast to uint.
            ManagerUserDialogs.GetConfirmConfig(AGResources.StringAreYouSure, AGResources.StringYes, AGResources.StringNo, (IsClear) =>
            {
                if (IsClear)
                {
                    _logsDeviceConnectHandler?.ClearLogsDevice(_individualSensorSettings.password, (uint)_deviceBle.SerialNumberLLS);
                    vwLoading.SetActivityIndicator(AGResources.StringUpdate);
                    vwLoading.IsVisible = true;
                }
            });
        };
        logList = new ObservableCollection<LogsDeviceItem>();
        listView.BindingContext = this;
        buttonReadLog.TextButton = AGResources.StringReadLogFromSensor.ToUpper();
        buttonClearLog.TextButton = AGResources.StringDeleteLogFromSensor.ToUpper();
    }

    private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        // Clearing the selection lets the same row be tapped again.
        listView.SelectedItem = null;
        if (e.Item is LogsDeviceItem logs)
        {
            // Only one detail popup may be open at a time; the field is reset when the popup
            // closes, when ShowPopupAsync faults, or when construction throws.
            if (_detailLogInfoPage == null && e.Item != null)
            {
                try
                {
                    _detailLogInfoPage = new DetailLogInfoPage(logList, logs, _deviceBle);

                    _detailLogInfoPage.Closed += (_sender, _e) =>
                    {
                        _detailLogInfoPage = null;
                    };

                    // The continuation runs on the UI context, so the field reset and logging
                    // happen there; it acts only when the show faulted.
                    this.ShowPopupAsync(_detailLogInfoPage).ContinueWith(resPush =>
                    {
                        var ex = resPush?.Exception;
                        if (ex != null)
                        {
                            _detailLogInfoPage = null;
                            App.LoggingService.Error($"DetailLogInfoPage: {ex.Message}");
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
                catch (Exception ex)
                {
                    _detailLogInfoPage = null;
                    App.LoggingService.Error($"DetailLogInfoPage: {ex.Message}");
                }
            }
        }
    }

    internal override void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings)
    {
        base.Init(deviceBle, individualSensorSettings);
        _logsDeviceConnectHandler = BluetoothService.GetLogsDeviceConnectHandler(deviceBle);
        // Both events come from BluetoothService for this device; they are subscribed here and
        // removed in Dispose.
        var connectEvent = BluetoothService.GetManagerConnectEvent(deviceBle);
        if (connectEvent != null)
        {
            connectEvent.UpdateFormConfig += UpdateConfigForm;
            connectEvent.UpdateLogsDevice += UpdateLogsDevice;
        }
    }

    private void UpdateConfigForm(object sender, UpdateConnectEventArgs e)
    {
        // _isConnect gates UpdateLogsDevice: replies received while disconnected are ignored.
        _isConnect = e.IsConnect;
        if (_isConnect)
        {
            vwLoading.IsVisible = false;
        }
        else
        {
            vwLoading.SetActivityIndicator(AGResources.StringConnectToPRINERA);
            vwLoading.IsVisible = true;
        }
    }

    private void UpdateLogsDevice(object sender, UpdateLogsDeviceEventArgs e)
    {
        if (_isConnect)
        {
            var logsDevice = e.LogsDevice;
            if (logsDevice.eLoaderCmd == ELoaderCmd.lcOk)
            {
                if (logsDevice.TypeOperation == TypeOperationLogsDevice.ReadCountLogs)
                {
                    // A positive count starts block reading at entry 0 and empties the list; a
                    // zero count ends the operation with a no-logs notice.
                    if (logsDevice.countPoint > 0)
                    {
                        _logsDeviceConnectHandler?.ReadLogsDevice(0);
                        fullCount = logsDevice.countPoint;
                        logList.Clear();
                    }
                    else
                    {
                        fullCount = 0;
                        logList.Clear();
                        ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringNoLogs);
                        vwLoading.IsVisible = false;
                    }
                }
                else if (logsDevice.TypeOperation == TypeOperationLogsDevice.ReadBlockLogs)
                {
                    var listLogs = logsDevice.arrayLogsDeviceItem;
                    // Example: with fullCount 25, a block of 10 starting at 0 gives nextStart 10,
                    // so the next block is requested; a block of 5 starting at 20 gives 25, which
                    // is not below 25, so reading ends.
                    var nextStart = logsDevice.startPoint + (uint)listLogs.Length;
                    foreach (var item in listLogs)
                    {
                        // Firmware-info commands and the three listed codes get a readable label;
                        // any other command leaves strCommand untouched.
                        switch (item.command)
                        {
                            case (byte)TypeCmdOperationWithFw.InfoReleaseFw:
                            case (byte)TypeCmdOperationWithFw.InfoBetaFw:
                            case (byte)TypeCmdOperationWithFw.InfoAlfaFw:
                                item.strCommand = AGResources.StringUpdatingFirmware;
                                break;
                            case 242:
                                item.strCommand = AGResources.StringRemovingLogs;
                                break;
                            case 244:
                                item.strCommand = AGResources.StringChangingSettings;
                                break;
                            case 243:
                                item.strCommand = AGResources.StringChangingCalibrationTable;
                                break;
                        }
                        logList.Add(item);
                    }
                    // An empty batch ends the reading, even below fullCount: asking for the same
                    // start again would never end.
                    if (listLogs.Length > 0 && nextStart < fullCount)
                    {
                        _logsDeviceConnectHandler?.ReadLogsDevice(nextStart);
                    }
                    else
                    {
                        ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringLogsReadSuccessfully);
                        vwLoading.IsVisible = false;
                    }
                }
                else
                {
                    // Any other successful operation is treated as the reply to a clear request.
                    ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringLogsRemovedSuccessfully);
                    logList.Clear();
                    vwLoading.IsVisible = false;
                }
            }
            else
            {
                // A status other than lcOk hides the indicator, shows the status name and logs it
                // with modeReadWrite in hex.
                vwLoading.IsVisible = false;
                ManagerUserDialogs.UserDialogsInstanceAlert(logsDevice.eLoaderCmd.ToString(), AGResources.StringError);
                App.LoggingService.Error($"logsDevice.eLoaderCmd [{logsDevice.modeReadWrite:X}]: {logsDevice.eLoaderCmd.ToString()}");
            }
        }
    }

    public override void Dispose()
    {
        // The _disposable flag means only the first call unsubscribes.
        if (!_disposable)
        {
            _disposable = true;
            // The event source is looked up again for the same device, so the handlers added in
            // Init are the ones removed.
            var connectEvent = BluetoothService.GetManagerConnectEvent(_deviceBle);
            if (connectEvent != null)
            {
                connectEvent.UpdateFormConfig -= UpdateConfigForm;
                connectEvent.UpdateLogsDevice -= UpdateLogsDevice;
            }
        }
    }
}
