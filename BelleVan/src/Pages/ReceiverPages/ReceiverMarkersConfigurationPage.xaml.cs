/*
 * Shows and edits a receiver's marker settings: the marker working mode, the marker network
 * address, the output hold time and a link to the marker list. Init shows a loading overlay,
 * subscribes to the device's connection events and requests the configuration. The first connected
 * UpdateConfigForm fills the cells and asks for the receiver's full table count.
 * UpdateDeviceItemsTableInReceiver then reads the table block by block. Writing confirms, sends
 * the changed parameters and, on success, writes the marker list in pieces or clears it. After
 * that, ReadConfigAfterWrite runs.
 */
using System;
using System.Collections.Generic;
using JalroLio;
using JalroLio.Events;
using JalroLio.Devices;
using System.Diagnostics.CodeAnalysis;
using JalroLioPages;
using MauiLibrary;
using PrineraConsts;
using BelleVan.Resources.Strings;
using JalroLio.DevicesParam;
using JalroLio.ClassesSender;
using BelleVan.Classes;

namespace BelleVan.Pages.ReceiverPages;

public partial class ReceiverMarkersConfigurationPage : ReceiverBaseConfigurationPage
{
    /// <summary>
    /// Stays null until the first connected UpdateConfigForm supplies it, so writing and cell
    /// editing are refused before then.
    /// </summary>
    private DeviceReceiverParam? _deviceReceiverParam = null;

    /// <summary>
    /// After Init this holds the stored settings' MkwlItemsInReceiver list, and its Count is what
    /// the list cell displays.
    /// </summary>
    private List<MarkerItemInReceiver> _itemsInReceiver = new();
    /// <summary>
    /// Queue used while writing: it is refilled from _itemsInReceiver after a successful parameter
    /// write, and the block-write loop keeps going while it still holds items.
    /// </summary>
    private List<MarkerItemInReceiver> _witeItemsInReceiver = new();

    /// <summary>
    /// Each cell carries a caption, an initial display value, a parameter constant and a
    /// ConfigurationCellType that listView_ItemTapped switches on; UpdateValueCell returns the cell
    /// to keep, so the field is always reassigned from it.
    /// </summary>
    private ConfigurationCellItem _configurationCellMkwlSettings = new(AGResourcesTkrd.StringWorkWithMarkers, "-", TKRDConfigConst.PARAM_MKWL_SETTINGS, ConfigurationCellType.PARAM_RD_MKWL_SETTINGS);
    private ConfigurationCellItem _configurationCellAddressMarkers = new(AGResources.StringNetworkAddress, "0", TKRDConfigConst.PARAM_NET_ADDR_MKWL, ConfigurationCellType.PARAM_RD_NET_ADDR_MKWL);
    /// <summary>
    /// The list cell has no parameter (0) and an empty value until the item count is written into
    /// it.
    /// </summary>
    private ConfigurationCellItem _configurationCellList = new(string.Format("{0} {1}", AGResources.StringList, DeviceBaseParam.TypeDeviceFromPrefix(TypePrefixFw.MKWL)), string.Empty, 0, ConfigurationCellType.PARAM_RD_LIST_SENSORS);
    private ConfigurationCellItem _configurationCellTimeActiveState = new(AGResourcesTkrd.StringTimeActiveState, "0", TKRDConfigConst.PARAM_LOGIC_OUT_MKWL_DEF_FIX_DELAY, ConfigurationCellType.PARAM_RD_TIME_ACTIVE_STATE_MKWL);

    /// <summary>
    /// Builds the visible list as two header rows, each followed by its cells, and leaves
    /// _isConnect false so the first connect event loads the parameters.
    /// </summary>
    public ReceiverMarkersConfigurationPage() : base()
    {
        InitializeComponent();

        abWriteSettings.TextButton = AGResources.StringWriteSettings.ToUpper();

        // The write button asks for confirmation first, and only a "yes" answer writes.
        abWriteSettings.callback = () =>
        {
            ManagerUserDialogs.GetConfirmConfig(AGResources.StringAreYouSure, AGResources.StringYes, AGResources.StringNo,
            (bool isWrite) =>
            {
                if (isWrite)
                {
                    if (_deviceReceiverParam != null)
                    {
                        // GetToWrite receives the NeedUpdate flags collected by the edit pages and
                        // the stored password; the marker table is written later, from
                        // ResultWriteSettings.
                        BluetoothService.WriteParam(_deviceBle, _deviceReceiverParam.GetToWrite(true, _deviceReceiverParam.NeedUpdate, _individualSensorSettings.password));
                        vwLoading.SetActivityIndicator(AGResources.StringSavingParameters, TypeActivityIndicator.WriteSettings);
                        vwLoading.IsVisible = true;
                        // Loading stays visible until the write chain ends in a result handler.
                        UpdateChildPageLoading(true);
                    }
                    else
                    {
                        // Shown when the button is pressed before any configuration has been
                        // received.
                        ManagerUserDialogs.UserDialogsInstanceAlert("_deviceReceiverParam null", AGResources.StringError);
                    }
                }
            });
        };

        // The single-argument constructor makes a section header row.
        listConfigurationCellItem.Add(new ConfigurationCellItem(AGResources.StringGeneralSettings.ToUpper()));
        listConfigurationCellItem.Add(_configurationCellMkwlSettings);
        listConfigurationCellItem.Add(_configurationCellList);
        listConfigurationCellItem.Add(_configurationCellAddressMarkers);

        listConfigurationCellItem.Add(new ConfigurationCellItem(AGResourcesTkrd.StringOutputSettings.ToUpper()));
        listConfigurationCellItem.Add(_configurationCellTimeActiveState);


        // The list binds to this page, which exposes listConfigurationCellItem.
        listView.BindingContext = this;

        this.Title = string.Format("{0} {1}", AGResourcesTkrd.StringDeviceSettingsFor, DeviceBaseParam.TypeDeviceFromPrefix(TypePrefixFw.MKWL));

        _isConnect = false;
    }

    protected override void OnAppearing()
    {
        // On return from the marker list page, the count cell is refreshed, because that page can
        // change the stored items.
        if (_childPage != null)
        {
            _configurationCellList = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, _configurationCellList, _itemsInReceiver.Count.ToString());
        }
        base.OnAppearing();
    }

    internal override void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings)
    {
        base.Init(deviceBle, individualSensorSettings);

        // Loading stays up until UpdateConfigForm and the table read finish.
        vwLoading.SetActivityIndicator(AGResources.StringUpdate, TypeActivityIndicator.WriteSettings);
        vwLoading.IsVisible = true;
        UpdateChildPageLoading(true);

        // The "all" handler reads the count and blocks of the full receiver table; the marker
        // handler writes or clears the marker table.
        _receiverAllConnectHandler = BluetoothService.GetReceiverTablesAllConnectHandler(deviceBle);
        _receiverConnectHandler = BluetoothService.GetReceiverTablesMkwlConnectHandler(deviceBle);

        _itemsInReceiver = _individualSensorSettings.MkwlItemsInReceiver;

        // Shows the locally stored marker count before anything is read from the device.
        _configurationCellList = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, _configurationCellList, _itemsInReceiver.Count.ToString());

        // Dispose removes these same four handlers; without that, events would keep reaching a
        // discarded page.
        var managerConnectEvent = BluetoothService.GetManagerConnectEvent(deviceBle);
        if (managerConnectEvent != null)
        {
            managerConnectEvent.ErrorPasswordConfig += ErrorPasswordConfig;

            managerConnectEvent.ResultWriteConfig += ResultWriteSettings;
            managerConnectEvent.UpdateFormConfig += UpdateConfigForm;

            managerConnectEvent.UpdateDeviceItemsTableInReceiver += UpdateDeviceItemsTableInReceiver;
        }

        // The reply arrives as UpdateFormConfig and is handled in UpdateConfigForm.
        BluetoothService.ReadConfig(deviceBle);
    }

    public override void Dispose()
    {
        // The flag makes a second Dispose call do nothing, so handlers are not removed twice.
        if (!_disposable)
        {
            _disposable = true;

            ClearChildPage();

            var managerConnectEvent = BluetoothService.GetManagerConnectEvent(_deviceBle);
            if (managerConnectEvent != null)
            {
                managerConnectEvent.ErrorPasswordConfig -= ErrorPasswordConfig;

                managerConnectEvent.ResultWriteConfig -= ResultWriteSettings;
                managerConnectEvent.UpdateFormConfig -= UpdateConfigForm;

                managerConnectEvent.UpdateDeviceItemsTableInReceiver -= UpdateDeviceItemsTableInReceiver;
            }
        }
    }

    //------ManagerConnectEvent------

    private void ErrorPasswordConfig(object? sender, ResultWriteEventArgs e)
    {
        // Acts only on a failed password while connected; it hides loading and alerts.
        if (_isConnect && !e.IsSuccess)
        {
            vwLoading.IsVisible = false;
            UpdateChildPageLoading(false);

            ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringInvalidPassword, AGResources.StringError);
        }
    }
    /// <summary>
    /// Continues the write chain once the parameter write has been answered.
    /// </summary>
    private void ResultWriteSettings(object? sender, ResultWriteEventArgs e)
    {
        if (_isConnect)
        {
            if (e.IsSuccess)
            {
                // A non-empty list is copied into the write queue and its first piece is sent; an
                // empty list clears the receiver table instead. Either reply comes back through
                // UpdateDeviceItemsTableInReceiver.
                if (_itemsInReceiver.Count > 0)
                {
                    _witeItemsInReceiver.Clear();
                    _witeItemsInReceiver.AddRange(_itemsInReceiver);

                    _receiverConnectHandler?.WritePointTableReceiver(GetPieceToWrite(_witeItemsInReceiver));
                }
                else
                {
                    _witeItemsInReceiver.Clear();

                    _receiverConnectHandler?.WriteClearTableReceiver();
                }
            }
            else
            {
                // On failure, the chain stops here: the user is alerted and loading is hidden.
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringAnErrorOccuredWhenSavingSettings, AGResources.StringSavingParameters);

                vwLoading.IsVisible = false;
                UpdateChildPageLoading(false);
            }
        }
    }

    /// <summary>
    /// Handles connection changes and the configuration delivered on connect.
    /// </summary>
    private void UpdateConfigForm(object? sender, UpdateConnectEventArgs e)
    {
        // Passes the connection state to an open edit page.
        _childEditPage?.UpdateConnect(e.IsConnect);

        if (e.IsConnect)
        {
            // Later connect events while already connected only hide loading, so parameters edited
            // on the page are not replaced by a fresh copy.
            if (_isConnect)
            {

                vwLoading.IsVisible = false;
                UpdateChildPageLoading(false);

                return;
            }
            else
            {
                _isConnect = true;

                // If the delivered parameters are not a DeviceReceiverParam, the cast yields null
                // and the cells keep their old values.
                _deviceReceiverParam = e.DeviceBaseParam as DeviceReceiverParam;

                if (_deviceReceiverParam != null)
                {
                    _configurationCellAddressMarkers = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, _configurationCellAddressMarkers, _deviceReceiverParam.AddressMarkers.ToString());
                    // The mode is shown by finding the ArrayModeMkwlSettings entry whose tag
                    // equals the numeric MkwlSettings value.
                    _configurationCellMkwlSettings = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, _configurationCellMkwlSettings, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayModeMkwlSettings, (int)_deviceReceiverParam.MkwlSettings));

                    _configurationCellTimeActiveState = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, _configurationCellTimeActiveState, _deviceReceiverParam.MkwlDefFixDelayLogicOut.ToString());
                }

                // Starts the table read, which ends in UpdateDeviceItemsTableInReceiver; loading
                // is only relabelled here, not hidden.
                _receiverAllConnectHandler?.ReadCountTableReceiver();

                vwLoading.SetActivityIndicator(AGResources.StringUpdate, TypeActivityIndicator.WriteSettings);
            }
        }
        else
        {
            // Clearing the flag makes the next connect reload the parameters and re-read the
            // table.
            _isConnect = false;

            vwLoading.IsVisible = true;
            UpdateChildPageLoading(true);

            vwLoading.SetActivityIndicator(AGResources.StringConnectToPRINERA, TypeActivityIndicator.WriteSettings);
        }
    }

    /// <summary>
    /// Drives both the paged table read and the paged marker write, branching on the operation each
    /// reply reports.
    /// </summary>
    private void UpdateDeviceItemsTableInReceiver(object? sender, UpdateDeviceItemsTableInReceiverEventArgs e)
    {
        var deviceItemsTableInReceiver = e.DeviceItemsTableInReceiver;

        if (deviceItemsTableInReceiver != null)
        {
            // Any other loader result hides loading and shows the result's name as an error.
            if (deviceItemsTableInReceiver.eLoaderCmd == ELoaderCmd.lcOk)
            {
                if (deviceItemsTableInReceiver.TypeOperation == TypeOperationReceiverTable.ReadCountAllPoints)
                {
                    _listAllDevices.Clear();
                    // For example, with 25 points and blocks of 10, reads start at offsets 0, 10
                    // and 20; after the third block 25 is not below 25, so loading is hidden.
                    _totalCount = deviceItemsTableInReceiver.CountPoints;

                    App.LoggingService.Info($"ReceiverMarkersConfigurationPage ReadCountAllPoints {_deviceBle.NameLLS}: MKWL-{_totalCount:d}");

                    if (_totalCount > 0)
                    {
                        // Reading starts from offset 0 because the list was just cleared.
                        ReadAllPointTableReceiver(_listAllDevices.Count);
                    }
                    else
                    {
                        vwLoading.IsVisible = false;
                        UpdateChildPageLoading(false);
                    }
                }
                else if (deviceItemsTableInReceiver.TypeOperation == TypeOperationReceiverTable.ReadAllBlockPoints)
                {
                    var arrayRead = deviceItemsTableInReceiver.Points;
                    // An empty block stops the loop; otherwise the same offset would be requested
                    // again without end.
                    if (arrayRead != null && arrayRead.Length > 0)
                    {
                        for (int i = 0; i < arrayRead.Length; i++)
                        {
                            // Each entry is cast with as and added whatever the cast gives, so
                            // every returned entry counts toward _totalCount.
                            var deviceItem = arrayRead[i] as DeviceItemInReceiver;
                            _listAllDevices.Add(deviceItem);
                        }

                        int currentCountAllDevices = _listAllDevices.Count;
                        if (currentCountAllDevices < _totalCount)
                        {
                            ReadAllPointTableReceiver(currentCountAllDevices);
                        }
                        else
                        {
                            vwLoading.IsVisible = false;
                            UpdateChildPageLoading(false);
                        }
                    }
                    else
                    {
                        vwLoading.IsVisible = false;
                        UpdateChildPageLoading(false);
                    }
                }
                else if (deviceItemsTableInReceiver.TypeOperation == TypeOperationReceiverTable.WriteClearPoints)
                {
                    // After the table has been cleared, the configuration is read again.
                    ReadConfigAfterWrite();
                }
                else if (deviceItemsTableInReceiver.TypeOperation == TypeOperationReceiverTable.WriteBlockPoints)
                {
                    // Each acknowledged block sends the next piece while the queue still has
                    // items, and then the configuration is read again.
                    if (_witeItemsInReceiver.Count > 0)
                    {
                        _receiverConnectHandler?.WritePointTableReceiver(GetPieceToWrite(_witeItemsInReceiver));
                    }
                    else
                    {
                        ReadConfigAfterWrite();
                    }
                }
                else
                {
                    // Any other operation type simply ends loading.
                    vwLoading.IsVisible = false;
                    UpdateChildPageLoading(false);
                }
            }
            else
            {
                vwLoading.IsVisible = false;
                UpdateChildPageLoading(false);

                // The enum name of the loader result is used as the error text.
                string strErr = deviceItemsTableInReceiver.eLoaderCmd.ToString();

                App.LoggingService.Error($"ReceiverMarkersConfigurationPage UpdateDeviceItemsTableInReceiver: {strErr}");

                ManagerUserDialogs.UserDialogsInstanceAlert(strErr, AGResources.StringError);
            }
        }
        else
        {
            vwLoading.IsVisible = false;
            UpdateChildPageLoading(false);

            // A reply without table data ends loading and alerts.
            ManagerUserDialogs.UserDialogsInstanceAlert("null", AGResources.StringError);
        }
    }

    /// <summary>
    /// Opens the editor or child page for a tapped cell, one at a time.
    /// </summary>
    private void listView_ItemTapped(object? sender, ItemTappedEventArgs e)
    {
        // Clearing the selection lets the same row be tapped again.
        listView.SelectedItem = null;

        // Nothing opens while another child or edit page is already set.
        if (_childEditPage == null && _childPage == null)
        {
            if (_deviceReceiverParam != null)
            {
                if (e.Item is ConfigurationCellItem configurationCell)
                {
                    Microsoft.Maui.Graphics.Color textPlaceholderColor = (Microsoft.Maui.Graphics.Color)Application.Current!.Resources["TextPlaceholderColor"];

                    EditStepperPage? editStepperPage = null;
                    EditCheckListPage? editCheckListPage = null;

                    EditEntryPage? editEntryPage = null;
                    string[]? arrayInfo = null;

                    switch (configurationCell.configurationCellType)
                    {
                        case ConfigurationCellType.PARAM_RD_NET_ADDR_MKWL:
                            editStepperPage = new();

                            arrayInfo = [AGResourcesTkrd.StringAddressMarkersInfoLine0, AGResourcesTkrd.StringAddressMarkersInfoLine1];

                            // The network address is limited to AdressMin through AdressMax by the stepper.
                            editStepperPage.Init(_deviceReceiverParam.AddressMarkers, configurationCell.NameCell,
                                PRINERAConfigConst.AdressMin, PRINERAConfigConst.AdressMax, arrayInfo, true);

                            // The stepper accepts a value only when the validator returns true.
                            // Item1 of GetAddress485's result decides this, given the loaded
                            // devices list and the receiver's markers address. A rejected value
                            // leaves the parameter unchanged.
                            editStepperPage.changeStepperItemWithValidate = (int newTag) =>
                            {
                                var resultValidate = PrineraUtility.GetAddress485(_individualSensorSettings, true, _listAllDevices,
                                    TypePrefixFw.MKWL, new FilterAddressParam((byte)newTag), new FilterAddressParam(_individualSensorSettings.ReceiverAddressMarkers), false, false);

                                if (resultValidate.Item1)
                                {
                                    // Recording the cell's bUpdate flag puts this parameter into
                                    // the next GetToWrite.
                                    _deviceReceiverParam.NeedUpdateAdd(configurationCell.bUpdate);
                                    _deviceReceiverParam.AddressMarkers = (byte)newTag;

                                    _configurationCellAddressMarkers = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, _deviceReceiverParam.AddressMarkers.ToString());

                                    return true;
                                }

                                return false;
                            };

                            break;

                        case ConfigurationCellType.PARAM_RD_LIST_SENSORS:
                            // The list page is a plain child page, not an edit page; OnAppearing
                            // refreshes the count when it closes.
                            var receiverListOfMarkersPage = new ReceiverListOfMarkersPage();
                            receiverListOfMarkersPage.Init(_deviceBle, _individualSensorSettings);
                            _childPage = receiverListOfMarkersPage;
                            break;

                        case ConfigurationCellType.PARAM_RD_MKWL_SETTINGS:
                            editCheckListPage = new();
                            editCheckListPage.Init(PRINERAStringConst.ArrayModeMkwlSettings, (int)_deviceReceiverParam.MkwlSettings, configurationCell.NameCell, AGResourcesTkrd.StringWorkWithMarkersInfo);
                            editCheckListPage.changeCheckItem = (nameCheck) =>
                            {
                                _deviceReceiverParam.NeedUpdateAdd(configurationCell.bUpdate);

                                // The chosen entry's tag is narrowed to a byte and then cast to
                                // the mode enum.
                                _deviceReceiverParam.MkwlSettings = (ModeWorkReceiverWithMarkers)((byte)nameCheck.Tag);

                                _configurationCellMkwlSettings = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);
                            };
                            break;

                        case ConfigurationCellType.PARAM_RD_TIME_ACTIVE_STATE_MKWL:
                            // The hold time can be edited only in the "any marker" (All) mode; in other
                            // modes only an alert is shown.
                            if (_deviceReceiverParam.MkwlSettings == ModeWorkReceiverWithMarkers.All)
                            {
                                editEntryPage = new();
                                editEntryPage.changeEntryItem = (string newTag) =>
                                {
                                    if (ushort.TryParse(newTag, out ushort actionCode))
                                    {
                                        // Allowed values run from 0 to 600. For example, "600" is
                                        // accepted; "601" returns false; "-1" and "abc" fail
                                        // ushort.TryParse.
                                        if (0 <= actionCode && actionCode <= 600)
                                        {
                                            _deviceReceiverParam.NeedUpdateAdd(configurationCell.bUpdate);

                                            _deviceReceiverParam.MkwlDefFixDelayLogicOut = actionCode;

                                            _configurationCellTimeActiveState = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, actionCode.ToString());

                                            return true;
                                        }

                                        return false;
                                    }
                                    return false;
                                };

                                arrayInfo = [AGResourcesTkrd.StringTimeActiveStateAnyDesc, AGResourcesTkrd.StringTimeActiveStateDescLine0, AGResourcesTkrd.StringTimeActiveStateDescLine1];

                                // A numeric keyboard is used, and the current hold time prefills
                                // the entry.
                                editEntryPage.Init(_deviceReceiverParam.MkwlDefFixDelayLogicOut.ToString(), Keyboard.Numeric, textPlaceholderColor,
                                    string.Empty, configurationCell.NameCell, null, string.Empty, arrayInfo);
                            }
                            else
                            {
                                // In other modes only this alert appears, and no editor opens.
                                ManagerUserDialogs.UserDialogsInstanceAlert(AGResourcesTkrd.StringTimeActiveStateForAnyAlert);
                            }
                            break;

                        default:
                            break;
                    }

                    // At most one editor is created per tap, and it becomes the current edit page.
                    if (editStepperPage != null)
                    {
                        _childEditPage = editStepperPage;
                    }
                    else if (editCheckListPage != null)
                    {
                        _childEditPage = editCheckListPage;
                    }
                    else if (editEntryPage != null)
                    {
                        _childEditPage = editEntryPage;
                    }
                }
            }

            // An edit page is pushed before a child page; an unknown cell type pushes nothing.
            if (_childEditPage != null)
            {
                NavigationPushAsync(_childEditPage);
            }
            else if (_childPage != null)
            {
                NavigationPushAsync(_childPage);
            }
        }
    }
}
