/*
 * Shows and edits the list of marker entries a receiver device keeps in its individual sensor
 * settings. Entries can be typed in as a serial number or a group number, picked on the
 * visible-devices page, or applied from the list-actions page. Changes made on child pages are
 * picked up in OnAppearing, which checks which child page was opened last. New entries go into
 * both the bound listDevices collection and _itemsInReceiver, and after each change the settings
 * are saved under the device's NameLLS. Init must run before the action buttons or row taps are
 * used, because those handlers rely on _deviceBle and _individualSensorSettings.
 */
using BelleVan.Classes;
using BelleVan.Resources.Strings;
using MauiLibrary;
using JalroLio;
using JalroLio.Devices;
using JalroLioPages;
using PrineraConsts;
using res = BelleVan.Resources.Strings.AGResources;
using resRD = BelleVan.Resources.Strings.AGResourcesTkrd;

namespace BelleVan.Pages.ReceiverPages;

public partial class ReceiverListOfMarkersPage : ReceiverListOfBasePage
{
    /// <summary>
    /// Empty until Init replaces it with the settings' marker list. The capacity check counts this
    /// list, not listDevices.
    /// </summary>
    private List<MarkerItemInReceiver> _itemsInReceiver = [];
    /// <summary>
    /// Cell templates for the per-marker settings sub page. Each tap rebuilds them with the tapped
    /// marker's values, and their cell types select the editor in the ItemTapped switch.
    /// </summary>
    private ConfigurationCellItem _configurationCellTimeActiveState = new(resRD.StringTimeActiveState, "0", 0, ConfigurationCellType.PARAM_RD_TIME_ACTIVE_STATE_MKWL);
    private ConfigurationCellItem _configurationCellActivatingOutput = new(resRD.StringActiveOutput, "0", 0, ConfigurationCellType.PARAM_RD_ACTIVATING_OUTPUT_MKWL);
    
    public ReceiverListOfMarkersPage()
    {
        InitializeComponent();
        listViewDevices.BindingContext = this;
        // The sensor type is set first, because the capacity limit, the title and the prefix check
        // in the manual-add dialog all depend on it.
        _typeAddSensor = TypePrefixFw.MKWL;
        _maxCountInTable = GetMaxCountInTable(_typeAddSensor);
        
        Title = string.Format("{0} {1}", res.StringList, DeviceBaseParam.TypeDeviceFromPrefix(_typeAddSensor));
        
        abAddByBle.callback = () =>
        {
            if (CheckMaxCountInTable())
            {
                // Only opens the picker. The chosen serial numbers are read back in OnAppearing
                // when this page shows again.
                NavigationPushAsync<ReceiverListOfVisibleDevicesPage>(sender =>
                {
                    sender.Init(_deviceBle, _individualSensorSettings, _typeAddSensor);
                });
            }
            else
            {
                ManagerUserDialogs.UserDialogsInstanceAlert(string.Format(resRD.StringMaxElementsInReceiver, _maxCountInTable));
            }
        };

        abAddRow.callback = () =>
        {
            // Capacity is checked once, before the dialog opens, and is not checked again when the
            // result comes back.
            if (CheckMaxCountInTable())
            {
                ManagerUserDialogs.GetDialogMultiplyEntry(new DialogMultiplyEntryParam()
                {
                    MaxLengthText0 = 7,
                    InputTypeText0 = DialogsInputType.Number,
                    MaxLengthText1 = 3,
                    InputTypeText1 = DialogsInputType.Number,
                    Message0 = resRD.StringAddMarkerSerial,
                    Message1 = resRD.StringAddGroupOfMarkers,
                    DividerString = res.StringDividerOr,
                    Title = resRD.StringDialogTitleAddToList,
                    OkText = res.StringOK,
                    CancelText = res.StringCancel
                }, result =>
                {
                    if (result.IsOk)
                    {
                        // Index 0 means the serial-number field was used; any other index is
                        // handled as the group-number field.
                        if (result.Index == 0)
                        {
                            string text = result.Text;
                            // The text must be exactly seven characters, matching the dialog's
                            // limit. An empty or shorter entry gets the short-SN alert instead of
                            // being parsed.
                            if (text.Length == 7)
                            {
                                if (int.TryParse(text, out int serialNumber))
                                {
                                    // Serial numbers of another device type are refused, so only
                                    // MKWL markers reach this list.
                                    if (PRINERAConfigConst.TypePrefixFromSerial(serialNumber) == _typeAddSensor)
                                    {
                                        // listDevices.Count is passed as the first argument. The
                                        // duplicate check below relies on MarkerItemInReceiver's
                                        // equality.
                                        var newItem = new MarkerItemInReceiver(listDevices.Count, serialNumber, 300, false);
                                        
                                        if (!listDevices.Contains(newItem))
                                        {
                                            listDevices.Add(newItem);
                                            _itemsInReceiver.Add(newItem);
                                            
                                            // Saves the whole individual settings object for this
                                            // device after each single add.
                                            SettingsClass.SaveIndividualSensorSettings(_deviceBle.NameLLS, _individualSensorSettings);
                                        }
                                        else
                                        {
                                            ManagerUserDialogs.UserDialogsInstanceAlert(resRD.StringDeviceAlreadyInList, res.StringError);
                                        }
                                    }
                                    else
                                    {
                                        ManagerUserDialogs.UserDialogsInstanceAlert(resRD.StringWrongTypeOfDevice, res.StringError);
                                    }
                                }
                                else
                                {
                                    App.LoggingService.Error("Parsing SN Error", new object[] {text});
                                }
                            }
                            else
                            {
                                ManagerUserDialogs.UserDialogsInstanceAlert(resRD.StringShortSN, res.StringError);
                            }
                        }
                        else
                        {
                            string text = result.Text;
                            // Allows up to three characters. Empty text passes this check, fails
                            // TryParse, and is only logged, with no alert.
                            if (text.Length < 4)
                            {
                                if (int.TryParse(text, out int groupNumber))
                                {
                                    // The range is inclusive: "1" and "255" are accepted, while
                                    // "0" or "256" show the group-number error.
                                    if (1 <= groupNumber && groupNumber <= 255)
                                    {
                                        var newItem = new MarkerItemInReceiver(listDevices.Count, groupNumber, 300, false);
                                        
                                        if (!listDevices.Contains(newItem))
                                        {
                                            listDevices.Add(newItem);
                                            _itemsInReceiver.Add(newItem);
                                            
                                            SettingsClass.SaveIndividualSensorSettings(_deviceBle.NameLLS, _individualSensorSettings);
                                        }
                                        else
                                        {
                                            ManagerUserDialogs.UserDialogsInstanceAlert(resRD.StringGroupAlreadyInList, res.StringError);
                                        }
                                    }
                                    else
                                    {
                                        ManagerUserDialogs.UserDialogsInstanceAlert(resRD.StringErrorGroupNumber, res.StringError);
                                    }
                                }
                                else
                                {
                                    App.LoggingService.Error("Parsing SN Error", new object[] {text});
                                }
                            }
                            else
                            {
                                ManagerUserDialogs.UserDialogsInstanceAlert(resRD.StringErrorGroupNumber, res.StringError);
                            }
                        }
                    }
                });
            }
            else
            {
                ManagerUserDialogs.UserDialogsInstanceAlert(string.Format(resRD.StringMaxElementsInReceiver, _maxCountInTable));
            }
        };
        
        abEditList.callback = () =>
        {
            // The edit page is opened only when there is at least one entry; otherwise the
            // empty-list alert is shown.
            if (_itemsInReceiver.Count > 0)
            {
                NavigationPushAsync<ReceiverEditListOfMarkersPage>();
            }
            else
            {
                ManagerUserDialogs.UserDialogsInstanceAlert(res.StringListIsEmpty);
            }
        };
        
        abActionWithList.TextButton = resRD.StringActionsWithList.ToUpper();
        abActionWithList.callback = CallActionWithListPage;
    }
    
    protected override void OnAppearing()
    {
        // _childPage, from the base page, identifies the child page we are returning from, so only
        // that page's result is applied.
        if (_childPage is ReceiverActionWithListPage childPageActionList)
        {
            if (childPageActionList.ArrayDevices is { } arrayDevices)
            {
                bool errorMaxCount = false;
                // The predicate runs per candidate item and refuses it once the table is full. The
                // flag makes sure only one alert is shown after the whole batch, not one per
                // refused item.
                ApplyFromActionWithList(arrayDevices, _itemsInReceiver, _ =>
                {
                    if (CheckMaxCountInTable())
                    {
                        return true;
                    }
                    else
                    {
                        errorMaxCount = true;
                        return false;
                    }
                });
                
                if (errorMaxCount)
                {
                    ManagerUserDialogs.UserDialogsInstanceAlert(string.Format(resRD.StringMaxElementsInReceiver, _maxCountInTable));
                }
                
                // Saves even when nothing was added or every item was refused.
                SettingsClass.SaveIndividualSensorSettings(_deviceBle.NameLLS, _individualSensorSettings);
            }
        }
        else if (_childPage is ReceiverEditListOfMarkersPage childPageEditList)
        {
            if (childPageEditList.NeedUpdate)
            {
                // Rebuilds the bound list in the current order of _itemsInReceiver, so edits made
                // on the edit page become visible.
                listDevices.Clear();
                for (int i = 0; i < _itemsInReceiver.Count; i++)
                {
                    listDevices.Add(_itemsInReceiver[i]);
                }
            }
        }
        else if (_childPage is ReceiverListOfVisibleDevicesPage childPageVisible)
        {
            if (childPageVisible.ArraySerialNumbers is { } arraySerialNumbers)
            {
                bool isOk = false;
                // Capacity is checked before each serial number. When the limit is reached, one
                // alert is shown and the loop stops, so the remaining numbers are dropped.
                for (int i = 0; i < arraySerialNumbers.Length; i++)
                {
                    if (CheckMaxCountInTable())
                    {
                        int serialNumber = arraySerialNumbers[i];
                        var newItem = new MarkerItemInReceiver(listDevices.Count, serialNumber, 300, false);

                        // Serial numbers already in the list are skipped silently, without setting
                        // isOk.
                        if (!listDevices.Contains(newItem))
                        {
                            listDevices.Add(newItem);
                            _itemsInReceiver.Add(newItem);
                            isOk = true;
                        }
                    }
                    else
                    {
                        ManagerUserDialogs.UserDialogsInstanceAlert(string.Format(resRD.StringMaxElementsInReceiver, _maxCountInTable));
                        break;
                    }
                }

                if (isOk)
                {
                    // Logs the length of the array that came back, and saves only if at least one
                    // item was actually added.
                    App.LoggingService.Info(string.Format("Add markers from visible BLE count {0:d}", arraySerialNumbers.Length));

                    SettingsClass.SaveIndividualSensorSettings(_deviceBle.NameLLS, _individualSensorSettings);
                }
            }
        }
        // The base handler runs after the child result has been applied.
        base.OnAppearing();
    }

    internal override void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings)
    {
        base.Init(deviceBle, individualSensorSettings);
        // After this line, both collections start from the stored markers, in the same order.
        _itemsInReceiver = individualSensorSettings.MkwlItemsInReceiver;
        for (var i = 0; i < _itemsInReceiver.Count; i++)
        {
            listDevices.Add(_itemsInReceiver[i]);
        }
    }
    
    internal override void UpdateConnect(bool isConnect)
    {
        base.UpdateConnect(isConnect);
            
        vwLoading.SetActivityIndicator(res.StringConnectToPRINERA, TypeActivityIndicator.Side);
        // The loading overlay stays visible while there is no connection and is hidden once
        // connected.
        vwLoading.IsVisible = !isConnect;
    }

    private void ListView_ItemTapped(object? sender, ItemTappedEventArgs e)
    {
        // Clears the row highlight. The tapped item is still available in e.Item.
        listViewDevices.SelectedItem = null;
        // A settings sub page opens only when no child edit page is set, which stops a second one
        // from being pushed.
        if (_childEditPage is null && e.Item is MarkerItemInReceiver markerItemInReceiver)
        {
            var textPlaceholderColor = (Color)App.Current.Resources["TextPlaceholderColor"];
            var configurationSubPage = new ConfigurationSubPage();
            
            _configurationCellTimeActiveState = new ConfigurationCellItem(_configurationCellTimeActiveState, resRD.StringTimeActiveState, markerItemInReceiver.PollingTime.ToString());
            // ActivatingOutput is a bool, converted to 0 or 1 to look up the yes/no label; for
            // example, true becomes 1.
            _configurationCellActivatingOutput = new ConfigurationCellItem(_configurationCellActivatingOutput, resRD.StringActiveOutput, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayYesNo, Convert.ToInt32(markerItemInReceiver.ActivatingOutput)));
            
            configurationSubPage.ItemTapped = configurationCell =>
            {
                EditEntryPage? editEntryPage = null;
                EditCheckListPage? editCheckListPage = null;
                
                // Maps the tapped cell's type to its editor. Any other cell type leaves both
                // editors null, so nothing is pushed.
                switch (configurationCell.configurationCellType)
                {
                    case ConfigurationCellType.PARAM_RD_TIME_ACTIVE_STATE_MKWL:
                        {
                            editEntryPage = new EditEntryPage();
                            editEntryPage.changeEntryItem = newTag =>
                            {
                                if (int.TryParse(newTag, out int value))
                                {
                                    // Accepts 0 to 600 inclusive. Input such as "601" or "abc"
                                    // returns false and leaves PollingTime unchanged.
                                    if (0 <= value && value <= 600)
                                    {
                                        markerItemInReceiver.PollingTime = value;
                                        // Both the marker and the displayed cell are updated
                                        // before saving, so the sub page shows the saved value.
                                        _configurationCellTimeActiveState = configurationSubPage.UpdateValueCell(configurationCell, value.ToString());
                                        SettingsClass.SaveIndividualSensorSettings(_deviceBle.NameLLS, _individualSensorSettings);
                                        return true;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            };

                            string[] helpText = [resRD.StringTimeActiveStateDescLine0, resRD.StringTimeActiveStateDescLine1];
                            editEntryPage.Init(markerItemInReceiver.PollingTime.ToString(), Keyboard.Numeric, textPlaceholderColor, String.Empty, configurationCell.NameCell, null, String.Empty, helpText);
                        }
                        break;
                    
                    case ConfigurationCellType.PARAM_RD_ACTIVATING_OUTPUT_MKWL:
                        {
                            editCheckListPage = new EditCheckListPage();
                            editCheckListPage.InitYesNo(markerItemInReceiver.ActivatingOutput, configurationCell.NameCell, resRD.StringActiveOutputInfo);
                            editCheckListPage.changeCheckItem = nameCheck =>
                            {
                                // Stores the chosen option's boolean tag, and shows the option's
                                // name in the cell.
                                markerItemInReceiver.ActivatingOutput = nameCheck.TagBoolean;
                                _configurationCellActivatingOutput = configurationSubPage.UpdateValueCell(configurationCell, nameCheck.Name);
                                SettingsClass.SaveIndividualSensorSettings(_deviceBle.NameLLS, _individualSensorSettings);
                            };
                        }
                        break;
                }
                
                if (editEntryPage is not null)
                {
                    configurationSubPage.NavigationPushAsync(editEntryPage);
                }
                else if (editCheckListPage is not null)
                {
                    configurationSubPage.NavigationPushAsync(editCheckListPage);
                }
            };
            
            // The sub page lists the activating-output cell first, then the active-state time
            // cell.
            var collectionCell = new List<ConfigurationCellItem> {_configurationCellActivatingOutput, _configurationCellTimeActiveState};

            string title;
            string deleteText;
            string dialogText;
            // Groups and single markers differ only in the title wording, the delete button text
            // and the confirmation text.
            if (markerItemInReceiver.IsGroup)
            {
                title = string.Format("{0} {1} {2}", res.StringSettings, AGResourcesTklb.StringGroupMarkers, markerItemInReceiver.SerialNumberOrGroup);
                deleteText = resRD.StringRemoveGroupFromList.ToUpper();
                dialogText = resRD.StringDialogRemoveGroup;
            }
            else
            {
                title = string.Format("{0} {1}", res.StringSettings, markerItemInReceiver.SerialNumberOrGroup);
                deleteText = resRD.StringRemoveDeviceFromList.ToUpper();
                dialogText = resRD.StringDialogRemoveDevice;
            }
            
            configurationSubPage.Init(title, collectionCell, deleteText, senderSubPage =>
            {
                // The removal callback saves the settings and then pops the sub page. Removal acts
                // on _itemsInReceiver.
                RemoveItemFromList(_itemsInReceiver, markerItemInReceiver, dialogText, () =>
                {
                    SettingsClass.SaveIndividualSensorSettings(_deviceBle.NameLLS, _individualSensorSettings);
                    senderSubPage.Navigation.PopAsync();
                });
            });
            
            // Stored before the push so the null check at the start of this handler blocks further
            // taps.
            _childEditPage = configurationSubPage;
            NavigationPushAsync(_childEditPage);
        }
    }
    
    private bool CheckMaxCountInTable()
    {
        // True while there is still room. For example, with a maximum of 10 and 9 stored items it
        // returns true, which allows the tenth item.
        return _itemsInReceiver.Count < _maxCountInTable;
    }
}
