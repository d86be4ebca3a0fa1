/*
 * Builds and edits the configuration screen for an angle sensor with two outputs, backed by a
 * DeviceAngleParam read from the device. The constructor lays out the main list of cells, and
 * Update copies device values into it. ItemTapped opens an editor for a tapped cell; the editor's
 * callback changes the parameter object, flags the changed code with NeedUpdateAdd and refreshes
 * the cell. The output settings cells open a sub-page whose items depend on that output's mode,
 * and small getter and setter helpers route each item to the output 1 or output 2 fields. Write
 * checks both outputs before handing the parameters on, or returns an error message instead.
 * Update must run with a DeviceAngleParam before ItemTapped, because the editors dereference it
 * without a check.
 */
using BelleVan.Classes;
using BelleVan.Classes.AngleMeter;
using BelleVan.Resources.Strings;
using JalroLio;
using JalroLio.Devices;
using JalroLio.DevicesParam;
using JalroLioPages;
using PrineraConsts;

namespace BelleVan.ViewModels.Configurations;

/// <summary>
/// Update, every edit callback and Write all share _deviceAngleParam. Callbacks change that same
/// object, so pending edits stay there until Write hands the object on.
/// </summary>
internal class AMWLConfiguration : LsConfigurationBase
{
    #region fields

    /// <summary>
    /// Update sets this from the device's parameters. It stays null until then, and becomes null
    /// when Update receives any other parameter type, in which case Write returns only an error
    /// message.
    /// </summary>
    DeviceAngleParam? _deviceAngleParam;

    #endregion fields

    #region items

    /// <summary>
    /// These are the cells of the main list. Each one carries a display name, an initial value, the
    /// code passed to NeedUpdateAdd when it is edited, and a type that ItemTapped switches on. The
    /// id placeholder has seven dashes, matching the seven-byte id buffer.
    /// </summary>
    ConfigurationCellItem configurationCellBtId = new(AGResources.StringIdentifier, "-------", (byte)EParamCommonWrite.GetSetBtId, ConfigurationCellType.PARAM_BT_ID);
    ConfigurationCellItem configurationCellPassword = new(AGResources.StringPassword, string.Empty, (byte)EParamCommonWrite.GetSetPass, ConfigurationCellType.PARAM_PASS_BT);
    ConfigurationCellItem configurationCellPinEnabled = new(AGResources.StringPINActivation, "0", (byte)EParamCommonWrite.OptionPRINERAMonitor, ConfigurationCellType.PARAM_PIN_BT_ENABLED);
    ConfigurationCellItem configurationCellPin = new(AGResources.StringPIN, "0", (byte)EParamCommonWrite.GetSetPin, ConfigurationCellType.PARAM_PIN_BT_PIN);
    ConfigurationCellItem configurationCellOutputMode1 = new(AGResourcesTkam.StringOperationMode, "0", TKAMConfigConst.PARAM_OUTPUT_MODE_1, ConfigurationCellType.PARAM_OUTPUT_MODE_1);
    ConfigurationCellItem configurationCellOutputMode2 = new(AGResourcesTkam.StringOperationMode, "0", TKAMConfigConst.PARAM_OUTPUT_MODE_2, ConfigurationCellType.PARAM_OUTPUT_MODE_2);
    /// <summary>
    /// Settings cells have code 0 and no value. Tapping one opens the output sub-page instead of
    /// editing a value of its own.
    /// </summary>
    ConfigurationCellItem configurationCellSettingsOutputMode1 = new(AGResourcesTkam.StringOperationModeSettings, string.Empty, 0, ConfigurationCellType.PARAM_SETTINGS_OUTPUT_MODE_1);
    ConfigurationCellItem configurationCellSettingsOutputMode2 = new(AGResourcesTkam.StringOperationModeSettings, string.Empty, 0, ConfigurationCellType.PARAM_SETTINGS_OUTPUT_MODE_2);
    /// <summary>
    /// The cells from here down are not in the main list. OpenSettingsOutputMode rebuilds them for
    /// whichever output's sub-page it opens and rewrites their update codes each time.
    /// </summary>
    ConfigurationCellItem configurationCellActiveStateOutput = new(AGResourcesTkam.StringActiveStateOutput, "0", TKAMConfigConst.PARAM_OUTPUT_MODE_1, ConfigurationCellType.PARAM_ACTIVE_STATE_OUTPUT);
    ConfigurationCellItem configurationCellOutRangeLevelUp = new(AGResourcesTkam.StringUpperThreshold, "0", TKAMConfigConst.PARAM_LEVEL_UP_1, ConfigurationCellType.PARAM_OUT_RANGE_LEVEL_UP);
    ConfigurationCellItem configurationCellOutRangeLevelDown = new(AGResourcesTkam.StringLowerThreshold, "0", TKAMConfigConst.PARAM_LEVEL_DOWN_1, ConfigurationCellType.PARAM_OUT_RANGE_LEVEL_DOWN);
    ConfigurationCellItem configurationCellDipperDelayBegin = new(AGResourcesTkam.StringPowerOnDelay, "0", TKAMConfigConst.PARAM_DELAY_BEGIN_1, ConfigurationCellType.PARAM_DIPPER_DELAY_BEGIN);
    ConfigurationCellItem configurationCellDipperDelayEnd = new(AGResourcesTkam.StringPowerOffDelay, "0", TKAMConfigConst.PARAM_DELAY_END_1, ConfigurationCellType.PARAM_DIPPER_DELAY_END);

    #endregion items

    /// <summary>
    /// Headers use the single-argument constructor and upper-cased names. The order of the Add
    /// calls is the display order: general (id), output 1, output 2, monitor (PIN on/off, PIN),
    /// protection (password). The password cell keeps its empty value, because Update never fills
    /// it.
    /// </summary>
    internal AMWLConfiguration(IndividualSensorSettings individualSensorSettings) : base(individualSensorSettings)
    {
        listConfigurationCellItem.Add(new ConfigurationCellItem(AGResources.StringGeneralSettings.ToUpper()));

        listConfigurationCellItem.Add(configurationCellBtId);

        listConfigurationCellItem.Add(new ConfigurationCellItem(AGResourcesTkam.StringOutput1Settings.ToUpper()));
        listConfigurationCellItem.Add(configurationCellOutputMode1);
        listConfigurationCellItem.Add(configurationCellSettingsOutputMode1);

        listConfigurationCellItem.Add(new ConfigurationCellItem(AGResourcesTkam.StringOutput2Settings.ToUpper()));
        listConfigurationCellItem.Add(configurationCellOutputMode2);
        listConfigurationCellItem.Add(configurationCellSettingsOutputMode2);

        listConfigurationCellItem.Add(new ConfigurationCellItem(AGResources.StringPRINERAMonitorSettings.ToUpper()));
        listConfigurationCellItem.Add(configurationCellPinEnabled);
        listConfigurationCellItem.Add(configurationCellPin);

        listConfigurationCellItem.Add(new ConfigurationCellItem(AGResources.StringProtection.ToUpper()));
        listConfigurationCellItem.Add(configurationCellPassword);
    }

    internal override void Update(DeviceBaseParam deviceBaseParam)
    {
        // The 'as' cast leaves the field null for any other parameter type. That skips the refresh
        // below and later makes Write return its null message.
        _deviceAngleParam = deviceBaseParam as DeviceAngleParam;
        if (_deviceAngleParam != null)
        {
            string newTag = _deviceAngleParam.GetStringBtId();
            // An empty id from the device is shown as the dash placeholder. The field is
            // reassigned from UpdateValueCell's return, so later edits use the cell it hands back.
            configurationCellBtId = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellBtId, newTag.Length > 0 ? newTag : "-------");
            // The PIN flag is converted to an int and looked up by tag in ArrayYesNo to get the
            // text shown.
            configurationCellPinEnabled = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellPinEnabled, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayYesNo, Convert.ToInt32(_deviceAngleParam.pinEnabled)));

            newTag = _deviceAngleParam.GetStringBtPin();
            // The PIN placeholder has four dashes, one for each PIN byte.
            configurationCellPin = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellPin, newTag.Length > 0 ? newTag : "----");

            // Each output mode is shown as the ArrayOutputsModeAmwl entry whose tag equals the
            // enum's numeric value.
            configurationCellOutputMode1 = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellOutputMode1, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayOutputsModeAmwl, (int)_deviceAngleParam.OutputMode1));
            configurationCellOutputMode2 = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellOutputMode2, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayOutputsModeAmwl, (int)_deviceAngleParam.OutputMode2));
        }
    }

    /// <summary>
    /// Builds at most one editor for the tapped cell and passes all four candidates to
    /// CreateItemTappedResult. A cell type with no case leaves all four null. The editor callbacks
    /// capture configurationCell, so they flag and refresh the same cell that was tapped.
    /// </summary>
    internal override BaseEditPage ItemTapped(ConfigurationCellItem configurationCell, BaseDeviceBle deviceLls)
    {
        // Looked up once and passed to every entry editor this call creates.
        Color cTextPlaceholderColor = (Color)Application.Current.Resources["TextPlaceholderColor"];

        EditCheckListPage? editCheckListPage = null;
        EditEntryPage? editEntryPage = null;
        EditStepperPage? editStepperPage = null;
        ConfigurationSubPage? configurationSubPage = null;
        switch (configurationCell.configurationCellType)
        {
            case ConfigurationCellType.PARAM_BT_ID:
                editEntryPage = new EditEntryPage();
                editEntryPage.changeEntryItem =
                    (newTag) =>
                    {
                        // Accepts up to seven characters, matching the seven-byte buffer created
                        // below and the maximum length 7 passed to Init.
                        if (newTag.Length < 8)
                        {
                            if (newTag.Length > 0)
                            {
                                byte[] arrayTagBle = System.Text.Encoding.UTF8.GetBytes(newTag);
                                // Equal byte and character counts mean every character took one
                                // UTF-8 byte. For example, "AB1" gives 3 bytes and passes. A
                                // character that needs two bytes makes the counts differ, and the
                                // entry is rejected.
                                if (arrayTagBle.Length == newTag.Length)
                                {
                                    _deviceAngleParam!.NeedUpdateAdd(configurationCell.bUpdate);
                                    // A new zero-filled array is made each time, so a shorter id
                                    // never keeps bytes from a longer earlier one. For example,
                                    // "AB1" leaves four trailing zeros.
                                    _deviceAngleParam.arrayBtId = new byte[7];
                                    Array.Copy(arrayTagBle, _deviceAngleParam.arrayBtId, arrayTagBle.Length);
                                    configurationCellBtId = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, newTag);
                                    return true;
                                }
                            }
                            else
                            {
                                // Clearing the entry still counts as a change. The id becomes
                                // seven zero bytes and the cell shows the placeholder.
                                _deviceAngleParam!.NeedUpdateAdd(configurationCell.bUpdate);
                                _deviceAngleParam.arrayBtId = new byte[7];
                                configurationCellBtId = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, "-------");
                                return true;
                            }
                        }
                        // Eight or more characters, or text with a multi-byte character, returns
                        // false and leaves the parameters and cell untouched.
                        return false;
                    };
                // The editor starts from the id held in the parameters, not from the cell text, so
                // the dash placeholder is never offered as input.
                editEntryPage.Init(_deviceAngleParam!.GetStringBtId(), Keyboard.Text, cTextPlaceholderColor, AGResources.StringIdentifier, configurationCell.NameCell, string.Empty, string.Empty, AGResources.StringDescIdentifier, false, 7);
                break;

            case ConfigurationCellType.PARAM_PASS_BT:
                editEntryPage = new EditEntryPage();
                editEntryPage.changeEntryItem =
                    (newTag) =>
                    {
                        // CheckValidPassword, from the base class, receives the device serial
                        // number along with the new text.
                        if (CheckValidPassword(newTag, deviceLls.SerialNumberLLS))
                        {
                            try
                            {
                                byte[] arrayTagBle = System.Text.Encoding.UTF8.GetBytes(newTag);
                                // Only a password that encodes to exactly eight UTF-8 bytes is
                                // stored. The byte array goes into NewPassArray, and the cell's
                                // shown value is not changed.
                                if (arrayTagBle.Length == 8)
                                {
                                    _deviceAngleParam!.NeedUpdateAdd(configurationCell.bUpdate);
                                    _deviceAngleParam.NewPassArray = arrayTagBle;
                                    return true;
                                }
                            }
                            catch
                            { }
                        }
                        // Any rejection calls NeedUpdateRemove with the cell's code, the
                        // counterpart of the NeedUpdateAdd used on success. This includes an
                        // exception from encoding, which is swallowed above.
                        _deviceAngleParam!.NeedUpdateRemove(configurationCell.bUpdate);
                        return false;
                    };
                // The password editor always opens empty, unlike the id and PIN editors, which are
                // seeded from the parameters.
                editEntryPage.Init(string.Empty, Keyboard.Text, cTextPlaceholderColor, AGResources.StringPassword, configurationCell.NameCell, string.Empty, string.Empty, AGResources.StringPasswordDesc, false, LSConst.SIZE_PASSWORD);
                break;

            case ConfigurationCellType.PARAM_PIN_BT_ENABLED:
                editCheckListPage = new EditCheckListPage();
                // Seeded with the current PIN flag. The choice stores the item's boolean tag and
                // shows its name.
                editCheckListPage.InitYesNo(_deviceAngleParam!.pinEnabled, configurationCell.NameCell, string.Empty);
                editCheckListPage.changeCheckItem =
                     (nameCheck) =>
                     {
                         _deviceAngleParam!.NeedUpdateAdd(configurationCell.bUpdate);
                         _deviceAngleParam.pinEnabled = nameCheck.TagBoolean;
                         configurationCellPinEnabled = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);
                     };
                break;

            case ConfigurationCellType.PARAM_PIN_BT_PIN:
                editEntryPage = new EditEntryPage();
                editEntryPage.changeEntryItem =
                    (newTag) =>
                    {
                        // CheckPin must accept the text first. The text must then be exactly four
                        // characters, each taking one UTF-8 byte; for example, "1234" gives 4
                        // bytes.
                        if (PRINERAConfigConst.CheckPin(newTag))
                        {
                            byte[] arrayTagBle = System.Text.Encoding.UTF8.GetBytes(newTag);
                            if (arrayTagBle.Length == newTag.Length && arrayTagBle.Length == 4)
                            {
                                _deviceAngleParam!.NeedUpdateAdd(configurationCell.bUpdate);
                                // A new four-byte array is made and fully overwritten, since the
                                // copied length was checked to be 4.
                                _deviceAngleParam.pin = new byte[4];
                                Array.Copy(arrayTagBle, _deviceAngleParam.pin, arrayTagBle.Length);
                                configurationCellPin = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, newTag);
                                return true;
                            }
                        }
                        return false;
                    };
                editEntryPage.Init(_deviceAngleParam!.GetStringBtPin(), Keyboard.Text, cTextPlaceholderColor, AGResources.StringPIN, configurationCell.NameCell, string.Empty, string.Empty, string.Empty, false, LSConst.SIZE_PIN);
                break;

            case ConfigurationCellType.PARAM_OUTPUT_MODE_1:
                editCheckListPage = new EditCheckListPage();
                // The list is seeded with the current mode's numeric value. On selection, the
                // item's tag is narrowed to a byte and cast to the mode enum.
                editCheckListPage.Init(PRINERAStringConst.ArrayOutputsModeAmwl, (int)_deviceAngleParam!.OutputMode1, configurationCell.NameCell, string.Empty);
                editCheckListPage.changeCheckItem =
                     (nameCheck) =>
                     {
                         _deviceAngleParam!.NeedUpdateAdd(configurationCell.bUpdate);
                         _deviceAngleParam.OutputMode1 = (DeviceAngleOutputMode)(byte)nameCheck.Tag;
                         // Only the mode cell changes here. The settings cell reads the mode when
                         // it is tapped, so the next sub-page it opens shows the items for the
                         // newly chosen mode.
                         configurationCellOutputMode1 = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);
                     };
                break;

            case ConfigurationCellType.PARAM_OUTPUT_MODE_2:
                editCheckListPage = new EditCheckListPage();
                editCheckListPage.Init(PRINERAStringConst.ArrayOutputsModeAmwl, (int)_deviceAngleParam!.OutputMode2, configurationCell.NameCell, string.Empty);
                editCheckListPage.changeCheckItem =
                     (nameCheck) =>
                     {
                         _deviceAngleParam!.NeedUpdateAdd(configurationCell.bUpdate);
                         _deviceAngleParam.OutputMode2 = (DeviceAngleOutputMode)(byte)nameCheck.Tag;
                         configurationCellOutputMode2 = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);
                     };
                break;

            case ConfigurationCellType.PARAM_SETTINGS_OUTPUT_MODE_1:
                // The sub-page title is the mode text the mode cell currently shows. Its items
                // follow the mode held in the parameters.
                configurationSubPage = OpenSettingsOutputMode(configurationCellOutputMode1.ValueCell, cTextPlaceholderColor, _deviceAngleParam!.OutputMode1, NumderOutputSensor.Output1);
                break;

            case ConfigurationCellType.PARAM_SETTINGS_OUTPUT_MODE_2:
                configurationSubPage = OpenSettingsOutputMode(configurationCellOutputMode2.ValueCell, cTextPlaceholderColor, _deviceAngleParam!.OutputMode2, NumderOutputSensor.Output2);
                break;
        }
        // CreateItemTappedResult comes from the base class. At most one of its arguments is
        // non-null here.
        return CreateItemTappedResult(editCheckListPage, editEntryPage, editStepperPage, configurationSubPage);
    }

    /// <summary>
    /// Output 1 is checked before output 2, and the first failure ends the method, so an error on
    /// both outputs reports only output 1. When a failure sets levelUpDown, the threshold-order
    /// message is appended to that output's error text.
    /// </summary>
    internal override BelleVan.Classes.DeviceBaseParamForWrite Write()
    {
        if (_deviceAngleParam != null)
        {
            bool levelUpDown;
            if (!CheckDeviceAngleParam(_deviceAngleParam.OutputMode1, NumderOutputSensor.Output1, out levelUpDown))
            {
                if (levelUpDown)
                {
                    return new BelleVan.Classes.DeviceBaseParamForWrite($"{AGResourcesTkam.StringIncorrectSettingsOutput1} {AGResourcesTkam.StringLowerThresholdMustNotExceedUpperThreshold}");

                }
                return new BelleVan.Classes.DeviceBaseParamForWrite($"{AGResourcesTkam.StringIncorrectSettingsOutput1}");
            }

            if (!CheckDeviceAngleParam(_deviceAngleParam.OutputMode2, NumderOutputSensor.Output2, out levelUpDown))
            {
                if (levelUpDown)
                {
                    return new BelleVan.Classes.DeviceBaseParamForWrite($"{AGResourcesTkam.StringIncorrectSettingsOutput2} {AGResourcesTkam.StringLowerThresholdMustNotExceedUpperThreshold}");
                }
                return new BelleVan.Classes.DeviceBaseParamForWrite($"{AGResourcesTkam.StringIncorrectSettingsOutput2}");
            }
            return new BelleVan.Classes.DeviceBaseParamForWrite(_deviceAngleParam);
        }
        // Reached when Update never received a DeviceAngleParam.
        return new BelleVan.Classes.DeviceBaseParamForWrite("deviceAngleParam NULL");
    }

    #region private

    /// <summary>
    /// Chooses which output's fields the helpers below read and write. Any value other than Output1
    /// goes to the output 2 fields.
    /// </summary>
    enum NumderOutputSensor
    {
        Output1,
        Output2
    }

    /// <summary>
    /// Creates the sub-page for one output. The closures built first capture numderOutput, so the
    /// shared param items and cells reach the right output's fields. The mode then decides which
    /// cells are listed and which label, validator and maximum length each param item gets. Those
    /// settings are assigned after the tap handler is attached but still apply, because the handler
    /// reads the param items only when a cell is tapped.
    /// </summary>
    ConfigurationSubPage OpenSettingsOutputMode(string title, Color cTextPlaceholderColor, DeviceAngleOutputMode outputMode, NumderOutputSensor numderOutput)
    {
        ConfigurationSubPage configurationSubPage = new ConfigurationSubPage();

        /// Активное состояние выхода
        Func<int> getActiveStateOutput =
            () =>
            {
            // Read when the list is built and again when the check list opens, so both show the
            // state stored at that moment.
            return GetActiveStateOutput(numderOutput);
            };

        Action<int> setActiveStateOutput =
            (activeStateOutput) =>
            {
                SetActiveStateOutput(numderOutput, activeStateOutput);
            };

        /// Пороги срабатывания выходов
        LevelParamItemConfigurationOutput paramLevelUp = new LevelParamItemConfigurationOutput(
            (levelUp) => 
            {
                // Each param item takes its setter first and its getter second.
                SetLevelUp(numderOutput, levelUp);
            },
            () => 
            {
                return GetLevelUp(numderOutput);
            });

        LevelParamItemConfigurationOutput paramLevelDown = new LevelParamItemConfigurationOutput(
            (levelDown) => 
            {
                SetLevelDown(numderOutput, levelDown);
            },
            () => 
            { 
                return GetLevelDown(numderOutput);
            });

        DelayParamItemConfigurationOutput paramDelayBegin = new DelayParamItemConfigurationOutput(
            (delayBegin) => 
            { 
                SetDelayBegin(numderOutput, delayBegin);
            },
            () => 
            {
                return GetDelayBegin(numderOutput);
            });

        DelayParamItemConfigurationOutput paramDelayEnd = new DelayParamItemConfigurationOutput(
            (delayEnd) =>
            { 
                SetDelayEnd(numderOutput, delayEnd);
            },
            () => 
            {
                return GetDelayEnd(numderOutput);
            });

        // Output1 cells use the TKAMConfigConst _1 codes and Output2 cells use the _2 codes.
        // This has to run before any edit, because the cells are shared between outputs and an
        // edit flags whichever code was set last.
        if (numderOutput == NumderOutputSensor.Output1)
        {
            /// Устанавливаем обновления
            configurationCellActiveStateOutput.bUpdate = TKAMConfigConst.PARAM_OUTPUT_MODE_1;
            configurationCellOutRangeLevelUp.bUpdate = TKAMConfigConst.PARAM_LEVEL_UP_1;
            configurationCellOutRangeLevelDown.bUpdate = TKAMConfigConst.PARAM_LEVEL_DOWN_1;
            configurationCellDipperDelayBegin.bUpdate = TKAMConfigConst.PARAM_DELAY_BEGIN_1;
            configurationCellDipperDelayEnd.bUpdate = TKAMConfigConst.PARAM_DELAY_END_1;
        }
        else
        {
            /// Устанавливаем обновления
            configurationCellActiveStateOutput.bUpdate = TKAMConfigConst.PARAM_OUTPUT_MODE_2;
            configurationCellOutRangeLevelUp.bUpdate = TKAMConfigConst.PARAM_LEVEL_UP_2;
            configurationCellOutRangeLevelDown.bUpdate = TKAMConfigConst.PARAM_LEVEL_DOWN_2;
            configurationCellDipperDelayBegin.bUpdate = TKAMConfigConst.PARAM_DELAY_BEGIN_2;
            configurationCellDipperDelayEnd.bUpdate = TKAMConfigConst.PARAM_DELAY_END_2;
        }

        // Handles taps on the sub-page's cells. Each branch flags the cell's current update code
        // with NeedUpdateAdd, stores the value through the param item or setter, and refreshes the
        // cell on the sub-page.
        configurationSubPage.ItemTapped = 
            (configurationCell) =>
            {
                EditCheckListPage? editCheckListPage = null;
                EditEntryPage? editEntryPage = null;
                switch (configurationCell.configurationCellType)
                {
                    case ConfigurationCellType.PARAM_ACTIVE_STATE_OUTPUT:
                        editCheckListPage = new EditCheckListPage();
                        editCheckListPage.Init(PRINERAStringConst.ArrayActiveStateOutput, getActiveStateOutput(), configurationCell.NameCell, string.Empty);
                        editCheckListPage.changeCheckItem =
                            (nameCheck) =>
                            {
                                _deviceAngleParam!.NeedUpdateAdd(configurationCell.bUpdate);
                                setActiveStateOutput(nameCheck.Tag);
                                // The cell shows the chosen tag as a number, for example "1". This
                                // matches the getActiveStateOutput().ToString() text used when the
                                // list was built.
                                configurationCellActiveStateOutput = configurationSubPage.UpdateValueCell(configurationCell, nameCheck.Tag.ToString());
                            };
                        break;

                    case ConfigurationCellType.PARAM_OUT_RANGE_LEVEL_UP:
                        editEntryPage = new EditEntryPage();
                        editEntryPage.changeEntryItem =
                             (newTag) =>
                             {
                                 // Two checks come before any change. The text must parse as an
                                 // Int16, so "40000" or "abc" fails. The mode's Validate must then
                                 // accept it; for example, 181 fails the 0..180 check of
                                 // out-of-range mode. Returning false leaves the parameters
                                 // unflagged.
                                 if (short.TryParse(newTag, out short levelUp))
                                 {
                                     if (paramLevelUp.Validate(levelUp))
                                     {
                                         _deviceAngleParam!.NeedUpdateAdd(configurationCell.bUpdate);
                                         paramLevelUp.SetLevel(levelUp);
                                         // The refreshed cell takes the item's formatted level and
                                         // validity flag, the same pair used when the cell was
                                         // first built.
                                         configurationCellOutRangeLevelUp = configurationSubPage.UpdateValueCell(configurationCell, paramLevelUp.GetLevel, paramLevelUp.IsValid);
                                         return true;
                                     }
                                     return false;
                                 }
                                 return false;
                             };
                        editEntryPage.Init(paramLevelUp.GetLevel, Keyboard.Numeric, cTextPlaceholderColor, string.Empty, configurationCell.NameCell, null!, string.Empty, paramLevelUp.LabelBottom, false, paramLevelUp.MaxLength);
                        break;

                    case ConfigurationCellType.PARAM_OUT_RANGE_LEVEL_DOWN:
                        editEntryPage = new EditEntryPage();
                        editEntryPage.changeEntryItem =
                             (newTag) =>
                             {
                                 // The same two checks as the upper threshold apply here, using
                                 // the lower threshold's validator.
                                 if (short.TryParse(newTag, out short levelDown))
                                 {
                                     if (paramLevelDown.Validate(levelDown))
                                     {
                                         _deviceAngleParam!.NeedUpdateAdd(configurationCell.bUpdate);
                                         paramLevelDown.SetLevel(levelDown);
                                         configurationCellOutRangeLevelDown = configurationSubPage.UpdateValueCell(configurationCell, paramLevelDown.GetLevel, paramLevelDown.IsValid);
                                         return true;
                                     }
                                     return false;
                                 }
                                 return false;
                             };
                        editEntryPage.Init(paramLevelDown.GetLevel, Keyboard.Numeric, cTextPlaceholderColor, string.Empty, configurationCell.NameCell, null!, string.Empty, paramLevelDown.LabelBottom, false, paramLevelDown.MaxLength);
                        break;

                    case ConfigurationCellType.PARAM_DIPPER_DELAY_BEGIN:
                        editEntryPage = new EditEntryPage();
                        editEntryPage.changeEntryItem =
                            (newTag) =>
                            {
                                // Delays parse as UInt16, so negative numbers and values above
                                // 65535 fail at this step.
                                if (ushort.TryParse(newTag, out ushort delayBegin))
                                {
                                    if (paramDelayBegin.Validate(delayBegin))
                                    {
                                        _deviceAngleParam!.NeedUpdateAdd(configurationCell.bUpdate);
                                        paramDelayBegin.SetDelay(delayBegin);
                                        configurationCellDipperDelayBegin = configurationSubPage.UpdateValueCell(configurationCell, paramDelayBegin.GetDelay, paramDelayBegin.IsValid);
                                        return true;
                                    }
                                    return false;
                                }
                                return false;
                            };
                        editEntryPage.Init(paramDelayBegin.GetDelay, Keyboard.Numeric, cTextPlaceholderColor, string.Empty, configurationCell.NameCell, null!, string.Empty, paramDelayBegin.LabelBottom, false, paramDelayBegin.MaxLength);
                        break;

                    case ConfigurationCellType.PARAM_DIPPER_DELAY_END:
                        editEntryPage = new EditEntryPage();
                        editEntryPage.changeEntryItem =
                            (newTag) =>
                            {
                                // Follows the same path as the start delay but writes the end
                                // delay fields.
                                if (ushort.TryParse(newTag, out ushort delayEnd))
                                {
                                    if (paramDelayEnd.Validate(delayEnd))
                                    {
                                        _deviceAngleParam!.NeedUpdateAdd(configurationCell.bUpdate);
                                        paramDelayEnd.SetDelay(delayEnd);
                                        configurationCellDipperDelayEnd = configurationSubPage.UpdateValueCell(configurationCell, paramDelayEnd.GetDelay, paramDelayEnd.IsValid);
                                        return true;
                                    }
                                    return false;
                                }
                                return false;
                            };
                        editEntryPage.Init(paramDelayEnd.GetDelay, Keyboard.Numeric, cTextPlaceholderColor, string.Empty, configurationCell.NameCell, null!, string.Empty, paramDelayEnd.LabelBottom, false, paramDelayEnd.MaxLength);
                        break;

                }
                // Only the editor built for the tapped cell is pushed. Other cell types push
                // nothing.
                if (editCheckListPage != null)
                {
                    configurationSubPage.NavigationPushAsync(editCheckListPage);
                }
                else if (editEntryPage != null)
                {
                    configurationSubPage.NavigationPushAsync(editEntryPage);
                }
            };

        /// Формируем основной список для вывода в конфигурационном подменю
        List<ConfigurationCellItem> listConfigurationCellItem = new List<ConfigurationCellItem>();
        // The local list declared above holds this sub-page's cells and is separate from the main
        // list field. The active-state cell is rebuilt from the shared cell with the current state
        // as text, and every mode below lists it last.
        configurationCellActiveStateOutput = new ConfigurationCellItem(configurationCellActiveStateOutput, AGResourcesTkam.StringActiveStateOutput, getActiveStateOutput().ToString());
        // With the output unused, only the active state is offered.
        if (outputMode == DeviceAngleOutputMode.NotUse)
        {
            listConfigurationCellItem.Add(configurationCellActiveStateOutput);
        }

        // Out-of-range and both hysteresis modes show an upper and a lower threshold, each limited
        // to 0..180. Write also requires the upper threshold to be strictly above the lower one.
        if (outputMode == DeviceAngleOutputMode.OutRange)
        {
            paramLevelUp.LabelBottom = new string[] {
                AGResourcesTkam.StringOutRangeUpperThresholdDesc,
                PrineraUtility.SPACE_STR,
                AGResourcesTkam.StringThresholdValueDesc
            };
            paramLevelUp.Validate = ValidateLevel0to180;

            paramLevelDown.LabelBottom = new string[] {
                AGResourcesTkam.StringOutRangeLowerThresholdDesc,
                PrineraUtility.SPACE_STR,
                AGResourcesTkam.StringThresholdValueDesc };
            paramLevelDown.Validate = ValidateLevel0to180;

            configurationCellOutRangeLevelUp = new ConfigurationCellItem(configurationCellOutRangeLevelUp, AGResourcesTkam.StringUpperThreshold, paramLevelUp.GetLevel, paramLevelUp.IsValid);
            configurationCellOutRangeLevelDown = new ConfigurationCellItem(configurationCellOutRangeLevelDown, AGResourcesTkam.StringLowerThreshold, paramLevelDown.GetLevel, paramLevelDown.IsValid);

            listConfigurationCellItem.Add(configurationCellOutRangeLevelUp);
            listConfigurationCellItem.Add(configurationCellOutRangeLevelDown);
            listConfigurationCellItem.Add(configurationCellActiveStateOutput);
        }

        if (outputMode == DeviceAngleOutputMode.Hysteresis1)
        {
            paramLevelUp.LabelBottom = new string[] {
                AGResourcesTkam.StringHysteresisUpperThresholdDesc,
                PrineraUtility.SPACE_STR,
                AGResourcesTkam.StringThresholdValueDesc };
            paramLevelUp.Validate = ValidateLevel0to180;

            paramLevelDown.LabelBottom = new string[] {
                AGResourcesTkam.StringHysteresisLowerThresholdDesc,
                PrineraUtility.SPACE_STR,
                AGResourcesTkam.StringThresholdValueDesc
            };
            paramLevelDown.Validate = ValidateLevel0to180;

            configurationCellOutRangeLevelUp = new ConfigurationCellItem(configurationCellOutRangeLevelUp, AGResourcesTkam.StringUpperThreshold, paramLevelUp.GetLevel, paramLevelUp.IsValid);
            configurationCellOutRangeLevelDown = new ConfigurationCellItem(configurationCellOutRangeLevelDown, AGResourcesTkam.StringLowerThreshold, paramLevelDown.GetLevel, paramLevelDown.IsValid);

            listConfigurationCellItem.Add(configurationCellOutRangeLevelUp);
            listConfigurationCellItem.Add(configurationCellOutRangeLevelDown);
            listConfigurationCellItem.Add(configurationCellActiveStateOutput);
        }

        if (outputMode == DeviceAngleOutputMode.Hysteresis2)
        {
            paramLevelUp.LabelBottom = new string[] {
                AGResourcesTkam.StringHysteresisUpperThresholdDesc,
                PrineraUtility.SPACE_STR,
                AGResourcesTkam.StringThresholdValueDesc };
            paramLevelUp.Validate = ValidateLevel0to180;

            paramLevelDown.LabelBottom = new string[] {
                AGResourcesTkam.StringHysteresisLowerThresholdDesc,
                PrineraUtility.SPACE_STR,
                AGResourcesTkam.StringThresholdValueDesc };
            paramLevelDown.Validate = ValidateLevel0to180;

            configurationCellOutRangeLevelUp = new ConfigurationCellItem(configurationCellOutRangeLevelUp, AGResourcesTkam.StringUpperThreshold, paramLevelUp.GetLevel, paramLevelUp.IsValid);
            configurationCellOutRangeLevelDown = new ConfigurationCellItem(configurationCellOutRangeLevelDown, AGResourcesTkam.StringLowerThreshold, paramLevelDown.GetLevel, paramLevelDown.IsValid);

            listConfigurationCellItem.Add(configurationCellOutRangeLevelUp);
            listConfigurationCellItem.Add(configurationCellOutRangeLevelDown);
            listConfigurationCellItem.Add(configurationCellActiveStateOutput);
        }

        // Dipper lists the threshold, then the power-off delay, then the power-on delay. Delay
        // entries allow five digits, enough for 65535.
        if (outputMode == DeviceAngleOutputMode.Dipper)
        {
            paramLevelUp.LabelBottom = new string[] {
                AGResourcesTkam.StringThresholdDesc,
                PrineraUtility.SPACE_STR,
                AGResourcesTkam.StringThresholdValueDesc };
            paramLevelUp.Validate = ValidateLevel0to180;

            paramDelayBegin.LabelBottom = new string[] {
                AGResourcesTkam.StringDelayBeginDesc,
                PrineraUtility.SPACE_STR,
                AGResourcesTkam.StringDelayValueDesc };
            paramDelayBegin.Validate = ValidateDelay0to65535;
            paramDelayBegin.MaxLength = 5;

            paramDelayEnd.LabelBottom = new string[] {
                AGResourcesTkam.StringDelayEndDesc,
                PrineraUtility.SPACE_STR,
                AGResourcesTkam.StringDelayValueDesc };
            paramDelayEnd.Validate = ValidateDelay0to65535;
            paramDelayEnd.MaxLength = 5;

            configurationCellOutRangeLevelUp = new ConfigurationCellItem(configurationCellOutRangeLevelUp, AGResourcesTkam.StringThreshold, paramLevelUp.GetLevel, paramLevelUp.IsValid);
            configurationCellDipperDelayEnd = new ConfigurationCellItem(configurationCellDipperDelayEnd, AGResourcesTkam.StringPowerOffDelay, paramDelayEnd.GetDelay, paramDelayEnd.IsValid);
            configurationCellDipperDelayBegin = new ConfigurationCellItem(configurationCellDipperDelayBegin, AGResourcesTkam.StringPowerOnDelay, paramDelayBegin.GetDelay, paramDelayBegin.IsValid);

            listConfigurationCellItem.Add(configurationCellOutRangeLevelUp);
            listConfigurationCellItem.Add(configurationCellDipperDelayEnd);
            listConfigurationCellItem.Add(configurationCellDipperDelayBegin);
            listConfigurationCellItem.Add(configurationCellActiveStateOutput);
        }

        // Blade reuses the start-delay fields under the plain delay label and has no end delay.
        if (outputMode == DeviceAngleOutputMode.Blade)
        {
            paramLevelUp.LabelBottom = new string[] {
                AGResourcesTkam.StringThresholdDesc,
                PrineraUtility.SPACE_STR,
                AGResourcesTkam.StringThresholdValueDesc };
            paramLevelUp.Validate = ValidateLevel0to180;

            paramDelayBegin.LabelBottom = new string[] {
                AGResourcesTkam.StringBladeDelayBeginDesc,
                PrineraUtility.SPACE_STR,
                AGResourcesTkam.StringDelayValueDesc };
            paramDelayBegin.Validate = ValidateDelay0to65535;
            paramDelayBegin.MaxLength = 5;

            configurationCellOutRangeLevelUp = new ConfigurationCellItem(configurationCellOutRangeLevelUp, AGResourcesTkam.StringThreshold, paramLevelUp.GetLevel, paramLevelUp.IsValid);
            configurationCellDipperDelayBegin = new ConfigurationCellItem(configurationCellDipperDelayBegin, AGResourcesTkam.StringDelay, paramDelayBegin.GetDelay, paramDelayBegin.IsValid);

            listConfigurationCellItem.Add(configurationCellOutRangeLevelUp);
            listConfigurationCellItem.Add(configurationCellDipperDelayBegin);
            listConfigurationCellItem.Add(configurationCellActiveStateOutput);
        }

        // Vibration shows the threshold as a percent and stores its delay in the start-delay
        // fields. Write checks this threshold against 0..999.
        if (outputMode == DeviceAngleOutputMode.Vibration)
        {
            paramLevelUp.LabelBottom = new string[] {
                AGResourcesTkam.StringVibrationThresholdDesc,
                PrineraUtility.SPACE_STR,
                AGResourcesTkam.StringThresholdPercentValueDesc };

            paramDelayBegin.LabelBottom = new string[] {
                AGResourcesTkam.StringDelayEndDesc,
                PrineraUtility.SPACE_STR,
                AGResourcesTkam.StringDelayValueDesc };
            paramDelayBegin.Validate = ValidateDelay0to65535;
            paramDelayBegin.MaxLength = 5;

            configurationCellOutRangeLevelUp = new ConfigurationCellItem(configurationCellOutRangeLevelUp, AGResourcesTkam.StringThresholdPercent, paramLevelUp.GetLevel, paramLevelUp.IsValid);
            configurationCellDipperDelayBegin = new ConfigurationCellItem(configurationCellDipperDelayBegin, AGResourcesTkam.StringDelay, paramDelayBegin.GetDelay, paramDelayBegin.IsValid);

            listConfigurationCellItem.Add(configurationCellOutRangeLevelUp);
            listConfigurationCellItem.Add(configurationCellDipperDelayBegin);
            listConfigurationCellItem.Add(configurationCellActiveStateOutput);

        }

        // Temperature mode reuses the level fields as Celsius thresholds limited to -40..85.
        if (outputMode == DeviceAngleOutputMode.Temper)
        {
            paramLevelUp.LabelBottom = new string[] {
                AGResourcesTkam.StringUpperTemperatureThreshold,
                PrineraUtility.SPACE_STR,
                AGResourcesTkam.StringTemperatureValueDesc };
            paramLevelUp.Validate = ValidateLevelMinus40toPlus85;

            paramLevelDown.LabelBottom = new string[] {
                AGResourcesTkam.StringLowerTemperatureThreshold,
                PrineraUtility.SPACE_STR,
                AGResourcesTkam.StringTemperatureValueDesc
            };
            paramLevelDown.Validate = ValidateLevelMinus40toPlus85;

            configurationCellOutRangeLevelUp = new ConfigurationCellItem(configurationCellOutRangeLevelUp, AGResourcesTkam.StringUpperThresholdCelsius, paramLevelUp.GetLevel, paramLevelUp.IsValid);
            configurationCellOutRangeLevelDown = new ConfigurationCellItem(configurationCellOutRangeLevelDown, AGResourcesTkam.StringLowerThresholdCelsius, paramLevelDown.GetLevel, paramLevelDown.IsValid);

            listConfigurationCellItem.Add(configurationCellOutRangeLevelUp);
            listConfigurationCellItem.Add(configurationCellOutRangeLevelDown);
            listConfigurationCellItem.Add(configurationCellActiveStateOutput);
        }

        // Roll and tangage use only the upper threshold, 0..90. The two-digit entry limit still
        // fits 90.
        if (outputMode == DeviceAngleOutputMode.Roll)
        {
            paramLevelUp.LabelBottom = new string[] {
                AGResourcesTkam.StringRollThresholdDesc,
                PrineraUtility.SPACE_STR,
                AGResourcesTkam.StringThresholdPositiveValueDesc
            };
            paramLevelUp.Validate = ValidateLevel0to90;
            paramLevelUp.MaxLength = 2;

            configurationCellOutRangeLevelUp = new ConfigurationCellItem(configurationCellOutRangeLevelUp, AGResourcesTkam.StringThresholdTransverse, paramLevelUp.GetLevel, paramLevelUp.IsValid);

            listConfigurationCellItem.Add(configurationCellOutRangeLevelUp);
            listConfigurationCellItem.Add(configurationCellActiveStateOutput);
        }

        if (outputMode == DeviceAngleOutputMode.Tangage)
        {
            paramLevelUp.LabelBottom = new string[] {
                AGResourcesTkam.StringTangageThresholdDesc,
                PrineraUtility.SPACE_STR,
                AGResourcesTkam.StringThresholdPositiveValueDesc
            };
            paramLevelUp.Validate = ValidateLevel0to90;
            paramLevelUp.MaxLength = 2;

            configurationCellOutRangeLevelUp = new ConfigurationCellItem(configurationCellOutRangeLevelUp, AGResourcesTkam.StringThresholdLongitudinal, paramLevelUp.GetLevel, paramLevelUp.IsValid);

            listConfigurationCellItem.Add(configurationCellOutRangeLevelUp);
            listConfigurationCellItem.Add(configurationCellActiveStateOutput);
        }

        // A mode matched by none of the branches above gives an empty list.
        configurationSubPage.Init(title, listConfigurationCellItem);
        return configurationSubPage;
    }

    /// <summary>
    /// Converts the chosen output's stored state to an int for the check list and cell text.
    /// </summary>
    int GetActiveStateOutput(NumderOutputSensor numderOutput)
    {
        if (numderOutput == NumderOutputSensor.Output1)
        {
            return Convert.ToInt32(_deviceAngleParam!.ActiveStateOutput1);
        }
        return Convert.ToInt32(_deviceAngleParam!.ActiveStateOutput2);
    }

    /// <summary>
    /// Any non-zero value is stored as true; for example, 2 becomes true and reads back as 1.
    /// </summary>
    void SetActiveStateOutput(NumderOutputSensor numderOutput, int activeStateOutput)
    {
        if (numderOutput == NumderOutputSensor.Output1)
        {
            _deviceAngleParam!.ActiveStateOutput1 = Convert.ToBoolean(activeStateOutput);
            return;
        }
        _deviceAngleParam!.ActiveStateOutput2 = Convert.ToBoolean(activeStateOutput);
    }

    /// Для 1 порога
    Int16 GetLevelUp(NumderOutputSensor numderOutput)
    {
        if (numderOutput == NumderOutputSensor.Output1)
        {
            return _deviceAngleParam!.LevelUp1;
        }
        return _deviceAngleParam!.LevelUp2;
    }

    /// <summary>
    /// The setters store values without checking them. Range checks happen in the edit callbacks
    /// and again in CheckDeviceAngleParam.
    /// </summary>
    void SetLevelUp(NumderOutputSensor numderOutput, Int16 levelUp)
    {
        if (numderOutput == NumderOutputSensor.Output1)
        {
            _deviceAngleParam!.LevelUp1 = levelUp;
            return;
        }
        _deviceAngleParam!.LevelUp2 = levelUp;
    }

    /// Для 2 порога
    Int16 GetLevelDown(NumderOutputSensor numderOutput)
    {
        if (numderOutput == NumderOutputSensor.Output1)
        {
            return _deviceAngleParam!.LevelDown1;
        }
        return _deviceAngleParam!.LevelDown2;
    }

    void SetLevelDown(NumderOutputSensor numderOutput, Int16 levelDown)
    {
        if (numderOutput == NumderOutputSensor.Output1)
        {
            _deviceAngleParam!.LevelDown1 = levelDown;
            return;
        }
        _deviceAngleParam!.LevelDown2 = levelDown;
    }

    /// Для задержки начала действия выхода
    UInt16 GetDelayBegin(NumderOutputSensor numderOutput)
    {
        if (numderOutput == NumderOutputSensor.Output1)
        {
            return _deviceAngleParam!.DelayBegin1;
        }
        return _deviceAngleParam!.DelayBegin2;
    }

    void SetDelayBegin(NumderOutputSensor numderOutput, UInt16 delayBegin)
    {
        if (numderOutput == NumderOutputSensor.Output1)
        {
            _deviceAngleParam!.DelayBegin1 = delayBegin;
            return;
        }
        _deviceAngleParam!.DelayBegin2 = delayBegin;
    }

    /// Для задержки окончания действия выхода
    UInt16 GetDelayEnd(NumderOutputSensor numderOutput)
    {
        if (numderOutput == NumderOutputSensor.Output1)
        {
            return _deviceAngleParam!.DelayEnd1;
        }
        return _deviceAngleParam!.DelayEnd2;
    }

    void SetDelayEnd(NumderOutputSensor numderOutput, UInt16 delayEnd)
    {
        if (numderOutput == NumderOutputSensor.Output1)
        {
            _deviceAngleParam!.DelayEnd1 = delayEnd;
            return;
        }
        _deviceAngleParam!.DelayEnd2 = delayEnd;
    }

    /// <summary>
    /// Bounds are inclusive: 0 and 180 pass, -1 and 181 fail. Used for the threshold-pair modes,
    /// dipper and blade.
    /// </summary>
    bool ValidateLevel0to180(Int16 level)
    {
        if (0 <= level && level <= 180)
        {
            return true;
        }

        return false;
    }

    bool ValidateLevel0to90(Int16 level)
    {
        if (0 <= level && level <= 90)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// In this class only CheckDeviceAngleParam calls this, for the vibration threshold.
    /// </summary>
    bool ValidateLevel0to999(Int16 level)
    {
        if (0 <= level && level <= 999)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Every UInt16 lies within 0..65535, so this returns true for any argument. Out-of-range delay
    /// text is already rejected by ushort.TryParse.
    /// </summary>
    bool ValidateDelay0to65535(UInt16 delay)
    {
        if (0 <= delay && delay <= 65535)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Bounds are inclusive: -40 and 85 pass, -41 and 86 fail.
    /// </summary>
    bool ValidateLevelMinus40toPlus85(Int16 level)
    {
        if (-40 <= level && level <= 85)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns false when the chosen output's stored values break its mode's rules, and sets
    /// levelUpDown only when threshold order is the cause. Modes with no case, such as NotUse,
    /// pass. For example, out-of-range mode with up 20 and down 20 fails with levelUpDown true,
    /// since equal thresholds are refused. Up 200 with down 10 passes the order check but fails the
    /// 0..180 range, with levelUpDown false.
    /// </summary>
    bool CheckDeviceAngleParam(DeviceAngleOutputMode outputMode, NumderOutputSensor numderOutput, out bool levelUpDown)
    {
        Int16 levelUp;
        Int16 levelDown;
        UInt16 delayBegin;
        UInt16 delayEnd;

        switch (outputMode)
        {
            case DeviceAngleOutputMode.OutRange:
            case DeviceAngleOutputMode.Hysteresis1:
            case DeviceAngleOutputMode.Hysteresis2:
                levelUp = GetLevelUp(numderOutput);
                levelDown = GetLevelDown(numderOutput);
                // Order is checked before range, so a pair that is both reversed and out of range
                // reports the order message.
                if (levelUp <= levelDown)
                {
                    levelUpDown = true;
                    return false;
                }
                if (!ValidateLevel0to180(levelUp) || !ValidateLevel0to180(levelDown))
                {
                    levelUpDown = false;
                    return false;
                }
                break;

            case DeviceAngleOutputMode.Dipper:
                levelUp = GetLevelUp(numderOutput);
                delayBegin = GetDelayBegin(numderOutput);
                delayEnd = GetDelayEnd(numderOutput);
                if (!ValidateLevel0to180(levelUp) || !ValidateDelay0to65535(delayBegin) || !ValidateDelay0to65535(delayEnd))
                {
                    levelUpDown = false;
                    return false;
                }
                break;

            case DeviceAngleOutputMode.Blade:
                levelUp = GetLevelUp(numderOutput);
                delayBegin = GetDelayBegin(numderOutput);
                if (!ValidateLevel0to180(levelUp) || !ValidateDelay0to65535(delayBegin))
                {
                    levelUpDown = false;
                    return false;
                }
                break;

            case DeviceAngleOutputMode.Vibration:
                levelUp = GetLevelUp(numderOutput);
                delayBegin = GetDelayBegin(numderOutput);
                // Vibration allows a wider threshold range than the other angle modes.
                if (!ValidateLevel0to999(levelUp) || !ValidateDelay0to65535(delayBegin))
                {
                    levelUpDown = false;
                    return false;
                }
                break;

            case DeviceAngleOutputMode.Temper:
                levelUp = GetLevelUp(numderOutput);
                // Temperature thresholds may be negative; for example, up 10 and down -5 passes
                // both order and range.
                levelDown = GetLevelDown(numderOutput);
                if (levelUp <= levelDown)
                {
                    levelUpDown = true;
                    return false;
                }
                if (!ValidateLevelMinus40toPlus85(levelUp) || !ValidateLevelMinus40toPlus85(levelDown))
                {
                    levelUpDown = false;
                    return false;
                }
                break;

            case DeviceAngleOutputMode.Roll:
            case DeviceAngleOutputMode.Tangage:
                levelUp = GetLevelUp(numderOutput);
                if (!ValidateLevel0to90(levelUp))
                {
                    levelUpDown = false;
                    return false;
                }
                break;
        }

        // Every failure path sets levelUpDown itself. This assignment covers the passing cases,
        // since an out parameter must be set before returning.
        levelUpDown = false;
        return true;
    }

    #endregion private
}
