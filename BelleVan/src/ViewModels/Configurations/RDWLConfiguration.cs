/*
 * Builds the settings rows for a receiver-type device, fills their displayed values from a
 * DeviceReceiverParam, opens an editor page when a row is tapped, and hands the edited parameters
 * back for writing. The constructor lays out the rows once. Update must then run with a
 * DeviceReceiverParam, because ItemTapped, OpenLedSettings and GetValueLedStat all dereference the
 * stored parameter object without a check. Each editor callback changes a property of that shared
 * object, marks the row's update code through NeedUpdateAdd and refreshes the row text, and Write
 * wraps the same object for sending. The LED row opens a nested page of two yes/no rows, and their
 * changes also rewrite the LED summary row.
 */
using System.Collections.Generic;
using BelleVan.Classes;
using BelleVan.Resources.Strings;
using JalroLio;
using JalroLio.Devices;
using JalroLio.DevicesParam;
using JalroLioPages;
using PrineraConsts;

namespace BelleVan.ViewModels.Configurations
{
    class RDWLConfiguration : LsConfigurationBase
    {
        /// <summary>
        /// Set by Update and shared with every editor callback. It is null until Update receives a
        /// DeviceReceiverParam, and it is reset to null if Update receives any other parameter
        /// type.
        /// </summary>
        DeviceReceiverParam? _deviceReceiverParam;

        /// <summary>
        /// Each row pairs a caption, the text shown before Update runs, an update code passed to
        /// NeedUpdateAdd when the row is edited, and a type that ItemTapped switches on.
        /// </summary>
        ConfigurationCellItem configurationCellBtId = new ConfigurationCellItem(AGResourcesTklb.StringDeviceName, "-------", (byte)EParamCommonWrite.GetSetBtId, ConfigurationCellType.PARAM_BT_ID);
        ConfigurationCellItem configurationCellPassword = new ConfigurationCellItem(AGResources.StringPassword, string.Empty, (byte)EParamCommonWrite.GetSetPass, ConfigurationCellType.PARAM_PASS_BT);
        ConfigurationCellItem configurationCellBaudRate = new ConfigurationCellItem(AGResources.StringBaudRate, "0", DeviceBaseParam.deviceReceiverParam.PARAM_BAUD, ConfigurationCellType.PARAM_BAUDRATE);
        ConfigurationCellItem configurationCellProtocol = new ConfigurationCellItem(AGResources.StringFormatModbus, "0", DeviceBaseParam.deviceReceiverParam.PROTOCOL, ConfigurationCellType.PARAM_PROTOCOL);

        /// <summary>
        /// The LED row and its two sub-rows share the PARAM_LED_SETTINGS update code, and the input
        /// and output rows share the LOGIC_IN and LOGIC_OUT codes in pairs, so editing either row
        /// of a pair marks the same code.
        /// </summary>
        ConfigurationCellItem _configurationCellLed = new ConfigurationCellItem(AGResourcesTkrd.StringIndication, AGResources.StringNo, TKRDConfigConst.PARAM_LED_SETTINGS, ConfigurationCellType.PARAM_RD_LED);
        ConfigurationCellItem _configurationCellActiveStateLogicIn = new ConfigurationCellItem(AGResourcesTkrd.StringActiveState, "-", TKRDConfigConst.PARAM_LOGIC_IN_SETTING, ConfigurationCellType.PARAM_RD_ACTIVE_STATE_LOGIC_IN);
        ConfigurationCellItem _configurationCellTypeDeviceLogicIn = new ConfigurationCellItem(AGResourcesTkrd.StringInputUsing, AGResources.StringNo, TKRDConfigConst.PARAM_LOGIC_IN_SETTING, ConfigurationCellType.PARAM_RD_TYPE_DEVICE_LOGIC_IN);
        /// <summary>
        /// These two rows are not added to the main list; OpenLedSettings rebuilds them each time
        /// and shows them only on the LED sub-page.
        /// </summary>
        ConfigurationCellItem _configurationCellLedStat0 = new ConfigurationCellItem(AGResourcesTkrd.StringIndicationStat1, AGResources.StringNo, TKRDConfigConst.PARAM_LED_SETTINGS, ConfigurationCellType.PARAM_RD_LED_STAT0);
        ConfigurationCellItem _configurationCellLedStat1 = new ConfigurationCellItem(AGResourcesTkrd.StringIndicationStat2, AGResources.StringNo, TKRDConfigConst.PARAM_LED_SETTINGS, ConfigurationCellType.PARAM_RD_LED_STAT1);
        ConfigurationCellItem _configurationCellActiveStateLogicOut = new ConfigurationCellItem(AGResourcesTkrd.StringActiveState, "-", TKRDConfigConst.PARAM_LOGIC_OUT_SETTING, ConfigurationCellType.PARAM_RD_ACTIVE_STATE_LOGIC_OUT);
        ConfigurationCellItem _configurationCellTypeDeviceLogicOut = new ConfigurationCellItem(AGResourcesTkrd.StringOutputControl, AGResources.StringNo, TKRDConfigConst.PARAM_LOGIC_OUT_SETTING, ConfigurationCellType.PARAM_RD_TYPE_DEVICE_LOGIC_OUT);

        /// <summary>
        /// Rows are added in display order. The title-only items made from upper-cased section
        /// names act as headers and match no case in ItemTapped, so tapping them opens nothing.
        /// </summary>
        internal RDWLConfiguration(IndividualSensorSettings individualSensorSettings) : base(individualSensorSettings)
        {
            listConfigurationCellItem.Add(new ConfigurationCellItem(AGResources.StringGeneralSettings.ToUpper()));
            listConfigurationCellItem.Add(configurationCellBtId);
            listConfigurationCellItem.Add(configurationCellBaudRate);
            listConfigurationCellItem.Add(configurationCellProtocol);
            listConfigurationCellItem.Add(_configurationCellLed);

            listConfigurationCellItem.Add(new ConfigurationCellItem(AGResourcesTkrd.StringInputSettings.ToUpper()));
            listConfigurationCellItem.Add(_configurationCellTypeDeviceLogicIn);
            listConfigurationCellItem.Add(_configurationCellActiveStateLogicIn);

            listConfigurationCellItem.Add(new ConfigurationCellItem(AGResourcesTkrd.StringOutputSettings.ToUpper()));
            listConfigurationCellItem.Add(_configurationCellTypeDeviceLogicOut);
            listConfigurationCellItem.Add(_configurationCellActiveStateLogicOut);

            listConfigurationCellItem.Add(new ConfigurationCellItem(AGResources.StringProtection.ToUpper()));
            // The password row keeps its empty initial text because Update never writes a value
            // into it.
            listConfigurationCellItem.Add(configurationCellPassword);
        }

        /// <summary>
        /// Refreshes each displayed value from the device parameters, turning enumerated values
        /// into text by looking up their tag in a string table. Each field is reassigned to the
        /// cell that UpdateValueCell returns, so later calls pass that returned cell. If the
        /// argument is not a DeviceReceiverParam, no row changes.
        /// </summary>
        internal override void Update(DeviceBaseParam deviceBaseParam)
        {
            _deviceReceiverParam = deviceBaseParam as DeviceReceiverParam;

            if (_deviceReceiverParam is not null)
            {
                string strID = _deviceReceiverParam.GetStringBtId();

                // An empty identifier string is shown as the dash placeholder instead of a blank
                // value; any non-empty identifier is shown as returned.
                configurationCellBtId = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellBtId, (strID.Length > 0) ? strID : "-------");

                configurationCellBaudRate = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellBaudRate, _deviceReceiverParam.BaudRate.ToString());
                configurationCellProtocol = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellProtocol, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayFormatModbus_1_60, _deviceReceiverParam.Protocol));

                _configurationCellActiveStateLogicIn = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, _configurationCellActiveStateLogicIn, PrineraUtility.BoolToIntString(_deviceReceiverParam.ActiveLevelLogicIn));
                _configurationCellTypeDeviceLogicIn = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, _configurationCellTypeDeviceLogicIn, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayTypeDeviceLogicInRd, (int)_deviceReceiverParam.TypeDeviceLogicIn));

                // The LED row shows a summary of both indicator flags built by GetValueLedStat
                // rather than a single value.
                _configurationCellLed = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, _configurationCellLed, GetValueLedStat());

                _configurationCellActiveStateLogicOut = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, _configurationCellActiveStateLogicOut, PrineraUtility.BoolToIntString(_deviceReceiverParam.ActiveLevelLogicOut));
                _configurationCellTypeDeviceLogicOut = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, _configurationCellTypeDeviceLogicOut, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayTypeDeviceLogicOutRd, (int)_deviceReceiverParam.TypeDeviceLogicOut));
            }
        }

        /// <summary>
        /// Builds the editor for the tapped row and returns it through CreateItemTappedResult. At
        /// most one of the four page variables is set, and the stepper page is never set here. Rows
        /// whose type has no case, such as headers, leave all four null. The editor callbacks run
        /// later, after the user confirms a choice, and act on whatever _deviceReceiverParam holds
        /// at that time.
        /// </summary>
        internal override BaseEditPage? ItemTapped(ConfigurationCellItem configurationCell, BaseDeviceBle deviceLls)
        {
            // Placeholder color from the application's resource dictionary, passed to the
            // text-entry editors.
            Microsoft.Maui.Graphics.Color ColorTextPlaceholderColor = (Microsoft.Maui.Graphics.Color)Application.Current!.Resources["TextPlaceholderColor"];

            EditCheckListPage? editCheckListPage = null;
            EditEntryPage? editEntryPage = null;
            EditStepperPage? editStepperPage = null;
            ConfigurationSubPage? configurationSubPage = null;

            switch (configurationCell.configurationCellType)
            {
                case ConfigurationCellType.PARAM_BT_ID:
                    {
                        editEntryPage = new EditEntryPage();
                        // Returning true accepts the entry and false rejects it. Accepted input is
                        // 1 to 7 characters that each encode to a single UTF-8 byte, which is
                        // checked by comparing the byte count to the character count. "ABC12"
                        // gives 5 bytes for 5 characters and is accepted, while a string with an
                        // accented letter gives more bytes than characters and is rejected. Eight
                        // or more characters are also rejected.
                        editEntryPage.changeEntryItem = (newTag) =>
                        {
                            if (newTag.Length < 8)
                            {
                                if (newTag.Length > 0)
                                {
                                    byte[] bID = System.Text.Encoding.UTF8.GetBytes(newTag);
                                    if (bID.Length == newTag.Length)
                                    {
                                        _deviceReceiverParam!.NeedUpdateAdd(configurationCell.bUpdate);
                                        // A new 7-byte array is zero-filled, so copying a shorter
                                        // identifier leaves the remaining bytes zero; "ABC12"
                                        // fills bytes 0 to 4 and leaves bytes 5 and 6 zero.
                                        _deviceReceiverParam.arrayBtId = new byte[7];
                                        Array.Copy(bID, _deviceReceiverParam.arrayBtId, bID.Length);
                                        configurationCellBtId = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, newTag);
                                        return true;
                                    }
                                }
                                else
                                {
                                    // An empty entry clears the identifier to seven zero bytes and
                                    // shows the dash placeholder, the same text Update shows when
                                    // GetStringBtId returns an empty string.
                                    _deviceReceiverParam!.NeedUpdateAdd(configurationCell.bUpdate);
                                    _deviceReceiverParam.arrayBtId = new byte[7];
                                    configurationCellBtId = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, "-------");
                                    return true;
                                }
                            }
                            return false;
                        };

                        // The editor starts with the current identifier and is given a limit of 7,
                        // matching the 7-byte array above.
                        editEntryPage.Init((_deviceReceiverParam!).GetStringBtId(), Keyboard.Text, ColorTextPlaceholderColor,
                                           AGResources.StringIdentifier, configurationCell.NameCell,
                                           string.Empty, string.Empty, AGResources.StringDescIdentifier,false,
                                           7);
                        break;
                    }

                case ConfigurationCellType.PARAM_PASS_BT:
                    {
                        editEntryPage = new EditEntryPage();
                        // A password is accepted only when CheckValidPassword passes for the entry
                        // and the device serial number and the entry encodes to exactly 8 UTF-8
                        // bytes. For example, eight ASCII characters give 8 bytes, while eight
                        // characters including one two-byte character give 9 and are rejected. Any
                        // exception during encoding is swallowed and treated as a rejection.
                        editEntryPage.changeEntryItem = (newTag) =>
                        {
                            if (CheckValidPassword(newTag, deviceLls.SerialNumberLLS))
                            {
                                try
                                {
                                    if (System.Text.Encoding.UTF8.GetBytes(newTag) is byte[] bPass && bPass.Length == 8)
                                    {
                                        _deviceReceiverParam!.NeedUpdateAdd(configurationCell.bUpdate);
                                        _deviceReceiverParam!.NewPassArray = bPass;
                                        return true;
                                    }
                                }
                                catch { }
                            }
                            // On rejection the row's update code is withdrawn, even when an
                            // earlier accepted entry had added it.
                            _deviceReceiverParam!.NeedUpdateRemove(configurationCell.bUpdate);
                            return false;
                        };

                        // The editor starts empty, so the current password is never placed in the
                        // field, and it is given a limit of 8 characters.
                        editEntryPage.Init(
                                           string.Empty, Keyboard.Text, ColorTextPlaceholderColor,
                                           AGResources.StringPassword, configurationCell.NameCell,
                                           string.Empty, string.Empty, AGResources.StringPasswordDesc,false,
                                           8);
                        break;
                    }

                case ConfigurationCellType.PARAM_BAUDRATE:
                    {
                        editCheckListPage = new EditCheckListPage();
                        // The current baud rate is passed as the selected tag, so the list marks
                        // the entry whose tag equals it. The chosen tag is cast back to uint, and
                        // the row shows the numeric rate.
                        editCheckListPage.Init(PRINERAStringConst.ArrayBaudRate,
                                              (int)_deviceReceiverParam!.BaudRate,
                                              configurationCell.NameCell, string.Empty);

                        editCheckListPage.changeCheckItem = (nameCheck) =>
                        {
                            _deviceReceiverParam!.NeedUpdateAdd(configurationCell.bUpdate);
                            _deviceReceiverParam.BaudRate = (uint)nameCheck.Tag;
                            configurationCellBaudRate = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, _deviceReceiverParam.BaudRate.ToString());
                        };
                        break;
                    }

                case ConfigurationCellType.PARAM_PROTOCOL:
                    {
                        editCheckListPage = new EditCheckListPage();
                        // The row shows the chosen entry's name directly, while Update derives the
                        // text from the tag through ArrayFormatModbus_1_60.
                        editCheckListPage.Init(PRINERAStringConst.ArrayFormatModbus,
                                               _deviceReceiverParam!.Protocol,
                                               configurationCell.NameCell, string.Empty);

                        editCheckListPage.changeCheckItem = (nameCheck) =>
                        {
                            _deviceReceiverParam!.NeedUpdateAdd(configurationCell.bUpdate);
                            _deviceReceiverParam.Protocol = (byte)nameCheck.Tag;
                            configurationCellProtocol = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);
                        };

                        break;
                    }

                case ConfigurationCellType.PARAM_RD_LED:
                    {
                        // The LED row opens a nested settings page instead of a single editor; its
                        // edits are handled inside OpenLedSettings.
                        configurationSubPage = OpenLedSettings(configurationCell.NameCell);
                        break;
                    }

                case ConfigurationCellType.PARAM_RD_ACTIVE_STATE_LOGIC_IN:
                    {
                        editCheckListPage = new EditCheckListPage();
                        // Convert.ToInt32 maps the boolean level to 0 or 1 so it can be matched as
                        // a tag, and the chosen entry's TagBoolean is stored back as the new
                        // level.
                        editCheckListPage.Init(PRINERAStringConst.ArrayActiveStateOutput,
                                               Convert.ToInt32(_deviceReceiverParam!.ActiveLevelLogicIn),
                                               configurationCell.NameCell, string.Empty);

                        editCheckListPage.changeCheckItem = (nameCheck) =>
                        {
                            _deviceReceiverParam!.NeedUpdateAdd(configurationCell.bUpdate);
                            _deviceReceiverParam.ActiveLevelLogicIn = nameCheck.TagBoolean;
                            _configurationCellActiveStateLogicIn = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, PrineraUtility.BoolToIntString(_deviceReceiverParam.ActiveLevelLogicIn));
                        };
                        break;
                    }

                case ConfigurationCellType.PARAM_RD_TYPE_DEVICE_LOGIC_IN:
                    {
                        editCheckListPage = new EditCheckListPage();
                        // This row passes a two-line description array, while the other list
                        // editors here pass a single string.
                        string[] strDesc = {  AGResourcesTkrd.StringTypeDeviceLogicInDescLine0, AGResourcesTkrd.StringTypeDeviceLogicInDescLine1};
                        editCheckListPage.Init(PRINERAStringConst.ArrayTypeDeviceLogicInRd,
                                                (int)_deviceReceiverParam!.TypeDeviceLogicIn,
                                  configurationCell.NameCell, strDesc);

                        editCheckListPage.changeCheckItem = (nameCheck) =>
                        {
                            _deviceReceiverParam!.NeedUpdateAdd(configurationCell.bUpdate);
                            _deviceReceiverParam.TypeDeviceLogicIn = (TypeDeviceReceiverLogicIn)nameCheck.Tag;
                            _configurationCellTypeDeviceLogicIn = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);

                        };
                        break;
                    }

                case ConfigurationCellType.PARAM_RD_ACTIVE_STATE_LOGIC_OUT:
                    {
                        editCheckListPage = new EditCheckListPage();
                        // Uses the same 0-or-1 tag mapping as the input active level, applied to
                        // the output level.
                        editCheckListPage.Init(PRINERAStringConst.ArrayActiveStateOutput,
                                               Convert.ToInt32(_deviceReceiverParam!.ActiveLevelLogicOut),
                                               configurationCell.NameCell, string.Empty);

                        editCheckListPage.changeCheckItem = (nameCheck) =>
                        {
                            _deviceReceiverParam!.NeedUpdateAdd(configurationCell.bUpdate);
                            _deviceReceiverParam.ActiveLevelLogicOut = nameCheck.TagBoolean;
                            _configurationCellActiveStateLogicOut = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, PrineraUtility.BoolToIntString(_deviceReceiverParam.ActiveLevelLogicOut));
                        };
                        break;
                    }

                case ConfigurationCellType.PARAM_RD_TYPE_DEVICE_LOGIC_OUT:
                    {
                        editCheckListPage = new EditCheckListPage();
                        // The current output type is passed as its integer tag to preselect it,
                        // and the chosen tag is cast back to an enum when it is stored.
                        editCheckListPage.Init(
                                  PRINERAStringConst.ArrayTypeDeviceLogicOutRd,
                                               (int)_deviceReceiverParam!.TypeDeviceLogicOut,
                                  configurationCell.NameCell, AGResourcesTkrd.StringTypeDeviceLogicOutDesc);

                        editCheckListPage.changeCheckItem = (nameCheck) =>
                        {
                            _deviceReceiverParam!.NeedUpdateAdd(configurationCell.bUpdate);
                            _deviceReceiverParam.TypeDeviceLogicOut = (TypeDeviceReceiverLogicIn)nameCheck.Tag;
                            _configurationCellTypeDeviceLogicOut = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);
                        };
                        break;
                    }
            }

            return CreateItemTappedResult(editCheckListPage, editEntryPage, editStepperPage, configurationSubPage);
        }

        /// <summary>
        /// Wraps the same parameter object that the editors changed and marked through
        /// NeedUpdateAdd. When Update never received a DeviceReceiverParam, the wrapper is built
        /// from a message string instead.
        /// </summary>
        internal override BelleVan.Classes.DeviceBaseParamForWrite Write()
        {
            if (_deviceReceiverParam is not null)
            {
                return new BelleVan.Classes.DeviceBaseParamForWrite(_deviceReceiverParam);
            }

            return new BelleVan.Classes.DeviceBaseParamForWrite("deviceReceiverParam NULL");
        }

        /// <summary>
        /// Builds the LED sub-page. Its tap handler opens a yes/no editor for either sub-row. A
        /// choice sets the matching flag, refreshes the sub-row on the sub-page and recomputes the
        /// summary on the main LED row, so both pages show the same state. The editor is pushed
        /// through the sub-page's own navigation.
        /// </summary>
        ConfigurationSubPage OpenLedSettings(string title)
        {
            ConfigurationSubPage configurationSubPage = new ConfigurationSubPage();

            configurationSubPage.ItemTapped = (configurationCell) =>
            {
                EditCheckListPage? editCheckListPage = null;
                if (configurationCell.configurationCellType == ConfigurationCellType.PARAM_RD_LED_STAT0)
                {
                    editCheckListPage = new EditCheckListPage();
                    editCheckListPage.InitYesNo(
                                              _deviceReceiverParam!.IsLedStatSensors,
                                              configurationCell.NameCell, AGResourcesTkrd.StringIndicationStat1Info);
                    editCheckListPage.changeCheckItem = (nameCheck) =>
                    {
                        _deviceReceiverParam!.NeedUpdateAdd(configurationCell.bUpdate);
                        _deviceReceiverParam.IsLedStatSensors = nameCheck.TagBoolean;
                        _configurationCellLedStat0 = configurationSubPage.UpdateValueCell(configurationCell, nameCheck.Name);
                        _configurationCellLed = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, _configurationCellLed, GetValueLedStat());
                    };
                }
                else if (configurationCell.configurationCellType == ConfigurationCellType.PARAM_RD_LED_STAT1)
                {
                    editCheckListPage = new EditCheckListPage();
                    editCheckListPage.InitYesNo(
                                              _deviceReceiverParam!.IsLedStatMarkers,
                                              configurationCell.NameCell, AGResourcesTkrd.StringIndicationStat2Info);
                    editCheckListPage.changeCheckItem = (nameCheck) =>
                    {
                        _deviceReceiverParam!.NeedUpdateAdd(configurationCell.bUpdate);
                        _deviceReceiverParam.IsLedStatMarkers = nameCheck.TagBoolean;
                        _configurationCellLedStat1 = configurationSubPage.UpdateValueCell(configurationCell, nameCheck.Name);
                        _configurationCellLed = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, _configurationCellLed, GetValueLedStat());
                    };
                }

                if (editCheckListPage is not null)
                {
                    configurationSubPage.NavigationPushAsync(editCheckListPage);
                }
            };


            List<ConfigurationCellItem> subListConfigurationCellItem = new List<ConfigurationCellItem>();


            // Both sub-rows are rebuilt from the previous cells, with the current flag values
            // looked up in the yes/no table, so each opening shows the flags as they are at that
            // moment.
            _configurationCellLedStat0 = new ConfigurationCellItem(
                _configurationCellLedStat0,
                AGResourcesTkrd.StringIndicationStat1,
                PRINERAStringConst.SearchByTag(
                    PRINERAStringConst.ArrayYesNo,
                        _deviceReceiverParam!.IsLedStatSensors));

            _configurationCellLedStat1 = new ConfigurationCellItem(
                _configurationCellLedStat1,
                AGResourcesTkrd.StringIndicationStat2,
                PRINERAStringConst.SearchByTag(
                    PRINERAStringConst.ArrayYesNo,
                        _deviceReceiverParam!.IsLedStatMarkers));

            subListConfigurationCellItem.Add(_configurationCellLedStat0);
            subListConfigurationCellItem.Add(_configurationCellLedStat1);

            configurationSubPage.Init(title, subListConfigurationCellItem);

            return configurationSubPage;
        }

        /// <summary>
        /// Summarises the two LED flags for the main row. Both set gives "STAT1, STAT2", only the
        /// sensors flag gives "STAT1", only the markers flag gives "STAT2", and neither gives the
        /// localized No text. For example, sensors true and markers false returns "STAT1".
        /// </summary>
        string GetValueLedStat()
        {
            if (_deviceReceiverParam!.IsLedStatSensors && _deviceReceiverParam!.IsLedStatMarkers)
            {
                return "STAT1, STAT2";
            }
            else if (_deviceReceiverParam!.IsLedStatSensors)
            {
                return "STAT1";
            }
            else  if (_deviceReceiverParam!.IsLedStatMarkers)
            {
                return "STAT2";
            }
            return AGResources.StringNo;
        }
    }
}
