/*
 * Presents a sensor's settings as a grouped list of cells and edits them. The constructor fixes
 * the section headers and the order of the cells in the base class's listConfigurationCellItem.
 * Update stores the DeviceLlsParam it receives and refreshes each cell's text from it. ItemTapped
 * opens a check-list, entry or stepper page for the tapped cell. Each page's callback writes the
 * new value back into the same stored DeviceLlsParam, marks the cell with NeedUpdateAdd and
 * refreshes the cell. Write checks rules that span several fields before handing the object on, so
 * Update must run before ItemTapped and Write can do anything useful.
 */
using BelleVan.Classes;
using BelleVan.MyElements;
using Strings = BelleVan.Resources.Strings;
using CommunityToolkit.Maui.Core;
using JalroLio;
using JalroLio.Devices;
using JalroLio.DevicesParam;
using JalroLio.Events;
using JalroLioPages;
using System.Linq;
using System.Text;
using PrineraConsts;

namespace BelleVan.ViewModels.Configurations
{
    /// <summary>
    /// Конфигурации АГЛС
    /// </summary>
    class AGLSConfiguration : LsConfigurationBase
    {
        /// <summary>
        /// Set only by Update, which makes it null again if the object passed in is not a
        /// DeviceLlsParam. The editor callbacks read this field each time they run, not a copy
        /// taken when the page opened, so a later Update redirects pending edits into the new
        /// object.
        /// </summary>
        DeviceLlsParam? deviceLlsParam;
        /// <summary>
        /// Each cell holds a label, an initial text, a command byte and a ConfigurationCellType
        /// that ItemTapped switches on. The fields are reassigned from the result of
        /// ConfigurationCellItem.UpdateValueCell whenever a value changes, so they always hold the
        /// instance that the list refresh returned.
        /// </summary>
        ConfigurationCellItem configurationCellFullTank = new(Strings.AGResources.StringFullTank, "0", Consts.CMD_RD_WR_FULLTANK, ConfigurationCellType.PARAM_FULL_TANK);
        ConfigurationCellItem configurationCellEmptyTank = new(Strings.AGResources.StringEmptyTank, "0", Consts.CMD_RD_WR_EMPTY, ConfigurationCellType.PARAM_EMPTY_TANK);
        ConfigurationCellItem configurationCellAddr = new(Strings.AGResources.StringNetworkAddress, "0", Consts.CMD_RD_WR_ADDR, ConfigurationCellType.PARAM_ADDRESS_LLS);
        ConfigurationCellItem configurationCellBaudRate = new(Strings.AGResources.StringBaudRate, "0", Consts.CMD_RD_WR_SPEED_BYTE, ConfigurationCellType.PARAM_BAUDRATE);
        ConfigurationCellItem configurationCellProtocol = new(Strings.AGResources.StringFormatModbus, "0", Consts.CMD_RD_WR_PROTOCOL, ConfigurationCellType.PARAM_PROTOCOL);
        ConfigurationCellItem configurationCellAveragingMethod = new(Strings.AGResources.StringAveragingMethod, "0", Consts.CMD_RD_WR_TYPE_AVERAGING, ConfigurationCellType.PARAM_AVERAGING_TYPE);
        ConfigurationCellItem configurationCellIntervalAveraging = new(Strings.AGResources.StringAveragingInterval, "0", Consts.CMD_RD_WR_AVERAGE_TIME, ConfigurationCellType.PARAM_TIME_AVERAGING);
        ConfigurationCellItem configurationCellFormatIndications = new(Strings.AGResources.StringReadingsFormat, "0", Consts.CMD_RD_WR_OUT_FORMAT, ConfigurationCellType.PARAM_OUT_FORMAT);
        ConfigurationCellItem configurationCellRange = new(Strings.AGResources.StringRange, "0", Consts.CMD_RD_WR_RANGE_OUT, ConfigurationCellType.PARAM_RANGE_OUT);
        ConfigurationCellItem configurationCellTypeOutputSignal = new(Strings.AGResources.StringOutputSignalType, "0", Consts.CMD_RD_WR_OUT_FREQ_MODE, ConfigurationCellType.PARAM_TYPE_OUT_FREQ_MODE);
        ConfigurationCellItem configurationCellFrequencyFullTank = new(Strings.AGResources.StringFullTankFrequency, "0", Consts.CMD_RD_WR_FLOAT_FULLTANK, ConfigurationCellType.PARAM_FREQ_FULL_TANK);
        ConfigurationCellItem configurationCellFrequencyEmptyTank = new(Strings.AGResources.StringEmptyTankFrequency, "0", Consts.CMD_RD_WR_FLOAT_EMPTY, ConfigurationCellType.PARAM_FREQ_EMPTY_TANK);
        /// <summary>
        /// The password cell starts with empty text and is never given a value afterwards, so the
        /// current password is not displayed.
        /// </summary>
        ConfigurationCellItem configurationCellPassword = new(Strings.AGResources.StringPassword, string.Empty, (byte)EParamCommonWrite.GetSetPass, ConfigurationCellType.PARAM_PASS_BT);
        /// <summary>
        /// The dashes are the placeholder text that the ItemTapped and Update code also show when
        /// the identifier is empty.
        /// </summary>
        ConfigurationCellItem configurationCellBtId = new(Strings.AGResources.StringIdentifier, "-------", (byte)EParamCommonWrite.GetSetBtId, ConfigurationCellType.PARAM_BT_ID);
        /// <summary>
        /// This cell and the next one share CMD_RD_WR_AUTO_ISSUE, and the cells below share
        /// CMD_RD_WR_RANGE_MA. Only the ConfigurationCellType tells them apart, and it picks both
        /// the editor and the field of DeviceLlsParam that gets changed.
        /// </summary>
        ConfigurationCellItem configurationCellAutomaticDataTransfer = new(Strings.AGResources.StringAutomaticDataTransfer, "0", Consts.CMD_RD_WR_AUTO_ISSUE, ConfigurationCellType.PARAM_AUTO_ISSUE_MODE);
        ConfigurationCellItem configurationCellAutoTransferInterval = new(Strings.AGResources.StringAutoTransferInterval, "0", Consts.CMD_RD_WR_AUTO_ISSUE, ConfigurationCellType.PARAM_AUTO_ISSUE_INTERVAL);
        ConfigurationCellItem configurationCellMinLevel = new(Strings.AGResources.StringMinLevel, "0", Consts.CMD_RD_WR_RANGE_MA, ConfigurationCellType.PARAM_RANGE_OUT_FULL_MIN);
        ConfigurationCellItem configurationCellMaxLevel = new(Strings.AGResources.StringMaxLevel, "0", Consts.CMD_RD_WR_RANGE_MA, ConfigurationCellType.PARAM_RANGE_OUT_FULL_MAX);
        /// <summary>
        /// Both PIN-activation and data-format cells carry the same OptionPRINERAMonitor command
        /// byte. The PIN cell uses GetSetPin instead.
        /// </summary>
        ConfigurationCellItem configurationCellPinEnabled = new(Strings.AGResources.StringPINActivation, "0", (byte)EParamCommonWrite.OptionPRINERAMonitor, ConfigurationCellType.PARAM_PIN_BT_ENABLED);
        ConfigurationCellItem configurationCellAdFormat = new(Strings.AGResources.StringDataFormat, "0", (byte)EParamCommonWrite.OptionPRINERAMonitor, ConfigurationCellType.PARAM_PIN_BT_DATA_FORMAT);
        ConfigurationCellItem configurationCellPin = new(Strings.AGResources.StringPIN, "0", (byte)EParamCommonWrite.GetSetPin, ConfigurationCellType.PARAM_PIN_BT_PIN);

        /// <summary>
        /// Builds the list in display order. Each section starts with a header cell made from an
        /// upper-cased title, followed by that section's cells. configurationCellAveragingMethod
        /// and configurationCellRange are not added here. Update inserts the averaging-method cell
        /// after the protocol cell when the device reports a nonzero averaging type. Update
        /// refreshes the other optional cells only if they are in the list.
        /// </summary>
        internal AGLSConfiguration(IndividualSensorSettings individualSensorSettings) : base(individualSensorSettings)
        {
            // A header cell is built with the title-only constructor. It has no
            // ConfigurationCellType case in ItemTapped, so tapping it yields no editor page.
            listConfigurationCellItem.Add(new ConfigurationCellItem(Strings.AGResources.StringCalibration.ToUpper()));
            listConfigurationCellItem.Add(configurationCellFullTank); // Калибровка полного бака 
            listConfigurationCellItem.Add(configurationCellEmptyTank); // Калибровка пустого бака 

            listConfigurationCellItem.Add(new ConfigurationCellItem(Strings.AGResources.StringGeneralSettings.ToUpper()));
            listConfigurationCellItem.Add(configurationCellBtId); // Идентификатор
            listConfigurationCellItem.Add(configurationCellAddr); // Сетевой адрес 
            listConfigurationCellItem.Add(configurationCellBaudRate); // Скорость обмена 
            listConfigurationCellItem.Add(configurationCellAutomaticDataTransfer); // Режим автоматической выдачи данных 
            listConfigurationCellItem.Add(configurationCellAutoTransferInterval); // Интервал автоматической передачи 
            listConfigurationCellItem.Add(configurationCellProtocol); // Формат выдачи 
            listConfigurationCellItem.Add(configurationCellIntervalAveraging); // Время усреднения сигнала
            listConfigurationCellItem.Add(configurationCellFormatIndications); // Формат выдачи показаний 
            listConfigurationCellItem.Add(configurationCellMinLevel); // Минимальный уровень
            listConfigurationCellItem.Add(configurationCellMaxLevel); // Максимальный уровень

            listConfigurationCellItem.Add(new ConfigurationCellItem(Strings.AGResources.StringFrequencyOutput.ToUpper()));
            listConfigurationCellItem.Add(configurationCellTypeOutputSignal); // Тип выходного сигнала 
            listConfigurationCellItem.Add(configurationCellFrequencyFullTank); // Частота полного бака
            listConfigurationCellItem.Add(configurationCellFrequencyEmptyTank); // Частота пустого бака 

            listConfigurationCellItem.Add(new ConfigurationCellItem(Strings.AGResources.StringPRINERAMonitorSettings.ToUpper()));
            listConfigurationCellItem.Add(configurationCellPinEnabled); // Активация PIN кода
            listConfigurationCellItem.Add(configurationCellPin); // PIN код
            listConfigurationCellItem.Add(configurationCellAdFormat); // Формат данных

            listConfigurationCellItem.Add(new ConfigurationCellItem(Strings.AGResources.StringProtection.ToUpper()));
            listConfigurationCellItem.Add(configurationCellPassword); // Пароль 
        }

        /// <summary>
        /// Chooses an editor page from the tapped cell's type and returns it through
        /// CreateItemTappedResult. A case sets at most one of the three page variables, and any
        /// type without a case (such as a header) passes three nulls. Every case dereferences
        /// deviceLlsParam with !, so Update must already have stored a DeviceLlsParam. Each
        /// callback follows the same order: flag the cell with NeedUpdateAdd(bUpdate), write the
        /// field, then refresh the cell text through UpdateValueCell and keep the returned instance
        /// in the matching field.
        /// </summary>
        internal override BaseEditPage? ItemTapped(ConfigurationCellItem configurationCell, BaseDeviceBle deviceLls)
        {
            // Read from the application's resources on each tap and passed to every entry page
            // opened below.
            var backgrounColor = (Color)Application.Current.Resources["TextPlaceholderColor"];
            EditCheckListPage? editCheckListPage = null;
            EditEntryPage? editEntryPage = null;
            EditStepperPage? editStepperPage = null;

            switch (configurationCell.configurationCellType)
            {
                // The check list is preselected by the current baud rate cast to int. The choice's
                // Tag becomes the new rate. Unlike the other check lists, the cell shows the
                // numeric rate instead of the chosen item's Name.
                case ConfigurationCellType.PARAM_BAUDRATE:
                    editCheckListPage = new();
                    editCheckListPage.Init(PRINERAStringConst.ArrayBaudRate, (int)deviceLlsParam!.baudRate,
                        configurationCell.NameCell, string.Empty);
                    editCheckListPage.changeCheckItem = (nameCheck) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.baudRate = (uint)nameCheck.Tag;
                        configurationCellBaudRate = ConfigurationCellItem.UpdateValueCell(
                            listConfigurationCellItem, configurationCell, deviceLlsParam.baudRate.ToString());
                    };
                    break;
                // The choice's Tag is stored as the protocol byte and its Name becomes the cell
                // text. Update takes its text for this cell from
                // PRINERAStringConst.ArrayFormatModbus_1_60, not from the array offered here.
                case ConfigurationCellType.PARAM_PROTOCOL:
                    editCheckListPage = new();
                    editCheckListPage.Init(PRINERAStringConst.ArrayFormatModbus, deviceLlsParam!.protocol,
                        configurationCell.NameCell, string.Empty);
                    editCheckListPage.changeCheckItem = (nameCheck) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.protocol = (byte)nameCheck.Tag;
                        configurationCellProtocol = ConfigurationCellItem.UpdateValueCell(
                            listConfigurationCellItem, configurationCell, nameCheck.Name);
                    };
                    break;
                // Choosing an averaging type also changes the meaning and allowed range of the
                // averaging-time cell, so that cell is relabelled, clamped and refreshed here as
                // well as the tapped cell.
                case ConfigurationCellType.PARAM_AVERAGING_TYPE:
                    editCheckListPage = new();
                    editCheckListPage.Init(PRINERAStringConst.ArrayTypeAveraging, deviceLlsParam!.typeAveraging,
                        configurationCell.NameCell, string.Empty);
                    editCheckListPage.changeCheckItem = (nameCheck) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.typeAveraging = (byte)nameCheck.Tag;
                        configurationCellAveragingMethod = ConfigurationCellItem.UpdateValueCell(
                            listConfigurationCellItem, configurationCell, nameCheck.Name);

                        // Type 0 leaves AveragingTime as it is; its stepper range for this type
                        // (1..200) contains the whole 10..99 range used by other types.
                        if (deviceLlsParam.typeAveraging == 0)
                        {
                            configurationCellIntervalAveraging.NameCell = Strings.AGResources.StringAveragingInterval;
                        }
                        else
                        {
                            // For any nonzero type the value is treated as a weight factor limited
                            // to 10..99, the same bounds the stepper uses. For example, switching
                            // to type 1 with AveragingTime 150 stores 99, and 4 becomes 10. In
                            // both cases the averaging-time cell is flagged too, so the clamped
                            // value is written even though that cell was not edited.
                            configurationCellIntervalAveraging.NameCell = Strings.AGResources.StringWeightFactorPr;
                            if (deviceLlsParam.AveragingTime < 10)
                            {
                                deviceLlsParam.AveragingTime = 10;
                                deviceLlsParam.NeedUpdateAdd(configurationCellIntervalAveraging.bUpdate);
                            }
                            else if (deviceLlsParam.AveragingTime > 99)
                            {
                                deviceLlsParam.AveragingTime = 99;
                                deviceLlsParam.NeedUpdateAdd(configurationCellIntervalAveraging.bUpdate);
                            }
                        }
                        // Refreshed through its own field, not configurationCell, because the
                        // tapped cell here is the averaging-method cell. This runs on every
                        // choice, so the cell picks up both the new label and any clamped value.
                        configurationCellIntervalAveraging = ConfigurationCellItem.UpdateValueCell(
                            listConfigurationCellItem, configurationCellIntervalAveraging,
                            deviceLlsParam.AveragingTime.ToString());
                    };
                    break;
                case ConfigurationCellType.PARAM_OUT_FORMAT:
                    editCheckListPage = new();
                    editCheckListPage.Init(PRINERAStringConst.ArrayFormatIndications, deviceLlsParam!.outFormat,
                        configurationCell.NameCell, string.Empty);
                    editCheckListPage.changeCheckItem = (nameCheck) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.outFormat = (byte)nameCheck.Tag;
                        configurationCellFormatIndications = ConfigurationCellItem.UpdateValueCell(
                            listConfigurationCellItem, configurationCell, nameCheck.Name);
                    };
                    break;
                case ConfigurationCellType.PARAM_RANGE_OUT:
                    editCheckListPage = new();
                    editCheckListPage.Init(PRINERAStringConst.ArrayRange, deviceLlsParam!.rangeOut,
                        configurationCell.NameCell, string.Empty);
                    editCheckListPage.changeCheckItem = (nameCheck) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.rangeOut = (byte)nameCheck.Tag;
                        configurationCellRange = ConfigurationCellItem.UpdateValueCell(
                            listConfigurationCellItem, configurationCell, nameCheck.Name);
                    };
                    break;
                case ConfigurationCellType.PARAM_TYPE_OUT_FREQ_MODE:
                    editCheckListPage = new();
                    editCheckListPage.Init(PRINERAStringConst.ArrayTypeOutputSignal, deviceLlsParam!.outFreqMode,
                        configurationCell.NameCell, string.Empty);
                    editCheckListPage.changeCheckItem = (nameCheck) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.outFreqMode = (byte)nameCheck.Tag;
                        configurationCellTypeOutputSignal = ConfigurationCellItem.UpdateValueCell(
                            listConfigurationCellItem, configurationCell, nameCheck.Name);
                    };
                    break;
                // Accepts any text that parses as an int. The value is stored and flagged even
                // when it is outside 100..3000; bValid only marks the cell as invalid and is
                // returned to the page. For example, "50" stores 50, marks the cell invalid and
                // returns false, and Write later refuses it. Text that does not parse returns
                // false and changes nothing.
                case ConfigurationCellType.PARAM_FREQ_FULL_TANK:
                    editEntryPage = new()
                    {
                        changeEntryItem = (newTag) =>
                        {
                            if (int.TryParse(newTag, out int tag))
                            {
                                bool bValid = 100 <= tag && tag <= 3000;
                                deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                                deviceLlsParam.freqFullTank = tag;
                                configurationCellFrequencyFullTank = ConfigurationCellItem.UpdateValueCell(
                                    listConfigurationCellItem, configurationCell,
                                    deviceLlsParam.freqFullTank.ToString(), bValid);
                                return bValid;
                            }
                            return false;
                        }
                    };
                    // The description shown is StringFrequencyRange, matching the 100..3000 check
                    // in the callback and in Write.
                    editEntryPage.Init(deviceLlsParam!.freqFullTank.ToString(), Keyboard.Numeric, backgrounColor,
                        string.Empty, configurationCell.NameCell, string.Empty, string.Empty,
                        Strings.AGResources.StringFrequencyRange, false, 4);
                    break;
                // Same rules as the full-tank frequency, applied to freqEmptyTank. Write also
                // rejects the two frequencies being equal.
                case ConfigurationCellType.PARAM_FREQ_EMPTY_TANK:
                    editEntryPage = new()
                    {
                        changeEntryItem = (newTag) =>
                        {
                            if (int.TryParse(newTag, out int tag))
                            {
                                bool bValid = 100 <= tag && tag <= 3000;
                                deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                                deviceLlsParam.freqEmptyTank = tag;
                                configurationCellFrequencyEmptyTank = ConfigurationCellItem.UpdateValueCell(
                                    listConfigurationCellItem, configurationCell,
                                    deviceLlsParam.freqEmptyTank.ToString(), bValid);
                                return bValid;
                            }
                            return false;
                        }
                    };
                    editEntryPage.Init(deviceLlsParam!.freqEmptyTank.ToString(), Keyboard.Numeric, backgrounColor,
                        string.Empty, configurationCell.NameCell, string.Empty, string.Empty,
                        Strings.AGResources.StringFrequencyRange, false, 4);
                    break;
                // Any text that parses as a uint is accepted with no range check, while negative
                // or non-numeric text returns false and keeps the old value. Write only refuses
                // fullTank equal to emptyTank.
                case ConfigurationCellType.PARAM_FULL_TANK:
                    editEntryPage = new()
                    {
                        changeEntryItem = (newTag) =>
                        {
                            if (uint.TryParse(newTag, out uint tag))
                            {
                                deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                                deviceLlsParam.fullTank = tag;
                                configurationCellFullTank = ConfigurationCellItem.UpdateValueCell(
                                    listConfigurationCellItem, configurationCell,
                                    deviceLlsParam.fullTank.ToString());
                                return true;
                            }
                            return false;
                        }
                    };
                    // The page also receives the current rawFreq and an EmptyFullTankView, so the
                    // calibration screen can show live readings while the user enters the value.
                    var emptyFullTankViewFull = new EmptyFullTankView();
                    editEntryPage.Init(deviceLlsParam!.fullTank.ToString(), Keyboard.Numeric, backgrounColor,
                        string.Empty, configurationCell.NameCell, string.Empty, deviceLlsParam!.rawFreq.ToString(),
                        string.Empty, true, 6, emptyFullTankViewFull, false);
                    // Live readings come from the connection's event manager. The handler runs
                    // only while connected and when the event carries a DeviceLlsParam. Its
                    // pattern variable deviceLlsParam shadows the field, so it reads the freshly
                    // received object, not the stored one the callback edits.
                    ManagerConnectEvent mceFull = BluetoothService.GetManagerConnectEvent(deviceLls);
                    EventHandler<UpdateConnectEventArgs> ufcFull = (sender, e) =>
                    {
                        if (e.IsConnect && e.DeviceBaseParam as DeviceLlsParam is DeviceLlsParam deviceLlsParam)
                        {
                            editEntryPage.UpdateValue(deviceLlsParam.rawFreq.ToString());
                            emptyFullTankViewFull.UpdateValue(e.IsConnect, deviceLlsParam);
                        }
                    };
                    // Subscriptions are tied to the page's visibility: added on Appearing and
                    // removed on Disappearing. Each appearance therefore adds the handlers once
                    // and each disappearance removes them once, so the manager stops calling into
                    // the page once it is off screen.
                    editEntryPage.Appearing += (s1, e1) =>
                    {
                        mceFull.UpdateFormConnect += ufcFull;
                        mceFull.UpdateFormConfig += emptyFullTankViewFull.UpdateConnect;
                    };
                    editEntryPage.Disappearing += (s2, e2) =>
                    {
                        mceFull.UpdateFormConnect -= ufcFull;
                        mceFull.UpdateFormConfig -= emptyFullTankViewFull.UpdateConnect;
                    };
                    break;
                // Mirror of the full-tank case for emptyTank, with its own view, handler and
                // subscription pair so the two pages never share handlers.
                case ConfigurationCellType.PARAM_EMPTY_TANK:
                    editEntryPage = new()
                    {
                        changeEntryItem = (newTag) =>
                        {
                            if (uint.TryParse(newTag, out uint tag))
                            {
                                deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                                deviceLlsParam.emptyTank = tag;
                                configurationCellEmptyTank = ConfigurationCellItem.UpdateValueCell(
                                    listConfigurationCellItem, configurationCell,
                                    deviceLlsParam.emptyTank.ToString());
                                return true;
                            }
                            return false;
                        }
                    };
                    var emptyFullTankViewEmpty = new EmptyFullTankView();
                    editEntryPage.Init(deviceLlsParam!.emptyTank.ToString(), Keyboard.Numeric, backgrounColor,
                        string.Empty, configurationCell.NameCell, string.Empty, deviceLlsParam!.rawFreq.ToString(),
                        string.Empty, true, 6, emptyFullTankViewEmpty, false);
                    ManagerConnectEvent mceEmpty = BluetoothService.GetManagerConnectEvent(deviceLls);
                    EventHandler<UpdateConnectEventArgs> ufcEmpty = (sender, e) =>
                    {
                        if (e.IsConnect && e.DeviceBaseParam as DeviceLlsParam is DeviceLlsParam deviceLlsParam)
                        {
                            editEntryPage.UpdateValue(deviceLlsParam.rawFreq.ToString());
                            emptyFullTankViewEmpty.UpdateValue(e.IsConnect, deviceLlsParam);
                        }
                    };
                    editEntryPage.Appearing += (s1, e1) =>
                    {
                        mceEmpty.UpdateFormConnect += ufcEmpty;
                        mceEmpty.UpdateFormConfig += emptyFullTankViewEmpty.UpdateConnect;
                    };
                    editEntryPage.Disappearing += (s2, e2) =>
                    {
                        mceEmpty.UpdateFormConnect -= ufcEmpty;
                        mceEmpty.UpdateFormConfig -= emptyFullTankViewEmpty.UpdateConnect;
                    };
                    break;
                // Acceptance needs CheckValidPassword (which also receives the device's
                // SerialNumberLLS) and the byte-count check below. Encoding exceptions are
                // swallowed and treated as a rejection. Every rejection calls NeedUpdateRemove, so
                // a password accepted earlier in the same session is no longer flagged for
                // writing, although NewPassArray still holds it. The cell text is never refreshed
                // with the password.
                case ConfigurationCellType.PARAM_PASS_BT:
                    editEntryPage = new()
                    {
                        changeEntryItem = (newTag) =>
                        {
                            if (CheckValidPassword(newTag, deviceLls.SerialNumberLLS))
                            {
                                try
                                {
                                    byte[] bytes = Encoding.UTF8.GetBytes(newTag);
                                    // The UTF-8 byte count, not the character count, must be
                                    // exactly LSConst.SIZE_PASSWORD. Characters that encode to more
                                    // than one byte therefore shorten the allowed text: "пароль12"
                                    // has 8 characters but 14 bytes and is turned down here.
                                    if (bytes.Length == LSConst.SIZE_PASSWORD)
                                    {
                                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                                        deviceLlsParam.NewPassArray = bytes;
                                        return true;
                                    }
                                }
                                catch { }
                            }
                            deviceLlsParam.NeedUpdateRemove(configurationCell.bUpdate);
                            return false;
                        }
                    };
                    // The entry opens empty, so the user always types the whole password. Its
                    // maximum length is the same LSConst.SIZE_PASSWORD that the byte check
                    // requires.
                    editEntryPage.Init(string.Empty, Keyboard.Text, backgrounColor,
                        Strings.AGResources.StringPassword, configurationCell.NameCell, string.Empty, string.Empty,
                        Strings.AGResources.StringPasswordDesc, false, LSConst.SIZE_PASSWORD);
                    break;
                // A stepper edits the network address. Its value arrives as a number and is stored
                // as a byte.
                case ConfigurationCellType.PARAM_ADDRESS_LLS:
                    editStepperPage = new();
                    // The AdressMin..AdressMax bounds keep the byte cast below in range.
                    editStepperPage.Init((int)deviceLlsParam!.addr, configurationCell.NameCell, PRINERAConfigConst.AdressMin, PRINERAConfigConst.AdressMax,
                        Strings.AGResources.StringDescNetworkAddress);
                    editStepperPage.changeStepperItem = (newTag) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.addr = (byte)newTag;
                        configurationCellAddr = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                            configurationCell, deviceLlsParam.addr.ToString());
                    };
                    break;
                // The stepper's range follows the averaging type, matching the clamp in the
                // averaging-type callback: 1..200 with a description for type 0, and 10..99 with
                // none for other types. The chosen value is stored as a ushort.
                case ConfigurationCellType.PARAM_TIME_AVERAGING:
                    editStepperPage = new();
                    if (deviceLlsParam!.typeAveraging == 0)
                    {
                        editStepperPage.Init(deviceLlsParam.AveragingTime, configurationCell.NameCell, 1, 200,
                            Strings.AGResources.StringDescAveragingInterval);
                    }
                    else
                    {
                        editStepperPage.Init(deviceLlsParam!.AveragingTime, configurationCell.NameCell, 10, 99,
                            string.Empty);
                    }
                    editStepperPage.changeStepperItem = (newTag) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.AveragingTime = (ushort)newTag;
                        configurationCellIntervalAveraging = ConfigurationCellItem.UpdateValueCell(
                            listConfigurationCellItem, configurationCell, deviceLlsParam.AveragingTime.ToString());
                    };
                    break;
                // Up to 7 characters are accepted, and each must encode to exactly one UTF-8 byte.
                // The bytes are copied into a new zero-filled 7-byte array. For example, "AB1"
                // gives three bytes followed by four zeros. An empty entry stores seven zeros and
                // shows the dash placeholder. Eight or more characters, or any multi-byte
                // character, returns false and leaves the identifier unchanged.
                case ConfigurationCellType.PARAM_BT_ID:
                    editEntryPage = new()
                    {
                        changeEntryItem = tag =>
                        {
                            if (tag.Length < 8)
                            {
                                if (tag.Length > 0)
                                {
                                    var bytes = Encoding.UTF8.GetBytes(tag);
                                    if (bytes.Length == tag.Length)
                                    {
                                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                                        deviceLlsParam.arrayBtId = new byte[7];
                                        Array.Copy(bytes, deviceLlsParam.arrayBtId, bytes.Length);
                                        configurationCellBtId = ConfigurationCellItem.UpdateValueCell(
                                            listConfigurationCellItem, configurationCell, tag);
                                        return true;
                                    }
                                }
                                else
                                {
                                    deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                                    deviceLlsParam.arrayBtId = new byte[7];
                                    configurationCellBtId = ConfigurationCellItem.UpdateValueCell(
                                        listConfigurationCellItem, configurationCell, "-------");
                                    return true;
                                }
                            }
                            return false;
                        }
                    };
                    // The entry starts from the identifier decoded by GetStringBtId and is limited
                    // to 7 characters, the size of arrayBtId.
                    editEntryPage.Init(deviceLlsParam!.GetStringBtId(), Keyboard.Text, backgrounColor,
                        Strings.AGResources.StringIdentifier, configurationCell.NameCell, string.Empty, string.Empty,
                        Strings.AGResources.StringDescIdentifier, false, 7);
                    break;
                // The choice's Tag becomes modeAutoIssue. The interval cell that shares this
                // command byte is edited on its own by the next case.
                case ConfigurationCellType.PARAM_AUTO_ISSUE_MODE:
                    editCheckListPage = new();
                    editCheckListPage.Init(PRINERAStringConst.ArrayModeAutoIssue, deviceLlsParam!.modeAutoIssue,
                        configurationCell.NameCell, string.Empty);
                    editCheckListPage.changeCheckItem = (nameCheck) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.modeAutoIssue = (byte)nameCheck.Tag;
                        configurationCellAutomaticDataTransfer = ConfigurationCellItem.UpdateValueCell(
                            listConfigurationCellItem, configurationCell, nameCheck.Name);
                    };
                    break;
                // A stepper limited to 1..120 edits the interval. The value goes into
                // intervalIssue without a cast.
                case ConfigurationCellType.PARAM_AUTO_ISSUE_INTERVAL:
                    editStepperPage = new();
                    editStepperPage.Init(deviceLlsParam!.intervalIssue, configurationCell.NameCell, 1, 120,
                        Strings.AGResources.StringDescAutoTransferInverval);
                    editStepperPage.changeStepperItem = (newTag) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.intervalIssue = newTag;
                        configurationCellAutoTransferInterval = ConfigurationCellItem.UpdateValueCell(
                            listConfigurationCellItem, configurationCell, deviceLlsParam.intervalIssue.ToString());
                    };
                    break;
                // A full ushort range is offered, so the cast cannot overflow. Min and max are
                // edited separately, and only Write rejects the two being equal.
                case ConfigurationCellType.PARAM_RANGE_OUT_FULL_MIN:
                    editStepperPage = new();
                    editStepperPage.Init(deviceLlsParam!.rangeOutEmpty, configurationCell.NameCell, 0, 65535,
                        string.Empty);
                    editStepperPage.changeStepperItem = (newTag) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.rangeOutEmpty = (ushort)newTag;
                        configurationCellMinLevel = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                            configurationCell, deviceLlsParam.rangeOutEmpty.ToString());
                    };
                    break;
                // Same rules as the minimum level, stored in rangeOutFull.
                case ConfigurationCellType.PARAM_RANGE_OUT_FULL_MAX:
                    editStepperPage = new();
                    editStepperPage.Init(deviceLlsParam!.rangeOutFull, configurationCell.NameCell, 0, 65535,
                        string.Empty);
                    editStepperPage.changeStepperItem = (newTag) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.rangeOutFull = (ushort)newTag;
                        configurationCellMaxLevel = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                            configurationCell, deviceLlsParam.rangeOutFull.ToString());
                    };
                    break;
                // The bool oldAdvertising is shown as index 0 or 1 through Convert.ToInt32. The
                // choice's Tag is turned back into a bool, where 0 gives false and any other
                // number gives true.
                case ConfigurationCellType.PARAM_PIN_BT_DATA_FORMAT:
                    editCheckListPage = new();
                    editCheckListPage.Init(PRINERAStringConst.ArrayFormatAdvertising,
                        Convert.ToInt32(deviceLlsParam!.oldAdvertising), configurationCell.NameCell, string.Empty);
                    editCheckListPage.changeCheckItem = (nameCheck) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.oldAdvertising = Convert.ToBoolean(nameCheck.Tag);
                        configurationCellAdFormat = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                            configurationCell, nameCheck.Name);
                    };
                    break;
                // The PIN must pass PRINERAConfigConst.CheckPin before the length check below. A
                // rejected PIN returns false and keeps the previous pin array and its flag.
                case ConfigurationCellType.PARAM_PIN_BT_PIN:
                    editEntryPage = new()
                    {
                        changeEntryItem = tag =>
                        {
                            if (PRINERAConfigConst.CheckPin(tag))
                            {
                                byte[] bytes = Encoding.UTF8.GetBytes(tag);
                                // Requires exactly LSConst.SIZE_PIN characters, each encoded in
                                // one byte. The pin array is replaced with a new one rather than
                                // edited in place.
                                if (bytes.Length == tag.Length && bytes.Length == LSConst.SIZE_PIN)
                                {
                                    deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                                    deviceLlsParam.pin = new byte[LSConst.SIZE_PIN];
                                    Array.Copy(bytes, deviceLlsParam.pin, bytes.Length);
                                    configurationCellPin = ConfigurationCellItem.UpdateValueCell(
                                        listConfigurationCellItem, configurationCell, tag);
                                    return true;
                                }
                            }
                            return false;
                        }
                    };
                    // The entry starts from GetStringBtPin. If that is empty the entry starts
                    // blank, while Update shows "----" in the cell.
                    editEntryPage.Init(deviceLlsParam!.GetStringBtPin(), Keyboard.Text, backgrounColor,
                        Strings.AGResources.StringPIN, configurationCell.NameCell, string.Empty, string.Empty,
                        string.Empty, false, LSConst.SIZE_PIN);
                    break;
                // A yes/no list is preselected from pinEnabled, and the chosen item's TagBoolean
                // is stored.
                case ConfigurationCellType.PARAM_PIN_BT_ENABLED:
                    editCheckListPage = new();
                    editCheckListPage.InitYesNo(deviceLlsParam!.pinEnabled, configurationCell.NameCell, string.Empty);
                    editCheckListPage.changeCheckItem = (nameCheck) =>
                    {
                        deviceLlsParam.NeedUpdateAdd(configurationCell.bUpdate);
                        deviceLlsParam.pinEnabled = nameCheck.TagBoolean;
                        configurationCellPinEnabled = ConfigurationCellItem.UpdateValueCell(
                            listConfigurationCellItem, configurationCell, nameCheck.Name);
                    };
                    break;
            }

            // Named arguments pass whichever page was built, with the other two null. The base
            // class decides what is returned.
            return CreateItemTappedResult(editCheckListPage: editCheckListPage, editEntryPage: editEntryPage,
                editStepperPage: editStepperPage);
        }

        /// <summary>
        /// Replaces the stored parameter object and rewrites every cell's text from it. If the
        /// object is not a DeviceLlsParam, the field becomes null and all cells keep their old
        /// text. Choice fields are shown by looking up their tag in the matching PRINERAStringConst
        /// array through SearchByTag. Numeric fields are shown with ToString.
        /// </summary>
        internal override void Update(DeviceBaseParam deviceBaseParam)
        {
            deviceLlsParam = deviceBaseParam as DeviceLlsParam;
            if (deviceLlsParam is not null)
            {
                configurationCellFullTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                    configurationCellFullTank, deviceLlsParam.fullTank.ToString());
                configurationCellEmptyTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                    configurationCellEmptyTank, deviceLlsParam.emptyTank.ToString());
                configurationCellAddr = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                    configurationCellAddr, deviceLlsParam.addr.ToString());
                configurationCellBaudRate = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                    configurationCellBaudRate, deviceLlsParam.baudRate.ToString());
                configurationCellProtocol = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                    configurationCellProtocol, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayFormatModbus_1_60,
                    deviceLlsParam.protocol));
                // The averaging-method cell appears only for a nonzero averaging type. The
                // Contains check stops repeated Updates from inserting it twice, and it goes right
                // after the protocol cell. For example, a list ending "... Protocol, AveragingTime
                // ..." becomes "... Protocol, AveragingMethod, AveragingTime ...". For type 0 the
                // cell is removed, which does nothing if it is already absent.
                if (deviceLlsParam.typeAveraging != 0)
                {
                    if (!listConfigurationCellItem.Contains(configurationCellAveragingMethod))
                    {
                        int indexProtocol = listConfigurationCellItem.IndexOf(configurationCellProtocol);
                        listConfigurationCellItem.Insert(indexProtocol + 1, configurationCellAveragingMethod);
                    }
                    configurationCellAveragingMethod = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                        configurationCellAveragingMethod, PRINERAStringConst.SearchByTag(
                        PRINERAStringConst.ArrayTypeAveraging, deviceLlsParam.typeAveraging));
                }
                else
                {
                    listConfigurationCellItem.Remove(configurationCellAveragingMethod);
                }
                // The label follows the same rule as in the averaging-type editor, so the cell
                // reads as an interval for type 0 and as a weight factor otherwise.
                configurationCellIntervalAveraging.NameCell = deviceLlsParam.typeAveraging == 0
                    ? Strings.AGResources.StringAveragingInterval
                    : Strings.AGResources.StringWeightFactorPr;
                configurationCellIntervalAveraging = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                    configurationCellIntervalAveraging, deviceLlsParam.AveragingTime.ToString());
                configurationCellFormatIndications = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                    configurationCellFormatIndications, PRINERAStringConst.SearchByTag(
                    PRINERAStringConst.ArrayFormatIndications, deviceLlsParam.outFormat));
                // Optional cells are refreshed only if they are in the list. The constructor never
                // adds configurationCellRange, so this branch runs only if something else has put
                // that cell in the list.
                if (listConfigurationCellItem.Contains(configurationCellRange))
                {
                    configurationCellRange = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                        configurationCellRange, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayRange,
                        deviceLlsParam.rangeOut));
                }
                if (listConfigurationCellItem.Contains(configurationCellMinLevel))
                {
                    configurationCellMinLevel = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                        configurationCellMinLevel, deviceLlsParam.rangeOutEmpty.ToString());
                }
                if (listConfigurationCellItem.Contains(configurationCellMaxLevel))
                {
                    configurationCellMaxLevel = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                        configurationCellMaxLevel, deviceLlsParam.rangeOutFull.ToString());
                }
                configurationCellTypeOutputSignal = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                    configurationCellTypeOutputSignal, PRINERAStringConst.SearchByTag(
                    PRINERAStringConst.ArrayTypeOutputSignal, deviceLlsParam.outFreqMode));
                // Both frequency cells are refreshed with valid set to true, which clears any
                // invalid mark left by the editor whatever the value. Write still enforces the
                // 100..3000 range.
                configurationCellFrequencyFullTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                    configurationCellFrequencyFullTank, deviceLlsParam.freqFullTank.ToString(), true);
                configurationCellFrequencyEmptyTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                    configurationCellFrequencyEmptyTank, deviceLlsParam.freqEmptyTank.ToString(), true);

                if (listConfigurationCellItem.Contains(configurationCellAutomaticDataTransfer))
                {
                    configurationCellAutomaticDataTransfer = ConfigurationCellItem.UpdateValueCell(
                        listConfigurationCellItem, configurationCellAutomaticDataTransfer,
                        PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayModeAutoIssue, deviceLlsParam.modeAutoIssue));
                }
                if (listConfigurationCellItem.Contains(configurationCellAutoTransferInterval))
                {
                    configurationCellAutoTransferInterval = ConfigurationCellItem.UpdateValueCell(
                        listConfigurationCellItem, configurationCellAutoTransferInterval,
                        deviceLlsParam.intervalIssue.ToString());
                }
                if (listConfigurationCellItem.Contains(configurationCellBtId))
                {
                    // An empty identifier is shown as the same seven-dash placeholder used when
                    // the cell is created and when the identifier is cleared.
                    var stringBtId = deviceLlsParam.GetStringBtId();
                    configurationCellBtId = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                        configurationCellBtId, stringBtId.Length > 0 ? stringBtId : "-------");
                }
                if (listConfigurationCellItem.Contains(configurationCellPinEnabled))
                {
                    configurationCellPinEnabled = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                        configurationCellPinEnabled, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayYesNo,
                        Convert.ToInt32(deviceLlsParam.pinEnabled)));
                }
                if (listConfigurationCellItem.Contains(configurationCellAdFormat))
                {
                    configurationCellAdFormat = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                        configurationCellAdFormat, PRINERAStringConst.SearchByTag(
                        PRINERAStringConst.ArrayFormatAdvertising, Convert.ToInt32(deviceLlsParam.oldAdvertising)));
                }
                // An empty PIN is shown as four dashes.
                if (listConfigurationCellItem.Contains(configurationCellPin))
                {
                    var stringBtPin = deviceLlsParam.GetStringBtPin();
                    configurationCellPin = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                        configurationCellPin, stringBtPin.Length > 0 ? stringBtPin : "----");
                }
            }
        }

        /// <summary>
        /// Returns a DeviceBaseParamForWrite that holds either an error message or the parameters
        /// to write. The checks run in order and the first failure is returned. Both frequencies
        /// must be within 100..3000 inclusive and differ, the empty and full calibration values
        /// must differ, and the minimum and maximum output levels must differ. For example, both
        /// frequencies at 3000 pass the range checks and fail on
        /// StringEmptyTankFrequencyCantBeEqual.
        /// </summary>
        internal override DeviceBaseParamForWrite Write()
        {
            if (deviceLlsParam is not null)
            {
                if (deviceLlsParam.freqFullTank < 100 || deviceLlsParam.freqFullTank > 3000)
                {
                    return new(Strings.AGResources.StringInvalidFullTankFrequency);
                }
                if (deviceLlsParam.freqEmptyTank < 100 || deviceLlsParam.freqEmptyTank > 3000)
                {
                    return new(Strings.AGResources.StringInvalidEmptyTankFrequency);
                }
                if (deviceLlsParam.freqFullTank == deviceLlsParam.freqEmptyTank)
                {
                    return new(Strings.AGResources.StringEmptyTankFrequencyCantBeEqual);
                }
                if (deviceLlsParam.emptyTank == deviceLlsParam.fullTank)
                {
                    return new(Strings.AGResources.StringIncorretEmptyFullTankCalibration);
                }
                if (deviceLlsParam.rangeOutEmpty == deviceLlsParam.rangeOutFull)
                {
                    return new(Strings.AGResources.StringMaximumMinimumLevelsError);
                }
                return new(deviceLlsParam);
            }
            // Reached when Update has not stored a DeviceLlsParam. The message is a literal, not a
            // resource string.
            return new("deviceLlsParam NULL");
        }
    }
}
