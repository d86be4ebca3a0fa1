/*
 * Presents a level sensor's settings as an editable cell list and turns each tapped cell into an
 * edit page whose callback validates the input and writes it into the shared parameter object.
 * Update must run first: it stores the DeviceLlsParam that every editor callback reads and
 * changes, and refreshes the cell texts from it. Each accepted edit calls NeedUpdateAdd with the
 * cell's bUpdate value and then sets the matching field. Write then checks the collected values
 * and wraps them, or an error message, in a DeviceBaseParamForWrite. The two tank calibration
 * pages also follow live readings from the connection manager while they are on screen.
 */
using System;
using BelleVan.Classes;
using JalroLio.DevicesParam;
using JalroLioPages;
using PrineraConsts;
using JalroLio.Devices;
using Microsoft.Maui.Controls;
using Microsoft.Maui;
using BelleVan.MyElements;
using System.Text;
using JalroLio;
using JalroLio.Events;
using AG = BelleVan.Resources.Strings.AGResources;


namespace BelleVan.ViewModels.Configurations
{
    /// <summary>
    /// Base for sensor configuration lists: it holds the cell collection and shared helpers, and
    /// its virtual members do nothing or return null until a subclass overrides them.
    /// </summary>
    class LsConfigurationBase
    {

        protected IndividualSensorSettings _individualSensorSettings;

        /// <summary>
        /// Rows shown for the sensor, in display order; subclasses fill it in their constructors,
        /// and the editors look cells up in it when they change a value.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ConfigurationCellItem> listConfigurationCellItem { get; set; }

        internal LsConfigurationBase(IndividualSensorSettings individualSensorSettings)
        {
            _individualSensorSettings = individualSensorSettings;
            // The collection is created here, before any subclass constructor body runs, so
            // subclasses can add to it straight away.
            listConfigurationCellItem = new System.Collections.ObjectModel.ObservableCollection<ConfigurationCellItem>();
        }

        /// <summary>
        /// Returns the page for editing a tapped cell; a null result means the cell cannot be
        /// edited.
        /// </summary>
        internal virtual BaseEditPage ItemTapped(ConfigurationCellItem configurationCell, BaseDeviceBle deviceBle)
        {
            return null;
        }

        /// <summary>
        /// Loads fresh device values into the list; the base version ignores them.
        /// </summary>
        internal virtual void Update(DeviceBaseParam deviceBaseParam)
        {
        }

        /// <summary>
        /// Builds the write request from the edited values; the base version returns null.
        /// </summary>
        internal virtual DeviceBaseParamForWrite Write()
        {
            return null;
        }

        protected bool CheckValidPassword(string newTag, int serialNumberLLS)
        {
            // The serial number is zero-padded to eight digits before the check, so 1234 is passed
            // as "00001234"; only a result of ResultCheckValidPassword.Ok counts as valid.
            return PrineraUtility.CheckValidPassword(newTag, string.Format("{0:d8}", serialNumberLLS)) == ResultCheckValidPassword.Ok;
        }

        /// <summary>
        /// Returns the first non-null page in the order check list, entry, stepper, sub page, or
        /// null when all four are null; callers set at most one of them.
        /// </summary>
        protected BaseEditPage CreateItemTappedResult(EditCheckListPage editCheckListPage, EditEntryPage editEntryPage, EditStepperPage editStepperPage, ConfigurationSubPage configurationSubPage = null)
        {
            if (editCheckListPage != null) return editCheckListPage;

            if (editEntryPage != null) return editEntryPage;

            if (editStepperPage != null) return editStepperPage;

            if (configurationSubPage != null) return configurationSubPage;

            return null;
        }
    }

    /// <summary>
    /// Configuration list for the LSWL sensor: calibration, general, monitor, inclinometer and
    /// protection sections, each with its editable cells.
    /// </summary>
    class LSWLConfiguration : LsConfigurationBase
    {
        /// <summary>
        /// Parameter object for the connected sensor, set by Update; it stays null until Update is
        /// given a DeviceLlsParam, and ItemTapped reads it with no null check.
        /// </summary>
        DeviceLlsParam deviceLlsParam;

        /// <summary>
        /// Each cell field below pairs a caption with a parameter offset and a cell type, and shows
        /// placeholder text until Update fills in the device value; the editors and Update store
        /// the result of UpdateValueCell back into these fields.
        /// </summary>
        ConfigurationCellItem configurationCellFullTank = new ConfigurationCellItem(AG.StringFullTank, "0",
                                                                (byte)DeviceLlsParam.IndexLLSParameters.FULL_TANK_OFFSET,
                                                                ConfigurationCellType.PARAM_FULL_TANK);

        ConfigurationCellItem configurationCellEmptyTank = new ConfigurationCellItem(AG.StringEmptyTank, "0",
                                                                (byte)DeviceLlsParam.IndexLLSParameters.EMPTY_TANK_OFFSET,
                                                                ConfigurationCellType.PARAM_EMPTY_TANK);

        ConfigurationCellItem configurationCellBtId = new ConfigurationCellItem(AG.StringIdentifier, "-------",
                                                                (byte)DeviceLlsParam.IndexLLSParameters.BTID_OFFSET,
                                                                ConfigurationCellType.PARAM_BT_ID);

        ConfigurationCellItem configurationCellIntervalAveraging = new ConfigurationCellItem(AG.StringAveragingInterval, "0",
                                                                (byte)DeviceLlsParam.IndexLLSParameters.AVERAGING_OFFSET,
                                                                ConfigurationCellType.PARAM_TIME_AVERAGING);

        /// <summary>
        /// The minimum and maximum level cells share RANGE_OFFSET; their cell types are what tell
        /// the two apart.
        /// </summary>
        ConfigurationCellItem configurationCellMinLevel = new ConfigurationCellItem(AG.StringMinLevel, "0",
                                                                (byte)DeviceLlsParam.IndexLLSParameters.RANGE_OFFSET,
                                                                ConfigurationCellType.PARAM_RANGE_OUT_FULL_MIN);

        ConfigurationCellItem configurationCellMaxLevel = new ConfigurationCellItem(AG.StringMaxLevel, "0",
                                                                (byte)DeviceLlsParam.IndexLLSParameters.RANGE_OFFSET,
                                                                ConfigurationCellType.PARAM_RANGE_OUT_FULL_MAX);

        ConfigurationCellItem configurationCellPinEnabled = new ConfigurationCellItem(AG.StringPINActivation, "0",
                                                                (byte)DeviceLlsParam.IndexLLSParameters.PIN_ENABLED_OFFSET,
                                                                ConfigurationCellType.PARAM_PIN_BT_ENABLED);

        ConfigurationCellItem configurationCellPin = new ConfigurationCellItem(AG.StringPIN, "0",
                                                                (byte)DeviceLlsParam.IndexLLSParameters.PIN_OFFSET,
                                                                ConfigurationCellType.PARAM_PIN_BT_PIN);

        ConfigurationCellItem configurationAccActivate = new ConfigurationCellItem(AG.StringAccActivate, "0",
                                                                (byte)DeviceLlsParam.IndexLLSParameters.ACC_ACTIVATE_OFFSET,
                                                                ConfigurationCellType.PARAM_ACC_ACTIVATE);

        /// <summary>
        /// The password cell starts empty, and Update never sets its text.
        /// </summary>
        ConfigurationCellItem configurationCellPassword = new ConfigurationCellItem(AG.StringPassword, string.Empty,
                                                                (byte)DeviceLlsParam.IndexLLSParameters.PASSWORD_OFFSET,
                                                                ConfigurationCellType.PARAM_PASS_BT);


        internal LSWLConfiguration(IndividualSensorSettings individualSensorSettings) : base (individualSensorSettings)
        {

            // Section headers use the caption-only constructor and have no cell type that
            // ItemTapped handles, so tapping one returns null.
            listConfigurationCellItem.Add(new ConfigurationCellItem(Resources.Strings.AGResources.StringCalibration.ToUpper()));
            listConfigurationCellItem.Add(configurationCellFullTank);
            listConfigurationCellItem.Add(configurationCellEmptyTank);
            listConfigurationCellItem.Add(new ConfigurationCellItem(Resources.Strings.AGResources.StringGeneralSettings.ToUpper()));
            listConfigurationCellItem.Add(configurationCellBtId); 
            listConfigurationCellItem.Add(configurationCellIntervalAveraging);
            listConfigurationCellItem.Add(configurationCellMinLevel);
            listConfigurationCellItem.Add(configurationCellMaxLevel);
            listConfigurationCellItem.Add(new ConfigurationCellItem(Resources.Strings.AGResources.StringPRINERAMonitorSettings.ToUpper()));
            listConfigurationCellItem.Add(configurationCellPinEnabled);
            listConfigurationCellItem.Add(configurationCellPin);
            listConfigurationCellItem.Add(new ConfigurationCellItem(Resources.Strings.AGResources.StringInclinometer.ToUpper()));
            listConfigurationCellItem.Add(configurationAccActivate);
            listConfigurationCellItem.Add(new ConfigurationCellItem(Resources.Strings.AGResources.StringProtection.ToUpper()));
            listConfigurationCellItem.Add(configurationCellPassword);
        }

        /// <summary>
        /// Builds the editor for one cell: each case creates a page, sets its start value and
        /// limits, and attaches a callback that marks the cell for update and stores the value in
        /// deviceLlsParam. Cell types with no case fall through to a null result.
        /// </summary>
        internal override BaseEditPage ItemTapped(ConfigurationCellItem configurationCell, BaseDeviceBle deviceLls)
        {
            // The placeholder color is read from the application resources once per tap and passed
            // to every entry page.
            Microsoft.Maui.Graphics.Color colorPlaceHolderText = (Microsoft.Maui.Graphics.Color)Application.Current.Resources["TextPlaceholderColor"];

            EditCheckListPage editCheckListPage = null;

            EditEntryPage editEntryPage = null;

            EditStepperPage editStepperPage = null;

            switch (configurationCell.configurationCellType)
            {
                case ConfigurationCellType.PARAM_FULL_TANK:
                    editEntryPage = new EditEntryPage();

                    // Accepts only text that parses as a uint, so input such as "-5", "12.3" or
                    // anything above 4294967295 returns false; the cell text is then rebuilt from
                    // the stored field, not from the raw input.
                    editEntryPage.changeEntryItem = delegate (string newTag)
                    {
                        uint _newValueInt;

                        if (uint.TryParse(newTag, out _newValueInt))
                        {
                            deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);

                            deviceLlsParam.fullTank = _newValueInt;

                            configurationCellFullTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, deviceLlsParam.fullTank.ToString());

                            return true;
                        }

                        return false;
                    };

                    // The side view shows live sensor data during calibration, so the user can see
                    // the current raw frequency while entering the full-tank value.
                    EmptyFullTankView emptyFullTankView1 = new EmptyFullTankView();

                    editEntryPage.Init((deviceLlsParam.fullTank).ToString(), Keyboard.Numeric, colorPlaceHolderText, string.Empty, configurationCell.NameCell,
                        String.Empty, (deviceLlsParam.rawFreq.ToString()), String.Empty, true, 6, emptyFullTankView1, false);

                    // The connection manager for this device supplies the live readings; the
                    // handler and page built here are new on each tap.
                    ManagerConnectEvent managerConnectEvent1 = BluetoothService.GetManagerConnectEvent(deviceLls);

                    // The pattern variable deviceLlsParam shadows the field: it is the reading
                    // from the event, used only for display, and the edited field is left as it
                    // is.
                    EventHandler<UpdateConnectEventArgs> ufc_Full = (sender, e) =>
                    {
                        if (e.IsConnect)
                        {
                            if (e.DeviceBaseParam is DeviceLlsParam deviceLlsParam)
                            {
                                editEntryPage.UpdateValue((deviceLlsParam.rawFreq).ToString());

                                emptyFullTankView1.UpdateValue(e.IsConnect, deviceLlsParam);
                            }
                        }
                    };

                    // Handlers are added when the page appears and removed when it disappears, so
                    // readings only reach a visible page. The same ufc_Full delegate instance is
                    // used in both places, which lets the -= remove it.
                    editEntryPage.Appearing += delegate (object s1, EventArgs e1)
                    {
                        managerConnectEvent1.UpdateFormConnect += ufc_Full;

                        managerConnectEvent1.UpdateFormConfig += emptyFullTankView1.UpdateConnect;
                    };

                    editEntryPage.Disappearing += delegate (object s2, EventArgs e2)
                    {
                        managerConnectEvent1.UpdateFormConnect -= ufc_Full;

                        managerConnectEvent1.UpdateFormConfig -= emptyFullTankView1.UpdateConnect;
                    };
                    break;

                case ConfigurationCellType.PARAM_EMPTY_TANK:
                    editEntryPage = new EditEntryPage();

                    // Same parsing rules as the full-tank editor, applied to emptyTank.
                    editEntryPage.changeEntryItem = delegate (string newTag)
                    {
                        uint _newValueInt;

                        if (uint.TryParse(newTag, out _newValueInt))
                        {
                            deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);

                            deviceLlsParam.emptyTank = _newValueInt;

                            configurationCellEmptyTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, deviceLlsParam.emptyTank.ToString());

                            return true;
                        }

                        return false;
                    };

                    // The empty-tank page repeats the full-tank setup with its own view, handler
                    // and subscriptions, so the two pages never share event state.
                    EmptyFullTankView emptyFullTankView2 = new EmptyFullTankView();

                    editEntryPage.Init((deviceLlsParam.emptyTank).ToString(), Keyboard.Numeric, colorPlaceHolderText, string.Empty,
                        configurationCell.NameCell, string.Empty, (deviceLlsParam.rawFreq.ToString()), string.Empty, true, 6, emptyFullTankView2, false);

                    ManagerConnectEvent managerConnectEvent2 = BluetoothService.GetManagerConnectEvent(deviceLls);

                    EventHandler<UpdateConnectEventArgs> ufc_Empty = (sender, e) =>
                    {
                        if (e.IsConnect)
                        {
                            if (e.DeviceBaseParam is DeviceLlsParam deviceLlsParam)
                            {
                                editEntryPage.UpdateValue((deviceLlsParam.rawFreq).ToString());

                                emptyFullTankView2.UpdateValue(e.IsConnect, deviceLlsParam);
                            }
                        }
                    };

                    editEntryPage.Appearing += delegate (object s1, EventArgs e1)
                    {
                        managerConnectEvent2.UpdateFormConnect += ufc_Empty;

                        managerConnectEvent2.UpdateFormConfig += emptyFullTankView2.UpdateConnect;
                    };

                    editEntryPage.Disappearing += delegate (object s2, EventArgs e2)
                    {
                        managerConnectEvent2.UpdateFormConnect -= ufc_Empty;

                        managerConnectEvent2.UpdateFormConfig -= emptyFullTankView2.UpdateConnect;
                    };
                    break;

                case ConfigurationCellType.PARAM_BT_ID:
                    editEntryPage = new EditEntryPage();

                    // Accepts 0 to 7 characters. Text of 1 to 7 characters is taken only when its
                    // UTF-8 bytes match its character count, which limits it to ASCII; for example
                    // "TRUCK1" gives 6 bytes that are copied into a new 7-byte array, whose last
                    // byte stays zero.
                    editEntryPage.changeEntryItem = delegate (string newTag)
                    {
                        if (newTag.Length < 8)
                        {
                            if (newTag.Length > 0)
                            {
                                // Any non-ASCII character, such as "é", makes the byte count
                                // larger than the character count, and the input is rejected.
                                byte[] arrayBytes = Encoding.UTF8.GetBytes(newTag);

                                if (arrayBytes.Length == newTag.Length)
                                {
                                    deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);

                                    deviceLlsParam.arrayBtId = new byte[7];

                                    Array.Copy(arrayBytes, deviceLlsParam.arrayBtId, arrayBytes.Length);

                                    configurationCellBtId = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, newTag);

                                    return true;
                                }
                            }
                            else
                            {
                                // Empty input clears the identifier to seven zero bytes and shows
                                // the dash placeholder, the same text Update shows for an empty
                                // identifier.
                                deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);

                                deviceLlsParam.arrayBtId = new byte[7];

                                configurationCellBtId = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, "-------");

                                return true;
                            }
                        }

                        return false;
                    };

                    // The entry starts with the current identifier decoded by GetStringBtId and
                    // uses a text keyboard, unlike the numeric tank editors.
                    editEntryPage.Init(deviceLlsParam.GetStringBtId(), Keyboard.Text, colorPlaceHolderText,
                        AG.StringIdentifier, configurationCell.NameCell, String.Empty, String.Empty, AG.StringDescIdentifier, false, 7, isColonError:true);
                    break;

                case ConfigurationCellType.PARAM_TIME_AVERAGING:
                    editStepperPage = new EditStepperPage();

                    // The stepper limits depend on the averaging type: type 0 allows 1 to 200 and
                    // adds a description, any other type allows 10 to 99.
                    if (deviceLlsParam.typeAveraging == 0)
                    {
                        editStepperPage.Init(deviceLlsParam.AveragingTime, configurationCell.NameCell, 1, 200, AG.StringDescAveragingInterval);
                    }
                    else
                    {
                        editStepperPage.Init(deviceLlsParam.AveragingTime, configurationCell.NameCell, 10, 99);
                    }

                    editStepperPage.changeStepperItem = delegate (int newTag)
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);

                        // Both stepper ranges lie within ushort, so the cast keeps the value the
                        // user chose.
                        deviceLlsParam.AveragingTime = (ushort)newTag;

                        configurationCellIntervalAveraging = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, deviceLlsParam.AveragingTime.ToString());
                    };
                    break;

                case ConfigurationCellType.PARAM_RANGE_OUT_FULL_MIN:
                    editStepperPage = new EditStepperPage();

                    // The limits 0 to 65535 cover the whole ushort range of rangeOutEmpty, so the
                    // cast in the callback keeps every value the stepper can give.
                    editStepperPage.Init(deviceLlsParam.rangeOutEmpty, configurationCell.NameCell, 0, 65535);

                    editStepperPage.changeStepperItem = delegate (int newTag)
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);

                        deviceLlsParam.rangeOutEmpty = (ushort)newTag;

                        configurationCellMinLevel = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, deviceLlsParam.rangeOutEmpty.ToString());
                    };
                    break;

                case ConfigurationCellType.PARAM_RANGE_OUT_FULL_MAX:
                    editStepperPage = new EditStepperPage();

                    // Same full ushort range as the minimum level, applied to rangeOutFull; Write
                    // later rejects the two being equal.
                    editStepperPage.Init(deviceLlsParam.rangeOutFull, configurationCell.NameCell, 0, 65535);

                    editStepperPage.changeStepperItem = delegate (int newTag)
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);

                        deviceLlsParam.rangeOutFull = (ushort)newTag;

                        configurationCellMaxLevel = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, deviceLlsParam.rangeOutFull.ToString());
                    };
                    break;

                case ConfigurationCellType.PARAM_PIN_BT_PIN:
                    editEntryPage = new EditEntryPage();

                    editEntryPage.changeEntryItem = delegate (string newTag)
                    {
                        // The PIN must pass PRINERAConfigConst.CheckPin first; the length and byte
                        // checks below come after it.
                        if (PRINERAConfigConst.CheckPin(newTag))
                        {
                            byte[] arrayBytes = Encoding.UTF8.GetBytes(newTag);

                            // Besides the pin rule, the PIN must be exactly LSConst.SIZE_PIN
                            // single-byte characters so it fills the PIN field completely.
                            if (arrayBytes.Length == newTag.Length && arrayBytes.Length == LSConst.SIZE_PIN)
                            {
                                deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);

                                deviceLlsParam.pin = new byte[LSConst.SIZE_PIN];

                                Array.Copy(arrayBytes, deviceLlsParam.pin, arrayBytes.Length);

                                configurationCellPin = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, newTag);

                                return true;
                            }
                        }

                        return false;
                    };

                    // The entry opens with the current PIN as decoded by GetStringBtPin.
                    editEntryPage.Init(deviceLlsParam.GetStringBtPin(), Keyboard.Text, colorPlaceHolderText,
                        AG.StringPIN, configurationCell.NameCell, String.Empty, String.Empty, String.Empty, false, LSConst.SIZE_PIN, isColonError: true);
                    break;

                case ConfigurationCellType.PARAM_PIN_BT_ENABLED:
                    editCheckListPage = new EditCheckListPage();

                    // The Yes/No list starts at the current pinEnabled value; the callback stores
                    // the chosen option's TagBoolean and shows its Name in the cell.
                    editCheckListPage.InitYesNo(deviceLlsParam.pinEnabled, configurationCell.NameCell, string.Empty);

                    editCheckListPage.changeCheckItem = delegate (NameCheck nameCheck)
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);

                        deviceLlsParam.pinEnabled = nameCheck.TagBoolean;

                        configurationCellPinEnabled = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);
                    };
                    break;

                case ConfigurationCellType.PARAM_PASS_BT:
                    editEntryPage = new EditEntryPage();

                    editEntryPage.changeEntryItem = delegate (string newTag)
                    {
                        // The password is checked against the sensor's serial number through
                        // CheckValidPassword before it is encoded.
                        if (CheckValidPassword(newTag, deviceLls.SerialNumberLLS))
                        {
                            // Any exception during encoding is caught and ends in the rejection
                            // path below, in the same way as a failed check.
                            try
                            {
                                byte[] arrayBytes = Encoding.UTF8.GetBytes(newTag);

                                // The password must encode to exactly LSConst.SIZE_PASSWORD
                                // bytes, which matches the 8-character entry limit only when every
                                // character is single-byte; multi-byte input is rejected here.
                                if (arrayBytes.Length == LSConst.SIZE_PASSWORD)
                                {
                                    deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);

                                    // The encoded bytes go to NewPassArray; the cell text is not
                                    // changed, so the new password never appears in the list.
                                    deviceLlsParam.NewPassArray = arrayBytes;

                                    return true;
                                }
                            }
                            catch
                            {
                            }
                        }

                        // On rejection this editor also calls NeedUpdateRemove for the cell,
                        // undoing the mark from an earlier accepted entry; the other editors leave
                        // earlier marks in place when they reject input.
                        deviceLlsParam.NeedUpdateRemove(configurationCell.bUpdate);

                        return false;
                    };

                    // The password entry always starts blank, and the current password is never
                    // shown.
                    editEntryPage.Init(string.Empty, Keyboard.Text, colorPlaceHolderText,
                        AG.StringPassword, configurationCell.NameCell, String.Empty, String.Empty, AG.StringPasswordDesc, false, LSConst.SIZE_PASSWORD, isColonError: true);
                    break;
                case ConfigurationCellType.PARAM_ACC_ACTIVATE:
                    editCheckListPage = new EditCheckListPage();

                    // Same Yes/No editor as PIN activation, with a comment text, writing
                    // AccActivate.
                    editCheckListPage.InitYesNo(deviceLlsParam.AccActivate, configurationCell.NameCell, AG.StringAccActivateComment);

                    editCheckListPage.changeCheckItem = delegate (NameCheck nameCheck)
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);

                        deviceLlsParam.AccActivate = nameCheck.TagBoolean;

                        configurationAccActivate = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);
                    };
                    break;
            }

            // Only one page variable was set by the switch, so the priority order in
            // CreateItemTappedResult doesn't affect which page is returned.
            return CreateItemTappedResult(editCheckListPage, editEntryPage, editStepperPage, null);
        }

        internal override void Update(DeviceBaseParam deviceBaseParam)
        {
            // The "as" cast leaves the field null for any other parameter type; the cells then
            // keep their old text, and later taps and writes see a null parameter.
            deviceLlsParam = deviceBaseParam as DeviceLlsParam;

            if (deviceLlsParam != null)
            {
                configurationCellFullTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellFullTank, deviceLlsParam.fullTank.ToString());

                configurationCellEmptyTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellEmptyTank, deviceLlsParam.emptyTank.ToString());

                // An empty identifier is shown as the dash placeholder, matching what the
                // identifier editor shows after it clears the value.
                string stringBtId = deviceLlsParam.GetStringBtId();

                configurationCellBtId = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellBtId,
                                                        stringBtId.Length > 0 ? stringBtId : "-------");

                configurationCellIntervalAveraging = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellIntervalAveraging, deviceLlsParam.AveragingTime.ToString());

                configurationCellMinLevel = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellMinLevel, deviceLlsParam.rangeOutEmpty.ToString());

                configurationCellMaxLevel = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellMaxLevel, deviceLlsParam.rangeOutFull.ToString());

                // Convert.ToInt32 maps false to 0 and true to 1, and that tag picks the Yes/No
                // text from ArrayYesNo.
                configurationCellPinEnabled = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellPinEnabled,
                                                        JalroLio.PRINERAStringConst.SearchByTag(JalroLio.PRINERAStringConst.ArrayYesNo, Convert.ToInt32(deviceLlsParam.pinEnabled)));

                configurationAccActivate = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationAccActivate,
                                                        JalroLio.PRINERAStringConst.SearchByTag(JalroLio.PRINERAStringConst.ArrayYesNo, Convert.ToInt32(deviceLlsParam.AccActivate)));

                // An empty PIN is shown as "----" rather than as a blank cell.
                string stPin = deviceLlsParam.GetStringBtPin();

                configurationCellPin = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellPin, stPin.Length > 0 ? stPin : "----");
            }
        }

        /// <summary>
        /// Checks the collected values before writing, returning the first error found as a
        /// message-only request.
        /// </summary>
        internal override DeviceBaseParamForWrite Write()
        {
            if (deviceLlsParam != null)
            {
                // Equal empty and full calibration values are refused; for example 500 and 500
                // returns the calibration error. Only equality is tested, not which value is
                // larger.
                if (deviceLlsParam.emptyTank == deviceLlsParam.fullTank)
                    return new DeviceBaseParamForWrite(AG.StringIncorretEmptyFullTankCalibration);

                // This range check runs only after the calibration check passes, so when both
                // pairs are equal only the calibration message is returned.
                if (deviceLlsParam.rangeOutEmpty == deviceLlsParam.rangeOutFull)
                    return new DeviceBaseParamForWrite(AG.StringMaximumMinimumLevelsError);

                return new DeviceBaseParamForWrite(deviceLlsParam);
            }

            // Write called before any successful Update reaches this branch and returns a fixed
            // message in place of parameters.
            return new DeviceBaseParamForWrite("deviceLlsParam NULL");
        }
    }
}
