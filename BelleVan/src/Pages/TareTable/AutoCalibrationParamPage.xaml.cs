/*
 * Shows the automatic tare-table calibration settings as a list of tappable cells and opens an
 * editor page for the tapped one. The constructor builds the list with default cells, and Init
 * then fills each cell's text from an AutoTareParam. Tapping a cell creates an entry, stepper or
 * check-list editor with a callback. The callback writes the new value into the held
 * AutoTareParam, refreshes that cell through ConfigurationCellItem.UpdateValueCell and saves the
 * whole parameter set with SettingsClass.SaveAutoTareParam. Init should run before the user edits;
 * otherwise the callbacks change and save the page's default AutoTareParam.
 */
using BelleVan.Classes;
using MauiLibrary;
using JalroLio.DevicesParam;
using JalroLio;
using JalroLioPages;
using Microsoft.Maui.Graphics;
using System.Collections.ObjectModel;
using BelleVan.Resources.Strings;

namespace BelleVan.Pages.TareTable;

//ГРАДУИРОВОЧНАЯ ТАРИРОВОЧНАЯ ТАБЛИЦА
public partial class AutoCalibrationParamPage : BaseContentPage
{
    /// <summary>
    /// The list view binds to this collection. Its order is the on-screen row order, fixed by the
    /// constructor's Add calls.
    /// </summary>
    public ObservableCollection<ConfigurationCellItem> listConfigurationCellItem { get; set; }

    /// <summary>
    /// Each cell starts with the text "0" until Init supplies real values. The field is reassigned
    /// with UpdateValueCell's result, so it keeps pointing at the item returned for that row.
    /// </summary>
    ConfigurationCellItem configurationCellCapacityTareTank = new ConfigurationCellItem(AGResources.StringVolumeCalibratedTank,
        "0", 0, ConfigurationCellType.PARAM_AT_CAPACITY_TARE_TANK);
    ConfigurationCellItem configurationCellNumberCalibrationPoints = new ConfigurationCellItem(AGResources.StringNumberCalibrationPoints,
        "0", 0, ConfigurationCellType.PARAM_AT_NUMBER_CALIBRATION_POINTS);
    ConfigurationCellItem configurationCellAdmissibleDeviationAdc = new ConfigurationCellItem(AGResources.StringAcceptableDeviation,
        "0", 0, ConfigurationCellType.PARAM_AT_ADMISSIBLE_DEVIATION_ADC);
    ConfigurationCellItem configurationCellMeasurementPeriod = new ConfigurationCellItem(AGResources.StringPeriodFuelLevelMeasuring,
        "0", 0, ConfigurationCellType.PARAM_AT_MEASUREMENT_PERIOD);
    ConfigurationCellItem configurationCellVolumeTankPumping = new ConfigurationCellItem(AGResources.StringStorageTankVolume,
        "0", 0, ConfigurationCellType.PARAM_AT_VOLUME_TANK_PUMPING);
    ConfigurationCellItem configurationCellParamVZO = new ConfigurationCellItem(AGResources.StringFlowmeterSettings,
        "0", 0, ConfigurationCellType.PARAM_AT_PARAM_VZO);

    /// <summary>
    /// Unlike the numeric cells, this one starts with empty text. Init later shows the name of the
    /// selected table-value type here.
    /// </summary>
    ConfigurationCellItem configurationCellValuesForAutoSubstitution
        = new ConfigurationCellItem(AGResources.StringSelectValueAutoFill, string.Empty, 0, ConfigurationCellType.PARAM_MT_VALUES_FOR_AUTO_SUBSTITUTION);

    /// <summary>
    /// Holds the default parameters until Init replaces them. Every editor callback changes this
    /// object and passes it to SettingsClass.SaveAutoTareParam.
    /// </summary>
    AutoTareParam autoTareParam = new AutoTareParam();

    public AutoCalibrationParamPage()
	{
		InitializeComponent ();
        listConfigurationCellItem = new ObservableCollection<ConfigurationCellItem>();
        // Binding the list view to the page, not to the collection, lets the XAML reach
        // listConfigurationCellItem through its property name.
        listView.BindingContext = this;
        listConfigurationCellItem.Add(configurationCellCapacityTareTank);
        listConfigurationCellItem.Add(configurationCellNumberCalibrationPoints);
        listConfigurationCellItem.Add(configurationCellAdmissibleDeviationAdc);
        listConfigurationCellItem.Add(configurationCellMeasurementPeriod);
        listConfigurationCellItem.Add(configurationCellVolumeTankPumping);
        listConfigurationCellItem.Add(configurationCellParamVZO);
        listConfigurationCellItem.Add(configurationCellValuesForAutoSubstitution);
    }

    /// <summary>
    /// Copies each parameter into its cell as display text. The integer fields are shown with plain
    /// ToString. paramVZO is kept in hundredths and shown divided by 100, so a stored 1250 is shown
    /// as 12.5 in the current culture.
    /// </summary>
    internal void Init(AutoTareParam autoTareParam)
    {
        this.autoTareParam = autoTareParam;

        configurationCellCapacityTareTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellCapacityTareTank, autoTareParam.tank.ToString());
        configurationCellNumberCalibrationPoints = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellNumberCalibrationPoints, autoTareParam.colPoints.ToString());
        configurationCellAdmissibleDeviationAdc = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellAdmissibleDeviationAdc, autoTareParam.diviation.ToString());
        configurationCellMeasurementPeriod = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellMeasurementPeriod, autoTareParam.timeout.ToString());
        configurationCellVolumeTankPumping = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellVolumeTankPumping, autoTareParam.volume.ToString());
        configurationCellParamVZO = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellParamVZO, (autoTareParam.paramVZO / 100.0).ToString(System.Globalization.CultureInfo.CurrentCulture));
        // The enum value is used as a tag to find its display name in ArrayValueTableTare. This is
        // the same array the check-list editor later offers to choose from.
        configurationCellValuesForAutoSubstitution = ConfigurationCellItem
            .UpdateValueCell(listConfigurationCellItem, configurationCellValuesForAutoSubstitution,
                PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayValueTableTare, (int)autoTareParam.typeValueTableTare));
    }

    /// <summary>
    /// Opens at most one editor per tap, and only while _childEditPage is null. The editor type
    /// depends on the tapped cell's configurationCellType.
    /// </summary>
    private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        // Clearing the selection removes the row highlight, so the same row can be tapped again
        // later.
        listView.SelectedItem = null;
        ConfigurationCellItem? configurationCell = e.Item as ConfigurationCellItem;

        // The cast yields null for items that are not ConfigurationCellItem, and those taps are
        // ignored.
        if (_childEditPage == null && configurationCell != null)
        {
            var placeholderColor = (Color)Application.Current.Resources["TextPlaceholderColor"];
            EditEntryPage? editEntryPage = null;
            EditCheckListPage? editCheckListPage = null;
            EditStepperPage? editStepperPage = null;

            // Each case sets up exactly one of the three editor variables. A cell type with no
            // case leaves all three null, so nothing is opened.
            switch (configurationCell.configurationCellType)
            {
                case ConfigurationCellType.PARAM_AT_CAPACITY_TARE_TANK:
                    editEntryPage = new();
                    // The callback returns whether the text was accepted. The value is stored and
                    // saved only when it parses as an unsigned integer from 1 to 10000, so "0" or
                    // "12000" returns false and changes nothing.
                    editEntryPage.changeEntryItem = (string newTag) =>
                    {
                        if (uint.TryParse(newTag, out uint value))
                        {
                            bool valid = (value > 0) && (value <= 10000);
                            if (valid)
                            {
                                autoTareParam.tank = value;
                                // The valid flag is passed on to UpdateValueCell along with the
                                // new text.
                                configurationCellCapacityTareTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, autoTareParam.tank.ToString(), valid);
                                SettingsClass.SaveAutoTareParam(autoTareParam);
                            }
                            return valid;
                        }
                        return false;
                    };
                    editEntryPage.Init(autoTareParam.tank.ToString(), Keyboard.Numeric, placeholderColor, string.Empty,
                        configurationCell.NameCell, string.Empty, string.Empty, string.Empty, false, 5, null, true);
                    break;

                case ConfigurationCellType.PARAM_AT_NUMBER_CALIBRATION_POINTS:
                    editStepperPage = new();
                    // The stepper limits the number of calibration points to the range 1 to 50.
                    // Its callback stores the chosen value without further checks.
                    editStepperPage.Init((int)autoTareParam.colPoints, configurationCell.NameCell, 1, 50, string.Empty, showPlusMinus: true);
                    editStepperPage.changeStepperItem = (int newTag) =>
                    {
                        autoTareParam.colPoints = (uint)newTag;
                        configurationCellNumberCalibrationPoints = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, autoTareParam.colPoints.ToString());
                        SettingsClass.SaveAutoTareParam(autoTareParam);
                    };
                    break;

                case ConfigurationCellType.PARAM_AT_MEASUREMENT_PERIOD:
                    editStepperPage = new();
                    // The measurement period stepper is limited to the range 1 to 60.
                    editStepperPage.Init((int)autoTareParam.timeout, configurationCell.NameCell, 1, 60, string.Empty, showPlusMinus: true);
                    editStepperPage.changeStepperItem = (int newTag) =>
                    {
                        autoTareParam.timeout = (uint)newTag;
                        configurationCellMeasurementPeriod = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, autoTareParam.timeout.ToString());
                        SettingsClass.SaveAutoTareParam(autoTareParam);
                    };
                    break;

                case ConfigurationCellType.PARAM_AT_VOLUME_TANK_PUMPING:
                    editEntryPage = new();
                    editEntryPage.changeEntryItem = (string newTag) =>
                    {
                        // An empty string skips parsing, so value stays 0. Clearing the field is
                        // therefore accepted and stores a pumping volume of 0.
                        uint value = 0;
                        if (string.IsNullOrEmpty(newTag) || uint.TryParse(newTag, out value))
                        {
                            // Because value is unsigned, only the upper limit of 10000 can reject
                            // a parsed number.
                            bool valid = (value >= 0) && (value <= 10000);
                            if (valid)
                            {
                                autoTareParam.volume = value;
                                configurationCellVolumeTankPumping = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, autoTareParam.volume.ToString(), valid);
                                SettingsClass.SaveAutoTareParam(autoTareParam);
                            }
                            return valid;
                        }
                        return false;
                    };

                    editEntryPage.Init(autoTareParam.volume.ToString(), Keyboard.Numeric, placeholderColor, string.Empty,
                        configurationCell.NameCell, string.Empty, string.Empty, string.Empty, false, 5, null, true);
                    break;

                case ConfigurationCellType.PARAM_AT_PARAM_VZO:
                    editEntryPage = new();
                    editEntryPage.changeEntryItem = (string newTag) =>
                    {
                        // The text is parsed with the current culture, the same culture used to
                        // display the value, so the decimal separator the user sees is the one
                        // accepted.
                        if (float.TryParse(newTag, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out float val))
                        {
                            // Values must be above 0 and at most 999. Entering 0 or 1000 returns
                            // false.
                            bool valid = (val > 0) && (val <= 999);
                            if (valid)
                            {
                                // The value is stored in hundredths and the cast drops anything
                                // finer. For example, 12.5 becomes 1250, and 1.239 becomes 123,
                                // which is shown back as 1.23.
                                autoTareParam.paramVZO = (uint)(val * 100);
                                configurationCellParamVZO = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell,
                                    (autoTareParam.paramVZO / 100.0).ToString(System.Globalization.CultureInfo.CurrentCulture), valid);
                                SettingsClass.SaveAutoTareParam(autoTareParam);
                            }
                            return valid;
                        }
                        return false;
                    };

                    editEntryPage.Init((autoTareParam.paramVZO / 100.0).ToString(System.Globalization.CultureInfo.CurrentCulture), Keyboard.Numeric, placeholderColor, string.Empty,
                        configurationCell.NameCell, string.Empty, string.Empty, string.Empty, false, 6, null, true);
                    break;

                case ConfigurationCellType.PARAM_MT_VALUES_FOR_AUTO_SUBSTITUTION:
                    editCheckListPage = new();
                    // The check list starts with the current enum value, given as an integer tag.
                    editCheckListPage.Init(JalroLio.PRINERAStringConst.ArrayValueTableTare, (int)autoTareParam.typeValueTableTare,
                        configurationCell.NameCell, string.Empty);

                    editCheckListPage.changeCheckItem = (NameCheck nameCheck) =>
                    {
                        // The chosen item's Tag is cast straight back to TypeValueTableTare. The
                        // cell shows the item's Name, so no lookup is needed here.
                        autoTareParam.typeValueTableTare = (TypeValueTableTare)nameCheck.Tag;
                        configurationCellValuesForAutoSubstitution = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);
                        SettingsClass.SaveAutoTareParam(autoTareParam);
                    };
                    break;

                case ConfigurationCellType.PARAM_AT_ADMISSIBLE_DEVIATION_ADC:
                    editStepperPage = new();
                    // The admissible ADC deviation stepper is limited to the range 1 to 20.
                    editStepperPage.Init((int)autoTareParam.diviation, configurationCell.NameCell, 1, 20, string.Empty, showPlusMinus: true);
                    editStepperPage.changeStepperItem = (int newTag) =>
                    {
                        autoTareParam.diviation = (uint)newTag;
                        configurationCellAdmissibleDeviationAdc = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, autoTareParam.diviation.ToString());
                        SettingsClass.SaveAutoTareParam(autoTareParam);
                    };
                    break;
            }

            // Recording the editor in _childEditPage before pushing it makes later taps skip the
            // editor-opening block while _childEditPage is not null.
            if (editCheckListPage != null)
            {
                _childEditPage = editCheckListPage;
                NavigationPushAsync(editCheckListPage);
            }
            else if (editEntryPage != null)
            {
                _childEditPage = editEntryPage;
                NavigationPushAsync(editEntryPage);
            }
            else if (editStepperPage != null)
            {
                _childEditPage = editStepperPage;
                NavigationPushAsync(editStepperPage);
            }
        }
    }
}
