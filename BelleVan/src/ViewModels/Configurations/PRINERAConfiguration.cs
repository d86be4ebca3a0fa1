/*
 * Builds the settings list for a level sensor, opens an editor page for a tapped setting, and
 * returns the edited parameters for writing. The constructor decides which cells exist, using
 * firmware checks. Update must then receive a DeviceLlsParam before any cell is tapped, because
 * ItemTapped and every editor callback read and change that same deviceLlsParam object. Each
 * callback changes one field, flags the cell with NeedUpdateAdd and refreshes the visible text
 * through ConfigurationCellItem.UpdateValueCell. Write checks the frequency, calibration and level
 * pairs in that object and returns either the parameters or the first error message.
 */
using System.Text;
using BelleVan.Classes;
using BelleVan.MyElements;
using JalroLio;
using JalroLio.Devices;
using JalroLio.DevicesParam;
using JalroLio.Events;
using JalroLioPages;
using PrineraConsts;

using g = JalroLio.PRINERAStringConst;

namespace BelleVan.ViewModels.Configurations
{
    /// <summary>
    /// Configuration screen for the PRINERA level sensor. The constructor builds the cell list in
    /// section order and gates some cells by firmware. ItemTapped opens one editor per cell type
    /// and records each change in deviceLlsParam. Write validates the edits before returning them.
    /// </summary>
    class PRINERAConfiguration : LsConfigurationBase
    {
        /// <summary>
        /// Set only by Update, and null until then or when Update receives another parameter type.
        /// Editor callbacks change this object in place, so Write sees every accepted edit without
        /// any copy step.
        /// </summary>
        DeviceLlsParam? deviceLlsParam;

        /// <summary>
        /// Fills listConfigurationCellItem in display order, with a header cell before each group.
        /// Cells left out here stay out of the list, and Update checks Contains before it refreshes
        /// them, so a firmware gate here also decides which values Update shows.
        /// </summary>
        internal PRINERAConfiguration(IndividualSensorSettings individualSensorSettings) : base(individualSensorSettings)
        {
            // Header cells are built with only a title. They are never stored in a field, so
            // Update does not touch them.
            listConfigurationCellItem.Add(new ConfigurationCellItem(Resources.Strings.AGResources.StringCalibration.ToUpper()));
            listConfigurationCellItem.Add(configurationCellFullTank);
            listConfigurationCellItem.Add(configurationCellEmptyTank);

            listConfigurationCellItem.Add(new ConfigurationCellItem(Resources.Strings.AGResources.StringGeneralSettings.ToUpper()));
            // The identifier cell appears only when the firmware check for the 1.5.2 advertising
            // flag command passes. When it is absent, Update skips it through its Contains check.
            if (individualSensorSettings.CheckFW(TypePrefixFw.PRINERA, CMD.READ_ADVERT_FLAG_V1_5_2))
            {
                listConfigurationCellItem.Add(configurationCellBtId);
            }
            listConfigurationCellItem.Add(configurationCellAddr);
            listConfigurationCellItem.Add(configurationCellBaudRate);
            // Mode and interval are added or left out together. Both were built with
            // Consts.CMD_RD_WR_AUTO_ISSUE, so they form one pair.
            if (individualSensorSettings.CheckFW(TypePrefixFw.PRINERA, CMD.READ_MODE_AUTO_ISSUE_DATA_V1_5_0))
            {
                listConfigurationCellItem.Add(configurationCellAutomaticDataTransfer);
                listConfigurationCellItem.Add(configurationCellAutoTransferInterval);
            }
            listConfigurationCellItem.Add(configurationCellProtocol);
            listConfigurationCellItem.Add(configurationCellIntervalAveraging);
            listConfigurationCellItem.Add(configurationCellFormatIndications);
            // Firmware that passes the 1.5.5 check gets separate min and max level cells and never
            // gets the range cell, even if the 1.3.6 check would also pass. Only older firmware
            // that passes 1.3.6 falls through to the single range list.
            if (individualSensorSettings.CheckFW(TypePrefixFw.PRINERA, CMD.READ_PINENABLE_MIN_MAX_LVL_WRITE_LOGS_BUZER_V1_5_5))
            {
                listConfigurationCellItem.Add(configurationCellMinLevel);
                listConfigurationCellItem.Add(configurationCellMaxLevel);
            }
            else if (individualSensorSettings.CheckFW(TypePrefixFw.PRINERA, CMD.READ_RANGE_OUT_V1_3_6))
            {
                listConfigurationCellItem.Add(configurationCellRange);
            }

            listConfigurationCellItem.Add(new ConfigurationCellItem(Resources.Strings.AGResources.StringFrequencyOutput.ToUpper()));
            listConfigurationCellItem.Add(configurationCellTypeOutputSignal);
            listConfigurationCellItem.Add(configurationCellFrequencyFullTank);
            listConfigurationCellItem.Add(configurationCellFrequencyEmptyTank);

            // Same 1.5.5 check as above, so the monitor section (PIN enable, PIN, data format)
            // appears exactly when the min/max level cells do.
            if (individualSensorSettings.CheckFW(TypePrefixFw.PRINERA, CMD.READ_PINENABLE_MIN_MAX_LVL_WRITE_LOGS_BUZER_V1_5_5))
            {
                listConfigurationCellItem.Add(new ConfigurationCellItem(Resources.Strings.AGResources.StringPRINERAMonitorSettings.ToUpper()));
                listConfigurationCellItem.Add(configurationCellPinEnabled);
                listConfigurationCellItem.Add(configurationCellPin);
                listConfigurationCellItem.Add(configurationCellAdFormat);
            }

            // The password cell is always added, whatever the firmware.
            listConfigurationCellItem.Add(new ConfigurationCellItem(Resources.Strings.AGResources.StringProtection.ToUpper()));
            listConfigurationCellItem.Add(configurationCellPassword);
        }

        /// <summary>
        /// Each cell starts with "0" as placeholder text until Update writes the device value into
        /// it. The third argument is the command constant the cell is bound to.
        /// </summary>
        ConfigurationCellItem configurationCellFullTank = new(Resources.Strings.AGResources.StringFullTank, "0", Consts.CMD_RD_WR_FULLTANK, ConfigurationCellType.PARAM_FULL_TANK);
        ConfigurationCellItem configurationCellEmptyTank = new(Resources.Strings.AGResources.StringEmptyTank, "0", Consts.CMD_RD_WR_EMPTY, ConfigurationCellType.PARAM_EMPTY_TANK);
        ConfigurationCellItem configurationCellAddr = new(Resources.Strings.AGResources.StringNetworkAddress, "0", Consts.CMD_RD_WR_ADDR, ConfigurationCellType.PARAM_ADDRESS_LLS);
        ConfigurationCellItem configurationCellBaudRate = new(Resources.Strings.AGResources.StringBaudRate, "0", Consts.CMD_RD_WR_SPEED_BYTE, ConfigurationCellType.PARAM_BAUDRATE);
        ConfigurationCellItem configurationCellProtocol = new(Resources.Strings.AGResources.StringFormatModbus, "0", Consts.CMD_RD_WR_PROTOCOL, ConfigurationCellType.PARAM_PROTOCOL);
        /// <summary>
        /// The constructor never adds the averaging method cell. Update inserts it after the
        /// protocol cell only while typeAveraging is non-zero, and removes it again when
        /// typeAveraging returns to 0.
        /// </summary>
        ConfigurationCellItem configurationCellAveragingMethod = new(Resources.Strings.AGResources.StringAveragingMethod, "0", Consts.CMD_RD_WR_TYPE_AVERAGING, ConfigurationCellType.PARAM_AVERAGING_TYPE);
        ConfigurationCellItem configurationCellIntervalAveraging = new(Resources.Strings.AGResources.StringAveragingInterval, "0", Consts.CMD_RD_WR_AVERAGE_TIME, ConfigurationCellType.PARAM_TIME_AVERAGING);
        ConfigurationCellItem configurationCellFormatIndications = new(Resources.Strings.AGResources.StringReadingsFormat, "0", Consts.CMD_RD_WR_OUT_FORMAT, ConfigurationCellType.PARAM_OUT_FORMAT);
        ConfigurationCellItem configurationCellRange = new(Resources.Strings.AGResources.StringRange, "0", Consts.CMD_RD_WR_RANGE_OUT, ConfigurationCellType.PARAM_RANGE_OUT);
        ConfigurationCellItem configurationCellTypeOutputSignal = new(Resources.Strings.AGResources.StringOutputSignalType, "0", Consts.CMD_RD_WR_OUT_FREQ_MODE, ConfigurationCellType.PARAM_TYPE_OUT_FREQ_MODE);
        ConfigurationCellItem configurationCellFrequencyFullTank = new(Resources.Strings.AGResources.StringFullTankFrequency, "0", Consts.CMD_RD_WR_FLOAT_FULLTANK, ConfigurationCellType.PARAM_FREQ_FULL_TANK);
        ConfigurationCellItem configurationCellFrequencyEmptyTank = new(Resources.Strings.AGResources.StringEmptyTankFrequency, "0", Consts.CMD_RD_WR_FLOAT_EMPTY, ConfigurationCellType.PARAM_FREQ_EMPTY_TANK);
        /// <summary>
        /// Starts empty, and Update never writes into it, so the device password is never shown in
        /// the list.
        /// </summary>
        ConfigurationCellItem configurationCellPassword = new(Resources.Strings.AGResources.StringPassword, String.Empty, (byte)EParamCommonWrite.GetSetPass, ConfigurationCellType.PARAM_PASS_BT);
        /// <summary>
        /// The placeholder is seven dashes. An empty identifier is shown this way, matching the
        /// 7-byte buffer that the identifier editor writes.
        /// </summary>
        ConfigurationCellItem configurationCellBtId = new(Resources.Strings.AGResources.StringIdentifier, "-------", (byte)EParamCommonWrite.GetSetBtId, ConfigurationCellType.PARAM_BT_ID);
        ConfigurationCellItem configurationCellAutomaticDataTransfer = new(Resources.Strings.AGResources.StringAutomaticDataTransfer, "0", Consts.CMD_RD_WR_AUTO_ISSUE, ConfigurationCellType.PARAM_AUTO_ISSUE_MODE);
        /// <summary>
        /// Built with the same command constant as the automatic transfer mode cell; only the cell
        /// type tells the two apart.
        /// </summary>
        ConfigurationCellItem configurationCellAutoTransferInterval = new(Resources.Strings.AGResources.StringAutoTransferInterval, "0", Consts.CMD_RD_WR_AUTO_ISSUE, ConfigurationCellType.PARAM_AUTO_ISSUE_INTERVAL);

        /// <summary>
        /// Min and max levels share Consts.CMD_RD_WR_RANGE_MA. The min cell edits rangeOutEmpty and
        /// the max cell edits rangeOutFull.
        /// </summary>
        ConfigurationCellItem configurationCellMinLevel = new(Resources.Strings.AGResources.StringMinLevel, "0", Consts.CMD_RD_WR_RANGE_MA, ConfigurationCellType.PARAM_RANGE_OUT_FULL_MIN);
        ConfigurationCellItem configurationCellMaxLevel = new(Resources.Strings.AGResources.StringMaxLevel, "0", Consts.CMD_RD_WR_RANGE_MA, ConfigurationCellType.PARAM_RANGE_OUT_FULL_MAX);
        /// <summary>
        /// The PIN activation and data format cells share (byte)EParamCommonWrite.OptionPRINERAMonitor.
        /// </summary>
        ConfigurationCellItem configurationCellPinEnabled = new(Resources.Strings.AGResources.StringPINActivation, "0", (byte)EParamCommonWrite.OptionPRINERAMonitor, ConfigurationCellType.PARAM_PIN_BT_ENABLED);
        ConfigurationCellItem configurationCellAdFormat = new(Resources.Strings.AGResources.StringDataFormat, "0", (byte)EParamCommonWrite.OptionPRINERAMonitor, ConfigurationCellType.PARAM_PIN_BT_DATA_FORMAT);
        ConfigurationCellItem configurationCellPin = new(Resources.Strings.AGResources.StringPIN, "0", (byte)EParamCommonWrite.GetSetPin, ConfigurationCellType.PARAM_PIN_BT_PIN);

        /// <summary>
        /// Picks one editor by cell type, seeds it from deviceLlsParam and attaches a callback that
        /// writes the choice back. Every branch uses deviceLlsParam with the null-forgiving
        /// operator, so Update must have run with a DeviceLlsParam first. Only one of the three
        /// page variables is set, and a cell type with no case returns whatever
        /// CreateItemTappedResult makes of three nulls.
        /// </summary>
        internal override BaseEditPage? ItemTapped(ConfigurationCellItem configurationCell, BaseDeviceBle deviceLls)
        {
            // The placeholder colour is read once from the application resources and passed to
            // every entry page built below.
            Microsoft.Maui.Graphics.Color TextHint = (Microsoft.Maui.Graphics.Color)Application.Current!.Resources["TextPlaceholderColor"];
            EditCheckListPage? editCheckListPage = null;
            EditEntryPage? editEntryPage = null;
            EditStepperPage? editStepperPage = null;

            switch (configurationCell.configurationCellType)
            {
                case ConfigurationCellType.PARAM_BAUDRATE:
                    editCheckListPage = new();
                    // The current baudRate is passed as the selected value, so that value has to
                    // match a tag in g.ArrayBaudRate for the list to open with the right item
                    // selected.
                    editCheckListPage.Init(g.ArrayBaudRate, (int)deviceLlsParam!.baudRate, configurationCell.NameCell, String.Empty);
                    editCheckListPage.changeCheckItem = new EditCheckListPage.ChangeCheckItem((nameCheck) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.baudRate = (uint)nameCheck.Tag;

                        // Unlike the other list cells, this one shows the numeric baud rate, not
                        // the chosen item's Name, which matches how Update fills it.
                        configurationCellBaudRate = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, deviceLlsParam.baudRate.ToString());
                    });
                    break;
                case ConfigurationCellType.PARAM_PROTOCOL:
                    editCheckListPage = new();

                    NameCheck[] FormatModebus;
                    // Firmware that passes the 1.6.0 check gets the longer protocol list. Update
                    // looks up the label in ArrayFormatModbus_1_60 whatever the firmware.
                    if (_individualSensorSettings!.CheckFW(TypePrefixFw.PRINERA, CMD.WRITE_VISCOSITY_FILTR_V1_6_0))
                    {
                        FormatModebus = g.ArrayFormatModbus_1_60;
                    }
                    else
                    {
                        FormatModebus = g.ArrayFormatModbus;
                    }

                    editCheckListPage.Init(FormatModebus, deviceLlsParam!.protocol, configurationCell.NameCell, String.Empty);
                    editCheckListPage.changeCheckItem = new EditCheckListPage.ChangeCheckItem((nameCheck) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.protocol = (byte)nameCheck.Tag;

                        configurationCellProtocol = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);
                    });
                    break;
                case ConfigurationCellType.PARAM_AVERAGING_TYPE:
                    editCheckListPage = new();
                    editCheckListPage.Init(g.ArrayTypeAveraging, (int)deviceLlsParam!.typeAveraging, configurationCell.NameCell, String.Empty);
                    editCheckListPage.changeCheckItem = new EditCheckListPage.ChangeCheckItem((nameCheck) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.typeAveraging = (byte)nameCheck.Tag;

                        configurationCellAveragingMethod = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);
                        // Type 0 labels the interval cell as an averaging interval, and any other
                        // type labels it as a weight factor. The stored AveragingTime is then
                        // forced into the continuous range so that the interval cell and its
                        // stepper stay consistent with the new type.
                        if (deviceLlsParam.typeAveraging == 0)
                        {
                            configurationCellIntervalAveraging.NameCell = Resources.Strings.AGResources.StringAveragingInterval;
                        }
                        else
                        {
                            configurationCellIntervalAveraging.NameCell = Resources.Strings.AGResources.StringWeightFactorPr;
                            // Clamping also flags the interval cell for update, because its value
                            // changed without the user opening it. Example: a value below
                            // AveragingTimeContinious_Min is raised to that minimum and flagged; a
                            // value already inside the range is left alone and not flagged.
                            if (deviceLlsParam.AveragingTime < PRINERAConfigConst.AveragingTimeContinious_Min)
                            {
                                deviceLlsParam.AveragingTime = PRINERAConfigConst.AveragingTimeContinious_Min;
                                deviceLlsParam.NeedUpdateAdd(configurationCellIntervalAveraging.bUpdate);
                            }
                            else if (deviceLlsParam.AveragingTime > PRINERAConfigConst.AveragingTimeContinious_Max)
                            {
                                deviceLlsParam.AveragingTime = PRINERAConfigConst.AveragingTimeContinious_Max;
                                deviceLlsParam.NeedUpdateAdd(configurationCellIntervalAveraging.bUpdate);
                            }
                        }

                        // Refreshes the interval cell's text even when nothing was clamped, so the
                        // renamed label appears at once.
                        configurationCellIntervalAveraging = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellIntervalAveraging, deviceLlsParam.AveragingTime.ToString());
                    });
                    break;
                case ConfigurationCellType.PARAM_OUT_FORMAT:
                    editCheckListPage = new();
                    editCheckListPage.Init(g.ArrayFormatIndications, (int)deviceLlsParam!.outFormat, configurationCell.NameCell, String.Empty);
                    editCheckListPage.changeCheckItem = new EditCheckListPage.ChangeCheckItem((nameCheck) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.outFormat = (byte)nameCheck.Tag;

                        configurationCellFormatIndications = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);
                    });
                    break;
                case ConfigurationCellType.PARAM_RANGE_OUT:
                    editCheckListPage = new();
                    editCheckListPage.Init(g.ArrayRange, (int)deviceLlsParam!.rangeOut, configurationCell.NameCell, String.Empty);
                    editCheckListPage.changeCheckItem = new EditCheckListPage.ChangeCheckItem((nameCheck) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.rangeOut = (byte)nameCheck.Tag;

                        configurationCellRange = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);
                    });
                    break;
                case ConfigurationCellType.PARAM_TYPE_OUT_FREQ_MODE:
                    editCheckListPage = new();
                    editCheckListPage.Init(g.ArrayTypeOutputSignal, deviceLlsParam!.outFreqMode, configurationCell.NameCell, String.Empty);
                    editCheckListPage.changeCheckItem = new EditCheckListPage.ChangeCheckItem((nameCheck) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.outFreqMode = (byte)nameCheck.Tag;

                        configurationCellTypeOutputSignal = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);
                    });
                    break;
                case ConfigurationCellType.PARAM_FREQ_FULL_TANK:
                    editEntryPage = new();
                    editEntryPage.changeEntryItem = new EditEntryPage.ChangeEntryItem((newTag) =>
                    {
                        // Text that is not an integer, such as "12a", changes nothing and returns
                        // false. An integer is always stored and flagged, even outside
                        // FrequencyWorkMin..FrequencyWorkMax.
                        if (Int32.TryParse(newTag, out int intValue))
                        {
                            bool goodvalue = PRINERAConfigConst.FrequencyWorkMin <= intValue && intValue <= PRINERAConfigConst.FrequencyWorkMax;
                            deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                            deviceLlsParam.freqFullTank = intValue;

                            // goodvalue is passed to UpdateValueCell along with the text, so an
                            // out-of-range number still reaches the cell and deviceLlsParam. Write
                            // later refuses it with StringInvalidFullTankFrequency.
                            configurationCellFrequencyFullTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, deviceLlsParam.freqFullTank.ToString(), goodvalue);

                            // Returns whether the number lies in the working range; the entry page
                            // receives false for an out-of-range value even though it was stored.
                            return goodvalue;
                        }
                        return false;
                    });

                    editEntryPage.Init(deviceLlsParam!.freqFullTank.ToString(), Keyboard.Numeric, TextHint, String.Empty, configurationCell.NameCell, String.Empty, String.Empty, Resources.Strings.AGResources.StringFrequencyRange, false, 4, null, true);
                    break;
                case ConfigurationCellType.PARAM_FREQ_EMPTY_TANK:
                    editEntryPage = new();
                    editEntryPage.changeEntryItem = new EditEntryPage.ChangeEntryItem((newTag) =>
                    {
                        if (Int32.TryParse(newTag, out int intValue))
                        {
                            // Same rule as for the full-tank frequency: any parsed integer is
                            // stored, and goodvalue only decides the cell state and the return
                            // value.
                            bool goodvalue = PRINERAConfigConst.FrequencyWorkMin <= intValue && intValue <= PRINERAConfigConst.FrequencyWorkMax;
                            deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                            deviceLlsParam.freqEmptyTank = intValue;

                            configurationCellFrequencyEmptyTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, deviceLlsParam.freqEmptyTank.ToString(), goodvalue);

                            return goodvalue;
                        }
                        return false;
                    });

                    editEntryPage.Init(deviceLlsParam!.freqEmptyTank.ToString(), Keyboard.Numeric, TextHint, String.Empty, configurationCell.NameCell, String.Empty, String.Empty, Resources.Strings.AGResources.StringFrequencyRange, false, 4, null, true);
                    break;
                case ConfigurationCellType.PARAM_FULL_TANK:
                    editEntryPage = new();
                    editEntryPage.changeEntryItem = new EditEntryPage.ChangeEntryItem((newTag) =>
                    {
                        // UInt32.TryParse rejects negatives and text, so "-5" or "" leaves
                        // fullTank unchanged and returns false. Any accepted value is stored with
                        // no range check here.
                        if (UInt32.TryParse(newTag, out UInt32 iValue))
                        {
                            deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                            deviceLlsParam.fullTank = iValue;
                            configurationCellFullTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, deviceLlsParam.fullTank.ToString());
                            return true;
                        }
                        return false;
                    });

                    EmptyFullTankView emptyFullTankViewF = new();
                    // rawFreq at the time of tapping is passed as extra text, and
                    // emptyFullTankViewF is embedded in the page so the live reading can be shown
                    // next to the calibration value.
                    editEntryPage.Init(deviceLlsParam!.fullTank.ToString(), Keyboard.Numeric, TextHint, String.Empty, configurationCell.NameCell, String.Empty, deviceLlsParam.rawFreq.ToString(), String.Empty, true, 6, emptyFullTankViewF, false);

                    // Gets the connection event source for this device. Its events feed the page
                    // with fresh readings while the calibration editor is open.
                    ManagerConnectEvent mceF = BluetoothService.GetManagerConnectEvent(deviceLls!);
                    EventHandler<UpdateConnectEventArgs> ufcFull = new((sender, e) =>
                    {
                        if (e.IsConnect)
                        {
                            // The pattern variable shadows the field: this block reads the
                            // incoming live parameters, not the ones being edited, so new readings
                            // never overwrite the user's entry in deviceLlsParam.
                            if (e.DeviceBaseParam is DeviceLlsParam deviceLlsParam)
                            {
                                editEntryPage.UpdateValue(deviceLlsParam.rawFreq.ToString());
                                emptyFullTankViewF.UpdateValue(e.IsConnect, deviceLlsParam);
                            }
                        }
                    });
                    // Handlers are attached on Appearing and detached on Disappearing, so readings
                    // flow only while the page is visible. Each appearance adds them again after
                    // the previous disappearance removed them.
                    editEntryPage.Appearing += (_, _) =>
                    {
                        mceF.UpdateFormConnect += ufcFull;
                        mceF.UpdateFormConfig += emptyFullTankViewF.UpdateConnect;
                    };
                    editEntryPage.Disappearing += (_, _) =>
                    {
                        mceF.UpdateFormConnect -= ufcFull;
                        mceF.UpdateFormConfig -= emptyFullTankViewF.UpdateConnect;
                    };
                    break;
                // Mirror of the full-tank case with its own view and handler instances, so the two
                // calibration pages never share subscriptions.
                case ConfigurationCellType.PARAM_EMPTY_TANK:
                    editEntryPage = new();
                    editEntryPage.changeEntryItem = new EditEntryPage.ChangeEntryItem((newTag) =>
                    {
                        if (UInt32.TryParse(newTag, out UInt32 iValue))
                        {
                            deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                            deviceLlsParam.emptyTank = iValue;
                            configurationCellEmptyTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, deviceLlsParam.emptyTank.ToString());
                            return true;
                        }
                        return false;
                    });

                    EmptyFullTankView emptyFullTankView = new();
                    editEntryPage.Init(deviceLlsParam!.emptyTank.ToString(), Keyboard.Numeric, TextHint, String.Empty, configurationCell.NameCell, String.Empty, deviceLlsParam.rawFreq.ToString(), String.Empty, true, 6, emptyFullTankView, false);

                    ManagerConnectEvent mce = BluetoothService.GetManagerConnectEvent(deviceLls!);
                    EventHandler<UpdateConnectEventArgs> ufcEmpty = new((sender, e) =>
                    {
                        if (e.IsConnect)
                        {
                            if (e.DeviceBaseParam is DeviceLlsParam deviceLlsParam)
                            {
                                editEntryPage.UpdateValue(deviceLlsParam.rawFreq.ToString());
                                emptyFullTankView.UpdateValue(e.IsConnect, deviceLlsParam);
                            }
                        }
                    });
                    editEntryPage.Appearing += (_, _) =>
                    {
                        mce.UpdateFormConnect += ufcEmpty;
                        mce.UpdateFormConfig += emptyFullTankView.UpdateConnect;
                    };
                    editEntryPage.Disappearing += (_, _) =>
                    {
                        mce.UpdateFormConnect -= ufcEmpty;
                        mce.UpdateFormConfig -= emptyFullTankView.UpdateConnect;
                    };
                    break;
                case ConfigurationCellType.PARAM_PASS_BT:
                    editEntryPage = new();
                    editEntryPage.changeEntryItem = new EditEntryPage.ChangeEntryItem((newTag) =>
                    {
                        // The password must first pass CheckValidPassword for this device's serial
                        // number. Its UTF-8 encoding must then be exactly LSConst.SIZE_PASSWORD
                        // bytes long.
                        if (CheckValidPassword(newTag, deviceLls!.SerialNumberLLS))
                        {
                            try
                            {
                                byte[] chrArray = Encoding.UTF8.GetBytes(newTag);
                                // The check is on bytes, not characters, so a multi-byte character
                                // can push an otherwise correct-length password over the limit.
                                if (chrArray.Length == LSConst.SIZE_PASSWORD)
                                {
                                    deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                                    deviceLlsParam.NewPassArray = chrArray;
                                    return true;
                                }
                            }
                            catch
                            {
                                // do nothing
                            }
                        }

                        // Every rejected password clears the update flag, so an earlier accepted
                        // password is not sent when a later try fails. NewPassArray itself keeps
                        // its last accepted value.
                        deviceLlsParam.NeedUpdateRemove(configurationCell.bUpdate);
                        return false;
                    });

                    // The entry starts empty, so the current password is never pre-filled, and
                    // input length is capped at LSConst.SIZE_PASSWORD.
                    editEntryPage.Init(String.Empty, Keyboard.Text, TextHint, Resources.Strings.AGResources.StringPassword, configurationCell.NameCell, String.Empty, String.Empty, Resources.Strings.AGResources.StringPasswordDesc, false, LSConst.SIZE_PASSWORD, null, true);
                    break;
                case ConfigurationCellType.PARAM_ADDRESS_LLS:
                    editStepperPage = new();
                    // The stepper limits the address to AdressMin..AdressMax. The callback then
                    // narrows it to a byte without any further check.
                    editStepperPage.Init(deviceLlsParam!.addr, configurationCell.NameCell, PRINERAConfigConst.AdressMin, PRINERAConfigConst.AdressMax, Resources.Strings.AGResources.StringDescNetworkAddress);

                    editStepperPage.changeStepperItem = new Action<int>((newTag) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.addr = (byte)newTag;

                        configurationCellAddr = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, deviceLlsParam.addr.ToString());
                    });
                    break;
                case ConfigurationCellType.PARAM_TIME_AVERAGING:
                    editStepperPage = new();
                    // The averaging type chosen earlier decides the stepper range: discrete bounds
                    // with a description for type 0, and continuous bounds for any other type,
                    // which is the same range the type change clamps to.
                    if (deviceLlsParam!.typeAveraging == 0)
                    {
                        editStepperPage.Init(deviceLlsParam.AveragingTime, configurationCell.NameCell, PRINERAConfigConst.AveragingTimeDiscrete_Min, PRINERAConfigConst.AveragingTimeDiscrete_Max, Resources.Strings.AGResources.StringDescAveragingInterval);
                    }
                    else
                    {
                        editStepperPage.Init(deviceLlsParam.AveragingTime, configurationCell.NameCell, PRINERAConfigConst.AveragingTimeContinious_Min, PRINERAConfigConst.AveragingTimeContinious_Max);
                    }

                    editStepperPage.changeStepperItem = new Action<int>((newTag) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        // The stepper value is narrowed to ushort, so the stepper bounds must stay
                        // within 0..65535.
                        deviceLlsParam.AveragingTime = (ushort)newTag;

                        configurationCellIntervalAveraging = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, deviceLlsParam.AveragingTime.ToString());
                    });
                    break;
                case ConfigurationCellType.PARAM_BT_ID:
                    editEntryPage = new();
                    editEntryPage.changeEntryItem = new EditEntryPage.ChangeEntryItem((newTag) =>
                    {
                        // Accepts 0 to 7 characters. Example: "AB12" has 4 characters and encodes
                        // to 4 bytes, so it is copied into a new 7-byte array whose last 3 bytes
                        // stay zero. "ABCDEFGH" with 8 characters is rejected.
                        if (newTag.Length < 8)
                        {
                            if (newTag.Length > 0)
                            {
                                byte[] chrArray = Encoding.UTF8.GetBytes(newTag);
                                // Equal byte and character counts accept only characters that
                                // encode to one UTF-8 byte each. A character such as 'é' (2 bytes)
                                // makes the counts differ and the input is rejected.
                                if (chrArray.Length == newTag.Length)
                                {
                                    deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                                    deviceLlsParam.arrayBtId = new byte[7];
                                    Array.Copy(chrArray, deviceLlsParam.arrayBtId, chrArray.Length);

                                    configurationCellBtId = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, newTag);
                                    return true;
                                }
                            }
                            else
                            {
                                // Empty input is accepted: it stores an all-zero 7-byte identifier
                                // and shows the dash placeholder, as Update does when
                                // GetStringBtId returns an empty string.
                                deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                                deviceLlsParam.arrayBtId = new byte[7];
                                configurationCellBtId = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, "-------");
                                return true;
                            }
                        }
                        return false;
                    });

                    // The current identifier is pre-filled, and input is limited to 7 characters
                    // to match the byte array built above.
                    editEntryPage.Init(deviceLlsParam!.GetStringBtId(), Keyboard.Text, TextHint, Resources.Strings.AGResources.StringIdentifier, configurationCell.NameCell, String.Empty, String.Empty, Resources.Strings.AGResources.StringDescIdentifier, false, 7, null, true);
                    break;
                case ConfigurationCellType.PARAM_AUTO_ISSUE_MODE:
                    editCheckListPage = new();
                    // The stored mode is passed as the selected value, so it should match a tag in
                    // g.ArrayModeAutoIssue.
                    editCheckListPage.Init(g.ArrayModeAutoIssue, (int)deviceLlsParam!.modeAutoIssue, configurationCell.NameCell, String.Empty);
                    editCheckListPage.changeCheckItem = new EditCheckListPage.ChangeCheckItem((nameCheck) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.modeAutoIssue = (byte)nameCheck.Tag;

                        configurationCellAutomaticDataTransfer = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);
                    });
                    break;
                case ConfigurationCellType.PARAM_AUTO_ISSUE_INTERVAL:
                    editStepperPage = new();
                    // Bounded by AutoIssueMin..AutoIssueMax. The value is stored as an int with no
                    // narrowing, unlike the other stepper fields.
                    editStepperPage.Init(deviceLlsParam!.intervalIssue, configurationCell.NameCell, PRINERAConfigConst.AutoIssueMin, PRINERAConfigConst.AutoIssueMax, Resources.Strings.AGResources.StringDescAutoTransferInverval);

                    editStepperPage.changeStepperItem = new Action<int>((newTag) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.intervalIssue = newTag;

                        configurationCellAutoTransferInterval = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, deviceLlsParam.intervalIssue.ToString());
                    });
                    break;

                case ConfigurationCellType.PARAM_RANGE_OUT_FULL_MIN:
                    editStepperPage = new();
                    // The min level cell reads and writes rangeOutEmpty, and the max level cell
                    // below uses rangeOutFull. Both share RangeMin..RangeMax, and equality between
                    // them is rejected only in Write.
                    editStepperPage.Init(deviceLlsParam!.rangeOutEmpty, configurationCell.NameCell, PRINERAConfigConst.RangeMin, PRINERAConfigConst.RangeMax);

                    editStepperPage.changeStepperItem = new Action<int>((newTag) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.rangeOutEmpty = (ushort)newTag;

                        configurationCellMinLevel = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, deviceLlsParam.rangeOutEmpty.ToString());
                    });
                    break;
                case ConfigurationCellType.PARAM_RANGE_OUT_FULL_MAX:
                    editStepperPage = new();
                    editStepperPage.Init(deviceLlsParam!.rangeOutFull, configurationCell.NameCell, PRINERAConfigConst.RangeMin, PRINERAConfigConst.RangeMax);

                    editStepperPage.changeStepperItem = new Action<int>((newTag) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.rangeOutFull = (ushort)newTag;

                        configurationCellMaxLevel = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, deviceLlsParam.rangeOutFull.ToString());
                    });
                    break;
                case ConfigurationCellType.PARAM_PIN_BT_DATA_FORMAT:
                    editCheckListPage = new();
                    // The bool oldAdvertising is turned into 0 or 1 to select the item in
                    // g.ArrayFormatAdvertising. The callback turns the chosen tag back, where any
                    // non-zero tag gives true.
                    editCheckListPage.Init(g.ArrayFormatAdvertising, Convert.ToInt32(deviceLlsParam!.oldAdvertising), configurationCell.NameCell, String.Empty);
                    editCheckListPage.changeCheckItem = new EditCheckListPage.ChangeCheckItem((nameCheck) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.oldAdvertising = Convert.ToBoolean(nameCheck.Tag);

                        configurationCellAdFormat = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);
                    });
                    break;
                case ConfigurationCellType.PARAM_PIN_BT_PIN:
                    editEntryPage = new();
                    editEntryPage.changeEntryItem = new EditEntryPage.ChangeEntryItem((newTag) =>
                    {
                        // Requires PRINERAConfigConst.CheckPin, one UTF-8 byte per character, and
                        // exactly LSConst.SIZE_PIN characters. Any other input returns false
                        // without changing the stored pin.
                        if (PRINERAConfigConst.CheckPin(newTag))
                        {
                            byte[] chrArray = Encoding.UTF8.GetBytes(newTag);
                            if (chrArray.Length == newTag.Length && chrArray.Length == LSConst.SIZE_PIN)
                            {
                                deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                                deviceLlsParam.pin = new byte[LSConst.SIZE_PIN];
                                Array.Copy(chrArray, deviceLlsParam.pin, chrArray.Length);

                                configurationCellPin = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, newTag);
                                return true;
                            }
                        }
                        return false;
                    });

                    editEntryPage.Init(deviceLlsParam!.GetStringBtPin(), Keyboard.Text, TextHint, Resources.Strings.AGResources.StringPIN, configurationCell.NameCell, String.Empty, String.Empty, String.Empty, false, LSConst.SIZE_PIN, null, true);
                    break;
                case ConfigurationCellType.PARAM_PIN_BT_ENABLED:
                    editCheckListPage = new();
                    // A yes/no list seeded straight from the current bool; the chosen item's
                    // TagBoolean becomes pinEnabled.
                    editCheckListPage.InitYesNo(deviceLlsParam!.pinEnabled, configurationCell.NameCell, String.Empty);
                    editCheckListPage.changeCheckItem = new EditCheckListPage.ChangeCheckItem((nameCheck) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.pinEnabled = nameCheck.TagBoolean;

                        configurationCellPinEnabled = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);
                    });
                    break;

            }

            // Hands the one page that was built (the others stay null) to the base class, which
            // turns it into the page to show.
            return CreateItemTappedResult(editCheckListPage, editEntryPage, editStepperPage, null);
        }


        /// <summary>
        /// Takes fresh parameters from the device and rewrites every shown cell. Cells the
        /// constructor left out are skipped through Contains, and only the averaging method cell is
        /// added or removed here.
        /// </summary>
        internal override void Update(DeviceBaseParam deviceBaseParam)
        {
            // Stores the parameters for ItemTapped and Write to share. A parameter of another type
            // leaves the field null and skips all refreshing.
            deviceLlsParam = deviceBaseParam as DeviceLlsParam;
            if (deviceLlsParam != null)
            {
                configurationCellFullTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellFullTank, deviceLlsParam.fullTank.ToString());
                configurationCellEmptyTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellEmptyTank, deviceLlsParam.emptyTank.ToString());
                configurationCellAddr = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellAddr, deviceLlsParam.addr.ToString());
                configurationCellBaudRate = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellBaudRate, deviceLlsParam.baudRate.ToString());
                // The protocol label is always looked up in the 1.6.0 list, whatever the firmware.
                // For older firmware this assumes the shared tags give the same names.
                configurationCellProtocol = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellProtocol, g.SearchByTag(g.ArrayFormatModbus_1_60, deviceLlsParam.protocol));

                if (deviceLlsParam.typeAveraging != 0)
                {
                    if (!listConfigurationCellItem.Contains(configurationCellAveragingMethod))
                    {
                        // IndexOf plus one places the method cell right after the protocol cell,
                        // which is in the list from the constructor, so the averaging group stays
                        // together.
                        int index = listConfigurationCellItem.IndexOf(configurationCellProtocol) + 1;
                        listConfigurationCellItem.Insert(index, configurationCellAveragingMethod);
                    }
                    configurationCellAveragingMethod = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellAveragingMethod, g.SearchByTag(g.ArrayTypeAveraging, deviceLlsParam.typeAveraging));
                }
                else
                {
                    // Remove does nothing when the cell is already absent, so calling Update again
                    // with type 0 is harmless.
                    listConfigurationCellItem.Remove(configurationCellAveragingMethod);
                }


                // Uses the same label rule as the averaging-type editor: 0 means interval,
                // anything else means weight factor.
                configurationCellIntervalAveraging.NameCell = (deviceLlsParam.typeAveraging == 0) ? Resources.Strings.AGResources.StringAveragingInterval : Resources.Strings.AGResources.StringWeightFactorPr;
                configurationCellIntervalAveraging = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellIntervalAveraging, deviceLlsParam.AveragingTime.ToString()); ;

                configurationCellFormatIndications = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellFormatIndications, g.SearchByTag(g.ArrayFormatIndications, deviceLlsParam.outFormat));
                // The range cell exists only for firmware that passes 1.3.6 but not 1.5.5, so the
                // check skips it for other firmware.
                if (listConfigurationCellItem.Contains(configurationCellRange))
                {
                    configurationCellRange = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellRange, g.SearchByTag(g.ArrayRange, deviceLlsParam.rangeOut));
                }

                if (listConfigurationCellItem.Contains(configurationCellMinLevel))
                {
                    configurationCellMinLevel = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellMinLevel, deviceLlsParam.rangeOutEmpty.ToString());
                }

                if (listConfigurationCellItem.Contains(configurationCellMaxLevel))
                {
                    configurationCellMaxLevel = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellMaxLevel, deviceLlsParam.rangeOutFull.ToString());
                }


                configurationCellTypeOutputSignal = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellTypeOutputSignal, g.SearchByTag(g.ArrayTypeOutputSignal, deviceLlsParam.outFreqMode));

                // Device values are shown with the good flag set, unlike user edits, which pass
                // the result of their range check.
                configurationCellFrequencyFullTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellFrequencyFullTank, deviceLlsParam.freqFullTank.ToString(), true);
                configurationCellFrequencyEmptyTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellFrequencyEmptyTank, deviceLlsParam.freqEmptyTank.ToString(), true);

                if (listConfigurationCellItem.Contains(configurationCellAutomaticDataTransfer))
                {
                    configurationCellAutomaticDataTransfer = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellAutomaticDataTransfer, g.SearchByTag(g.ArrayModeAutoIssue, deviceLlsParam.modeAutoIssue));
                }
                if (listConfigurationCellItem.Contains(configurationCellAutoTransferInterval))
                {
                    configurationCellAutoTransferInterval = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellAutoTransferInterval, deviceLlsParam.intervalIssue.ToString());
                }

                // An empty identifier from the device is shown as seven dashes, the same
                // placeholder the cell starts with.
                if (listConfigurationCellItem.Contains(configurationCellBtId))
                {
                    string BTidStr = deviceLlsParam.GetStringBtId();
                    configurationCellBtId = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellBtId, BTidStr.Length > 0 ? BTidStr : "-------");
                }

                if (listConfigurationCellItem.Contains(configurationCellPinEnabled))
                {
                    // The bool becomes 0 or 1 to look up the Yes/No label.
                    configurationCellPinEnabled = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellPinEnabled, g.SearchByTag(g.ArrayYesNo, Convert.ToInt32(deviceLlsParam.pinEnabled)));
                }
                if (listConfigurationCellItem.Contains(configurationCellAdFormat))
                {
                    configurationCellAdFormat = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellAdFormat, g.SearchByTag(g.ArrayFormatAdvertising, Convert.ToInt32(deviceLlsParam.oldAdvertising)));
                }
                if (listConfigurationCellItem.Contains(configurationCellPin))
                {
                    string PinStr = deviceLlsParam.GetStringBtPin();
                    // An empty PIN is shown as four dashes.
                    configurationCellPin = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellPin, PinStr.Length > 0 ? PinStr : "----");
                }
            }
        }

        /// <summary>
        /// Runs its checks in a fixed order and returns the first failure as a message-only result.
        /// Only when all of them pass does it wrap deviceLlsParam for writing, including every
        /// field flagged by the editors.
        /// </summary>
        internal override DeviceBaseParamForWrite Write()
        {
            if (deviceLlsParam != null)
            {
                // Both frequencies must lie in FrequencyWorkMin..FrequencyWorkMax inclusive. An
                // out-of-range value kept from the frequency editors is stopped here.
                if (deviceLlsParam.freqFullTank < PRINERAConfigConst.FrequencyWorkMin || deviceLlsParam.freqFullTank > PRINERAConfigConst.FrequencyWorkMax)
                {
                    return new DeviceBaseParamForWrite(Resources.Strings.AGResources.StringInvalidFullTankFrequency);
                }
                else if (deviceLlsParam.freqEmptyTank < PRINERAConfigConst.FrequencyWorkMin || deviceLlsParam.freqEmptyTank > PRINERAConfigConst.FrequencyWorkMax)
                {
                    return new DeviceBaseParamForWrite(Resources.Strings.AGResources.StringInvalidEmptyTankFrequency);
                }
                else if (deviceLlsParam.freqFullTank == deviceLlsParam.freqEmptyTank)
                {
                    // Two in-range frequencies that are equal are still refused, since full and
                    // empty tank would map to the same output.
                    return new DeviceBaseParamForWrite(Resources.Strings.AGResources.StringEmptyTankFrequencyCantBeEqual);
                }
                else if (deviceLlsParam.emptyTank == deviceLlsParam.fullTank)
                {
                    // Equal full and empty calibration values are refused. Example: fullTank =
                    // 4095 and emptyTank = 4095 returns the calibration error.
                    return new DeviceBaseParamForWrite(Resources.Strings.AGResources.StringIncorretEmptyFullTankCalibration);
                }
                else if (_individualSensorSettings!.CheckFW(TypePrefixFw.PRINERA, CMD.READ_PINENABLE_MIN_MAX_LVL_WRITE_LOGS_BUZER_V1_5_5) && deviceLlsParam.rangeOutEmpty == deviceLlsParam.rangeOutFull)
                {
                    // The min/max equality check applies only to firmware that passes 1.5.5, the
                    // only firmware whose list has those cells.
                    return new DeviceBaseParamForWrite(Resources.Strings.AGResources.StringMaximumMinimumLevelsError);
                }
                // All checks passed; the shared parameter object, with its update flags, is
                // returned for the write.
                return new DeviceBaseParamForWrite(deviceLlsParam);
            }
            // Reached when Update never received a DeviceLlsParam; the caller gets this text as
            // the error message.
            return new DeviceBaseParamForWrite("deviceLlsParam NULL");
        }
    }
}
