/*
 * Manages the list of sensors stored in a receiver's individual sensor settings, showing them in a
 * list view and letting the user add, edit and remove them. Init must be called first: it picks
 * the LSWL or AMWL list inside the settings object and copies its entries into listDevices.
 * Sensors are added three ways: by typing a serial number, by picking visible BLE devices on a
 * child page, or through a list-actions child page. OnAppearing reads the child page's result when
 * control comes back. Tapping a sensor opens a sub page for its address count, network address and
 * PIN. Every change is checked with PrineraUtility.GetAddress485 where addresses are involved,
 * then saved with SettingsClass.SaveIndividualSensorSettings.
 */
using System.Collections.Generic;
using Acr.UserDialogs;
using BelleVan.Classes;
using BelleVan.Resources.Strings;
using MauiLibrary;
using JalroLio;
using JalroLio.Devices;
using JalroLioPages;
using PrineraConsts;

namespace BelleVan.Pages.ReceiverPages;

public partial class ReceiverListOfSensorsPage : ReceiverListOfBasePage
{
    /// <summary>
    /// Sensors of the selected type. After Init this is the same list object held by the settings,
    /// so adding to it or removing from it changes what gets saved.
    /// </summary>
    private List<DeviceItemInReceiver> _itemsInReceiver = [];

    /// <summary>
    /// List of all devices, passed to every GetAddress485 call so that addresses are checked
    /// against it.
    /// </summary>
    private List<DeviceItemInReceiver> _listAllDevices;

    /// <summary>
    /// Cell for the number of addresses a sensor uses (1 or 2). It is rebuilt from the tapped
    /// sensor each time its settings sub page opens.
    /// </summary>
    private ConfigurationCellItem _configurationCellCountAddr = new(AGResourcesTkrd.StringNumberOfAddresses,
        "1", 0, ConfigurationCellType.PARAM_RD_COUNT_ADDR_SENSOR);

    /// <summary>
    /// Cell for the sensor's network address, rebuilt on every tap and replaced again whenever the
    /// address or address count changes.
    /// </summary>
    private ConfigurationCellItem _configurationCellAddr = new(AGResources.StringNetworkAddress, "0",
        0, ConfigurationCellType.PARAM_ADDRESS_LLS);

    /// <summary>
    /// Cell for the sensor's PIN. It shows "----" when the stored PIN is empty.
    /// </summary>
    private ConfigurationCellItem _configurationCellPin = new(AGResources.StringPIN, "0",
        0, ConfigurationCellType.PARAM_PIN_BT_PIN);


    /// <summary>
    /// Wires the action buttons. Each add path first checks the table limit and shows the
    /// max-elements alert if the table is full.
    /// </summary>
    public ReceiverListOfSensorsPage()
    {
        InitializeComponent();
        listViewDevices.BindingContext = this;

        // Opens the visible-devices page. The serial numbers chosen there are added in OnAppearing
        // when this page reappears.
        abAddByBle.callback = () =>
        {
            if (CheckMaxCountInTable())
            {
                NavigationPushAsync<ReceiverListOfVisibleDevicesPage>(sender =>
                {
                    sender.Init(_deviceBle, _individualSensorSettings, _typeAddSensor);
                });
            }
            else
            {
                ManagerUserDialogs.UserDialogsInstanceAlert(
                    string.Format(AGResourcesTkrd.StringMaxElementsInReceiver, _maxCountInTable));
            }
        };

        // Prompts for an 8-digit numeric serial and adds it only if the type prefix derived from
        // the serial matches the sensor type this page was opened for. Cancelling the prompt does
        // nothing.
        abAddRow.callback = () =>
        {
            if (CheckMaxCountInTable())
            {
                ManagerUserDialogs.GetPromptConfigPassword(AGResourcesTkrd.StringEnterSerialNumber,
                    AGResources.StringOK, AGResources.StringCancel, string.Empty,
                    InputType.Number, 8, result =>
                    {
                        if (result.Ok)
                        {
                            string serialNumberText = result.Value;
                            // Input is capped at 8 characters, so anything other than exactly 8 is
                            // reported as too short.
                            if (serialNumberText.Length == 8)
                            {
                                // A parse failure is only logged and the user sees no alert.
                                if (int.TryParse(serialNumberText, out int serialNumberDigit))
                                {
                                    if (PRINERAConfigConst.TypePrefixFromSerial(serialNumberDigit) == _typeAddSensor)
                                    {
                                        // Settings are saved only when the sensor was actually
                                        // added. AddElemntToTable shows its own alerts when it
                                        // fails.
                                        if (AddElemntToTable(serialNumberText, serialNumberDigit))
                                        {
                                            SettingsClass.SaveIndividualSensorSettings(_deviceBle!.NameLLS,
                                                _individualSensorSettings!);
                                        }
                                    }
                                    else
                                    {
                                        ManagerUserDialogs.UserDialogsInstanceAlert(
                                            AGResourcesTkrd.StringWrongTypeOfDevice, AGResources.StringError);
                                    }
                                }
                                else
                                {
                                    App.LoggingService.Error("Parsing SN Error", serialNumberText);
                                }
                            }
                            else
                            {
                                ManagerUserDialogs.UserDialogsInstanceAlert(AGResourcesTkrd.StringShortSN,
                                    AGResources.StringError);
                            }
                        }
                    });
            }
            else
            {
                ManagerUserDialogs.UserDialogsInstanceAlert(
                    string.Format(AGResourcesTkrd.StringMaxElementsInReceiver, _maxCountInTable));
            }
        };

        // Clears the list through the base DeleteAllRow and saves the settings in its completion
        // callback.
        abDeleteAllRow.callback = () =>
        {
            DeleteAllRow(_itemsInReceiver, () =>
            {
                SettingsClass.SaveIndividualSensorSettings(_deviceBle!.NameLLS,
                    _individualSensorSettings!);
            });
        };

        abActionWithList.TextButton = AGResourcesTkrd.StringActionsWithList.ToUpper();
        abActionWithList.callback = CallActionWithListPage;
    }

    /// <summary>
    /// Runs each time the page becomes visible again. If the returning child page left a result,
    /// that result is merged into the table before the base handler runs.
    /// </summary>
    protected override void OnAppearing()
    {
        switch (_childPage)
        {
            // Result from the list-actions page: each proposed device is accepted only while the
            // table has room and its address passes GetAddress485.
            case ReceiverActionWithListPage page when page.ArrayDevices is not null:
                {
                    // Holds the Idx of the first device rejected for its address, or -1 when none
                    // was rejected.
                    int noValidAddressIdx = -1;
                    bool errorMaxCount = false;
                    // The predicate returns true to accept an item. A full table sets
                    // errorMaxCount instead of recording an address problem.
                    ApplyFromActionWithList(page.ArrayDevices, _itemsInReceiver, item =>
                    {
                        if (CheckMaxCountInTable())
                        {
                            if (PrineraUtility.GetAddress485(_individualSensorSettings!, true, _listAllDevices,
                                    _typeAddSensor, new FilterAddressParam(item.Address),
                                    excludeAddrParam: null, false, item.FormatLlsExtended).Item1)
                            {
                                return true;
                            }

                            if (noValidAddressIdx == -1)
                            {
                                noValidAddressIdx = item.Idx;
                            }

                            return false;
                        }

                        errorMaxCount = true;
                        return false;
                    });

                    // After a rejection, Idx is renumbered from the first rejected index to the
                    // end, and each entry is written back into listDevices at the same position.
                    // For example, if the item at index 3 is refused, items from 3 on get Idx 3,
                    // 4, 5 and so on. The address conflict alert takes priority over the max-count
                    // alert.
                    if (noValidAddressIdx != -1)
                    {
                        for (int i = noValidAddressIdx; i < _itemsInReceiver.Count; i++)
                        {
                            _itemsInReceiver[i].Idx = i;
                            listDevices[i] = _itemsInReceiver[i];
                        }

                        ManagerUserDialogs.UserDialogsInstanceAlert(AGResourcesTkrd.StringAddressConflict,
                            AGResources.StringError);
                    }
                    else if (errorMaxCount)
                    {
                        ManagerUserDialogs.UserDialogsInstanceAlert(
                            string.Format(AGResourcesTkrd.StringMaxElementsInReceiver, _maxCountInTable));
                    }

                    // Saved in every case, even if some items were rejected.
                    SettingsClass.SaveIndividualSensorSettings(_deviceBle!.NameLLS,
                        _individualSensorSettings!);
                    break;
                }
            // Result from the visible-devices page: serials are added in order until the table is
            // full or an add fails, and nothing after that point is added.
            case ReceiverListOfVisibleDevicesPage page when page.ArraySerialNumbers is not null:
                {
                    bool isAddElement = false;
                    for (int i = 0; i < page.ArraySerialNumbers.Length; i++)
                    {
                        if (CheckMaxCountInTable())
                        {
                            int tempSn = page.ArraySerialNumbers[i];
                            // "d8" pads to eight digits, e.g. 1234 becomes "00001234".
                            // AddElemntToTable takes Substring(4, 4) of this string, so it must be
                            // at least 8 characters long.
                            if (AddElemntToTable(tempSn.ToString("d8"), tempSn))
                            {
                                isAddElement = true;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            ManagerUserDialogs.UserDialogsInstanceAlert(
                                string.Format(AGResourcesTkrd.StringMaxElementsInReceiver, _maxCountInTable));
                            break;
                        }
                    }

                    // Settings are saved and the action logged only when at least one sensor was
                    // added.
                    if (isAddElement)
                    {
                        App.LoggingService.Info($"Add sensors from visible BLE count {page.ArraySerialNumbers.Length}");
                        SettingsClass.SaveIndividualSensorSettings(_deviceBle!.NameLLS,
                            _individualSensorSettings!);
                    }

                    break;
                }
        }


        base.OnAppearing();
    }

    /// <summary>
    /// Must run before the page is used: it sets the sensor type, the shared device list, the table
    /// limit for that type and the item list that all other methods work on.
    /// </summary>
    internal void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings,
        TypePrefixFw typeAddSensor, List<DeviceItemInReceiver> listAllDevices, string title)
    {
        base.Init(deviceBle, individualSensorSettings);
        Title = title;
        _typeAddSensor = typeAddSensor;
        _listAllDevices = listAllDevices;
        _maxCountInTable = GetMaxCountInTable(typeAddSensor);

        // LSWL sensors use the Lswl list and all other types use the Amwl list. The field
        // refers to the list inside the settings object, so changes made here are persisted by
        // SaveIndividualSensorSettings.
        if (typeAddSensor == TypePrefixFw.LSWL)
        {
            _itemsInReceiver = individualSensorSettings.LswlItemsInReceiver!;
        }
        else
        {
            _itemsInReceiver = individualSensorSettings.AmwlItemsInReceiver!;
        }

        // Fills the displayed collection with the stored sensors in their stored order.
        for (int i = 0; i < _itemsInReceiver.Count; i++)
        {
            listDevices.Add(_itemsInReceiver[i]);
        }
    }

    /// <summary>
    /// Shows the loading overlay while the device is disconnected and hides it once connected.
    /// </summary>
    internal override void UpdateConnect(bool isConnect)
    {
        base.UpdateConnect(isConnect);
        vwLoading.SetActivityIndicator(AGResources.StringUpdate);
        vwLoading.IsVisible = !isConnect;
    }

    /// <summary>
    /// Builds a settings sub page for the tapped sensor with three cells. Each cell opens its own
    /// edit page, and each accepted edit updates the sensor, refreshes the cell and saves the
    /// settings.
    /// </summary>
    private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        // Clearing the selection keeps the row from staying highlighted, so the same row can be
        // tapped again.
        listViewDevices.SelectedItem = null;
        // While a settings sub page is held in _childEditPage, further taps are ignored.
        if (_childEditPage is null)
        {
            if (e.Item is DeviceItemInReceiver deviceItemInReceiver)
            {
                var cTextPlaceholderColor = (Color)App.Current!.Resources["TextPlaceholderColor"];
                ConfigurationSubPage configurationSubPage = new();
                // Holds the current PIN, shown as "----" when it is empty.
                string addBackup = deviceItemInReceiver.Pin;
                _configurationCellCountAddr =
                    new ConfigurationCellItem(_configurationCellCountAddr, AGResourcesTkrd.StringNumberOfAddresses,
                        deviceItemInReceiver.FormatLlsExtended ? "2" : "1");
                _configurationCellAddr =
                    new ConfigurationCellItem(_configurationCellAddr, AGResources.StringNetworkAddress,
                        GetAddressString(deviceItemInReceiver));
                _configurationCellPin =
                    new ConfigurationCellItem(_configurationCellPin, AGResources.StringPIN,
                        addBackup.Length > 0 ? addBackup : "----");


                configurationSubPage.ItemTapped = configurationCell =>
                {
                    BaseEditPage? newEditPage = null;
                    switch (configurationCell.configurationCellType)
                    {
                        case ConfigurationCellType.PARAM_ADDRESS_LLS:
                            {
                                var editStepperPage = new EditStepperPage();
                                newEditPage = editStepperPage;
                                // Network addresses are edited in the range AdressMin..AdressMax.
                                editStepperPage.Init(deviceItemInReceiver.Address, configurationCell.NameCell, PRINERAConfigConst.AdressMin, PRINERAConfigConst.AdressMax,
                                    AGResources.StringDescNetworkAddress);
                                // The new stepper value is passed as the edit filter and the
                                // current address as the exclude filter. On success the address
                                // stored is the one GetAddress485 returns (Item2). Returning false
                                // saves nothing.
                                editStepperPage.changeStepperItemWithValidate = (newTag) =>
                                {
                                    var resultGetAddress = PrineraUtility.GetAddress485(
                                        _individualSensorSettings, true, _listAllDevices, _typeAddSensor,
                                        new FilterAddressParam((byte)newTag),
                                        new FilterAddressParam(deviceItemInReceiver.Address),
                                        false, deviceItemInReceiver.FormatLlsExtended);
                                    if (resultGetAddress.Item1)
                                    {
                                        deviceItemInReceiver.Address = resultGetAddress.Item2;
                                        _configurationCellAddr = configurationSubPage.UpdateValueCell(
                                            configurationCell, GetAddressString(deviceItemInReceiver));
                                        SettingsClass.SaveIndividualSensorSettings(_deviceBle!.NameLLS,
                                            _individualSensorSettings!);
                                        return true;
                                    }

                                    return false;
                                };
                                break;
                            }
                        case ConfigurationCellType.PARAM_PIN_BT_PIN:
                            {
                                var editEntryPage = new EditEntryPage();
                                newEditPage = editEntryPage;
                                // The PIN is accepted only if CheckPin passes and it is exactly
                                // four characters that each encode to one UTF-8 byte. For example,
                                // "12é4" is four characters but five bytes, so it is rejected.
                                editEntryPage.changeEntryItem = (newTag) =>
                                {
                                    if (PRINERAConfigConst.CheckPin(newTag))
                                    {
                                        var tempArray = System.Text.Encoding.UTF8.GetBytes(newTag);
                                        if (tempArray.Length == newTag.Length && tempArray.Length == 4)
                                        {
                                            deviceItemInReceiver.Pin = newTag;
                                            _configurationCellPin = configurationSubPage.UpdateValueCell(
                                                configurationCell, deviceItemInReceiver.Pin);
                                            SettingsClass.SaveIndividualSensorSettings(_deviceBle!.NameLLS,
                                                _individualSensorSettings!);
                                            return true;
                                        }
                                    }

                                    return false;
                                };

                                // The entry is limited to 4 characters to match the PIN rule
                                // above.
                                editEntryPage.Init(deviceItemInReceiver.Pin, Keyboard.Text,
                                    cTextPlaceholderColor,
                                    AGResources.StringPIN, configurationCell.NameCell, string.Empty, string.Empty,
                                    string.Empty, false, 4, canCheckEmpty: true);
                                break;
                            }
                        case ConfigurationCellType.PARAM_RD_COUNT_ADDR_SENSOR:
                            {
                                var editStepperPage = new EditStepperPage();
                                newEditPage = editStepperPage;
                                // The stepper allows only 1 or 2 addresses. A value of 2 means
                                // FormatLlsExtended, where the sensor also uses Address + 1.
                                editStepperPage.Init(deviceItemInReceiver.FormatLlsExtended ? 2 : 1,
                                    configurationCell.NameCell, 1, 2,
                                    AGResourcesTkrd.StringNetworkAddressCountDesc);
                                editStepperPage.changeStepperItemWithValidate = (newTag) =>
                                {
                                    // Switching to two addresses requires the next address to pass
                                    // GetAddress485. For example, a sensor at 10 needs 11. If the
                                    // check fails, nothing changes.
                                    if (newTag == 2)
                                    {
                                        var resultGetAddress = PrineraUtility.GetAddress485(_individualSensorSettings!,
                                            true, _listAllDevices, _typeAddSensor,
                                            new FilterAddressParam((byte)(deviceItemInReceiver.Address + 1)),
                                            excludeAddrParam: null, false, false);
                                        if (resultGetAddress.Item1)
                                        {
                                            _configurationCellCountAddr =
                                                configurationSubPage.UpdateValueCell(configurationCell,
                                                    newTag.ToString());
                                            deviceItemInReceiver.FormatLlsExtended = true;
                                            _configurationCellAddr =
                                                configurationSubPage.UpdateValueCell(_configurationCellAddr,
                                                    GetAddressString(deviceItemInReceiver));
                                            SettingsClass.SaveIndividualSensorSettings(_deviceBle!.NameLLS,
                                                _individualSensorSettings!);
                                            return true;
                                        }

                                        return false;
                                    }

                                    // Going back to one address always succeeds. The address cell
                                    // is refreshed because its text drops the "(n+1)" part.
                                    _configurationCellCountAddr =
                                        configurationSubPage.UpdateValueCell(configurationCell, newTag.ToString());
                                    deviceItemInReceiver.FormatLlsExtended = false;
                                    _configurationCellAddr =
                                        configurationSubPage.UpdateValueCell(_configurationCellAddr,
                                            GetAddressString(deviceItemInReceiver));
                                    SettingsClass.SaveIndividualSensorSettings(_deviceBle!.NameLLS,
                                        _individualSensorSettings!);
                                    return true;
                                };
                                break;
                            }
                    }

                    if (newEditPage is not null)
                    {
                        configurationSubPage.NavigationPushAsync(newEditPage);
                    }
                };

                List<ConfigurationCellItem> tempConfigurationCell =
                [
                    _configurationCellCountAddr, _configurationCellAddr, _configurationCellPin
                ];

                // The sub page's bottom button removes the sensor. After the user confirms in the
                // dialog, the settings are saved and the sub page is popped.
                configurationSubPage.Init(
                    $"{AGResources.StringSettings} {deviceItemInReceiver.SerialNumber}",
                    tempConfigurationCell, AGResourcesTkrd.StringRemoveDeviceFromList.ToUpper(),
                    senderSubPage =>
                    {
                        RemoveItemFromList(_itemsInReceiver, deviceItemInReceiver,
                            AGResourcesTkrd.StringDialogRemoveDevice, () =>
                            {
                                SettingsClass.SaveIndividualSensorSettings(_deviceBle!.NameLLS,
                                    _individualSensorSettings!);
                                senderSubPage.Navigation.PopAsync();
                            });
                    });

                _childEditPage = configurationSubPage;
                NavigationPushAsync(_childEditPage);
            }
        }
    }

    /// <summary>
    /// Formats the address shown in the cell. An extended sensor at 10 shows "10 (11)", and a
    /// normal one shows "10".
    /// </summary>
    private string GetAddressString(DeviceItemInReceiver deviceItemInReceiver)
    {
        return deviceItemInReceiver.FormatLlsExtended
            ? $"{deviceItemInReceiver.Address} ({deviceItemInReceiver.Address + 1})"
            : $"{deviceItemInReceiver.Address}";
    }

    /// <summary>
    /// Gets a free address from GetAddress485, first asking for room for an extended (two-address)
    /// sensor and, if that fails, for a single address. The default PIN is the last four serial
    /// digits in reverse: "12345678" gives "5678", which becomes "8765". The new item's Idx is its
    /// position at the end of listDevices. It is added to both the displayed collection and the
    /// settings list, unless listDevices already contains an equal item, in which case a duplicate
    /// alert is shown. Returns true only when the item was added.
    /// </summary>
    private bool AddElemntToTable(string serialNumber, int serialNumberDigit)
    {
        var resultGetAddress = PrineraUtility.GetAddress485(_individualSensorSettings!, true, _listAllDevices,
            _typeAddSensor, editAddrParam: null, excludeAddrParam: null, addExtendedAddr: true, checkExtendedAddr: true);

        if (!resultGetAddress.Item1)
        {
            resultGetAddress = PrineraUtility.GetAddress485(_individualSensorSettings!, true,
                _listAllDevices, _typeAddSensor, editAddrParam: null, excludeAddrParam: null, addExtendedAddr: false,
                checkExtendedAddr: false);
        }

        if (resultGetAddress.Item1)
        {
            var buffer485Pin = serialNumber.Substring(4, 4).ToCharArray();
            Array.Reverse(buffer485Pin);
            string tempPin = new(buffer485Pin);
            var tempItem = new DeviceItemInReceiver(listDevices.Count, resultGetAddress.Item2, serialNumberDigit,
                tempPin, false);
            if (!listDevices.Contains(tempItem))
            {
                listDevices.Add(tempItem);
                _itemsInReceiver.Add(tempItem);
                return true;
            }

            ManagerUserDialogs.UserDialogsInstanceAlert(AGResourcesTkrd.StringDeviceAlreadyInList,
                AGResources.StringError);
        }
        else
        {
            ManagerUserDialogs.UserDialogsInstanceAlert(AGResourcesTkrd.StringErrorAddAddressRs485,
                AGResources.StringError);
        }

        return false;
    }


    /// <summary>
    /// Strict comparison: with a limit of 10, adding is allowed while the count is 0 through 9.
    /// </summary>
    private bool CheckMaxCountInTable()
    {
        return _itemsInReceiver.Count < _maxCountInTable;
    }
}
