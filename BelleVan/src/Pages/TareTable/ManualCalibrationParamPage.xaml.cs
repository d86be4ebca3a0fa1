/*
 * Shows the manual tare calibration settings as a list of five cells and lets the user edit them.
 * Init copies the values of a ManualTareParam into the cells, so it should be called after
 * construction; until then the cells show empty values. Tapping a cell opens an editor page chosen
 * by the cell type. Each editor's callback writes the new value into the shared manualTareParam,
 * refreshes the tapped cell through ConfigurationCellItem.UpdateValueCell and saves the whole
 * object with SettingsClass.SaveManualTareParam. A new editor opens only while _childEditPage is
 * null.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using BelleVan.Resources.Strings;

using JalroLio;
using BelleVan.Classes;
using MauiCustomRenderers;
using JalroLioPages;

namespace BelleVan.Pages.TareTable
{
    public partial class ManualCalibrationParamPage : BaseContentPage
    {
        /// <summary>
        /// Items bound to listView. The order in which the constructor adds them is the order they
        /// appear on screen.
        /// </summary>
        public ObservableCollection<ConfigurationCellItem> listConfigurationCellItem {get; set;}

        /// <summary>
        /// Each cell starts with an empty value text and is filled by Init. Init and the editor
        /// callbacks reassign these fields from the return value of UpdateValueCell.
        /// </summary>
        ConfigurationCellItem configurationCellAutosubstitution = new ConfigurationCellItem(AGResources.StringAutoFillValues, string.Empty, 0, ConfigurationCellType.PARAM_MT_AUTOSUBSTITUTION_TARE);
        ConfigurationCellItem configurationCellStepLiters = new ConfigurationCellItem(AGResources.StringCalibrationStep, string.Empty, 0, ConfigurationCellType.PARAM_MT_STEP_TARE_LITERS);
        ConfigurationCellItem configurationCellTimeFix = new ConfigurationCellItem(AGResources.StringDelayBeforeAutoFill, string.Empty, 0, ConfigurationCellType.PARAM_MT_TIME_FIX);
        ConfigurationCellItem configurationCellValuesForAutoSubstitution = new ConfigurationCellItem(AGResources.StringSelectValueAutoFill, string.Empty, 0, ConfigurationCellType.PARAM_MT_VALUES_FOR_AUTO_SUBSTITUTION);
        ConfigurationCellItem configurationCellItemDeviation = new ConfigurationCellItem(AGResources.StringAcceptableDeviation, string.Empty, 0, ConfigurationCellType.PARAM_MT_DEVIATION);
 
        /// <summary>
        /// Holds a default instance until Init replaces it. The editor callbacks change this object
        /// and save all of it, not just the edited field.
        /// </summary>
        ManualTareParam manualTareParam = new ManualTareParam();


        public ManualCalibrationParamPage()
        {

            InitializeComponent();
            listConfigurationCellItem = new ObservableCollection<ConfigurationCellItem>();
            // The page itself is the binding context, so listView can bind to
            // listConfigurationCellItem through this page.
            listView.BindingContext = this;

            // The deviation cell is added before the auto-fill values cell, so the screen order
            // differs from the order of the field declarations.
            listConfigurationCellItem.Add(configurationCellAutosubstitution);
            listConfigurationCellItem.Add(configurationCellStepLiters);
            listConfigurationCellItem.Add(configurationCellTimeFix);
            listConfigurationCellItem.Add(configurationCellItemDeviation);
            listConfigurationCellItem.Add(configurationCellValuesForAutoSubstitution);
        }

        /// <summary>
        /// Turns each stored value into the text for its cell. The bool IsAutoSubstitution becomes
        /// 0 or 1, which is used as a tag to look up the text in ArrayYesNo; for example, true
        /// looks up tag 1. The typeValueTableTare enum is cast to int and looked up the same way in
        /// ArrayValueTableTare. Numeric values are shown with ToString.
        /// </summary>
        internal void Init(ManualTareParam manualTareParam)
        {
            this.manualTareParam = manualTareParam;
            configurationCellAutosubstitution = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellAutosubstitution, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayYesNo, Convert.ToInt32(manualTareParam.IsAutoSubstitution)));
            configurationCellStepLiters = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellStepLiters, manualTareParam.StepTareLits.ToString());
            configurationCellTimeFix = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellTimeFix, manualTareParam.TimeFix.ToString());
            configurationCellValuesForAutoSubstitution = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellValuesForAutoSubstitution, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayValueTableTare, (int)manualTareParam.typeValueTableTare));
            configurationCellItemDeviation = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellItemDeviation, manualTareParam.deviation.ToString());
        }



        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clears the selection highlight that the tap leaves on the row.
            listView.SelectedItem = null;
            ConfigurationCellItem configurationCell = e.Item as ConfigurationCellItem;
            // Opens nothing while another editor is recorded in _childEditPage, or when the tapped
            // item is not a ConfigurationCellItem.
            if(_childEditPage == null && configurationCell != null)
            {
                Color color = (Color)Application.Current.Resources["TextPlaceholderColor"];
                // Each case sets at most one of these three editors. A cell type with no matching
                // case leaves all three null, and nothing is pushed.
                EditEntryPage editEntryPage = null;
                EditCheckListPage editCheckListPage  = null;
                EditStepperPage editStepperPage  = null;
                switch (configurationCell.configurationCellType)
                {
                    case ConfigurationCellType.PARAM_MT_VALUES_FOR_AUTO_SUBSTITUTION:
                        editCheckListPage = new EditCheckListPage();
                        editCheckListPage.Init(
                                        PRINERAStringConst.ArrayValueTableTare, (int)manualTareParam.typeValueTableTare,                                        
                                        configurationCell.NameCell, string.Empty);

                        // The selected entry's Tag is cast back to the enum. The cell text is then
                        // taken from the entry's Name.
                        editCheckListPage.changeCheckItem = new EditCheckListPage.ChangeCheckItem((NameCheck nameCheck) =>
                        {
                            manualTareParam.typeValueTableTare = (TypeValueTableTare)nameCheck.Tag;
                            // Updates the tapped item itself, not the field, and then stores the
                            // result in the field.
                            configurationCellValuesForAutoSubstitution = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);
                            SettingsClass.SaveManualTareParam(manualTareParam);
                            return;
                        });
                        break;
                    case ConfigurationCellType.PARAM_MT_AUTOSUBSTITUTION_TARE:
                        editCheckListPage = new EditCheckListPage();
                        // Pre-selects Yes or No from the current bool. The callback reads the
                        // choice back through TagBoolean.
                        editCheckListPage.InitYesNo(manualTareParam.IsAutoSubstitution ,configurationCell.NameCell, string.Empty);

                        editCheckListPage.changeCheckItem = new EditCheckListPage.ChangeCheckItem((NameCheck nameCheck) =>
                        {
                            manualTareParam.IsAutoSubstitution = nameCheck.TagBoolean;
                            configurationCellAutosubstitution = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);
                            SettingsClass.SaveManualTareParam(manualTareParam);
                            return;
                        });
                        break;
                    case ConfigurationCellType.PARAM_MT_STEP_TARE_LITERS:
                        editEntryPage = new EditEntryPage();
                        editEntryPage.changeEntryItem = new EditEntryPage.ChangeEntryItem((string newTag) =>
                            {
                                // Text that is null or empty skips parsing and is accepted as 0,
                                // because number keeps its initial value.
                                int number = 0;
                                string strNumber = newTag;
                                // Example: "250" gives 250, "" gives 0, and "abc" fails to parse
                                // and returns false.
                                bool result = String.IsNullOrEmpty(strNumber) || Int32.TryParse(strNumber, out number);
                                if (result)
                                {
                                    // The inclusive range is 0 to 10000. For example, "12000"
                                    // parses, but the value is not stored or saved, and the
                                    // callback returns false.
                                    bool enabled = (0 <= number && number <= 10000);
                                    if (enabled)
                                    {
                                        manualTareParam.StepTareLits = number;
                                        configurationCellStepLiters = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, manualTareParam.StepTareLits.ToString(), enabled);
                                        SettingsClass.SaveManualTareParam(manualTareParam);
                                    }
                                    // The returned bool reports to the entry editor whether the
                                    // text was accepted.
                                    return enabled;
                                }
                                return false;
                            });
                            // The callback is assigned before Init here, while the other editors
                            // assign theirs after Init.
                            editEntryPage.Init(manualTareParam.StepTareLits.ToString(), Keyboard.Numeric, color,  string.Empty, configurationCell.NameCell, string.Empty, string.Empty, string.Empty, false, 5, null, true);
                        break;
                    case ConfigurationCellType.PARAM_MT_TIME_FIX:
                        editStepperPage = new EditStepperPage();
                        // The stepper starts at the current TimeFix and is limited to 0 to 60.
                        editStepperPage.Init(manualTareParam.TimeFix, configurationCell.NameCell, 0, 60, string.Empty);
                        editStepperPage.changeStepperItem = new Action<int>((int newTag) =>
                        {
                            manualTareParam.TimeFix = newTag;
                            configurationCellTimeFix = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, manualTareParam.TimeFix.ToString());
                            SettingsClass.SaveManualTareParam(manualTareParam);
                        });
                        break;
                    case ConfigurationCellType.PARAM_MT_DEVIATION:
                        editStepperPage = new EditStepperPage();
                        // The deviation stepper is limited to 1 to 20. Unlike the delay setting,
                        // zero cannot be chosen here.
                        editStepperPage.Init(manualTareParam.deviation, configurationCell.NameCell, 1, 20, string.Empty);
                        editStepperPage.changeStepperItem = new Action<int>((int newTag) =>
                        {
                            manualTareParam.deviation = newTag;
                            configurationCellItemDeviation = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, manualTareParam.deviation.ToString());
                            SettingsClass.SaveManualTareParam(manualTareParam);
                        });
                        break;
                }
                // The chosen editor is recorded in _childEditPage before it is pushed, so later
                // taps are ignored while that field stays set.
                if(editCheckListPage != null )
                {
                    _childEditPage = editCheckListPage;
                    this.NavigationPushAsync(editCheckListPage);
                }
                if (editEntryPage != null)
                {
                    _childEditPage = editEntryPage;
                    this.NavigationPushAsync(editEntryPage);
                }
                if (editStepperPage != null)
                {
                    _childEditPage = editStepperPage;
                    this.NavigationPushAsync(editStepperPage);
                }

            }
        }






    }
}
