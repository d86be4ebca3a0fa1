/*
 * Shows an object card of four editable text settings (vehicle model, vehicle number, tank and
 * comments) as rows of a list view. The constructor adds the four cells in display order, Init
 * fills them from the sensor settings it is given, and tapping a row pushes an EditEntryPage for
 * that field. The editor's callback writes the new text into _individualSensorSettings, refreshes
 * the row through ConfigurationCellItem.UpdateValueCell and saves the settings under the device's
 * NameLLS. The constructor must run before Init, because Init updates cells inside
 * listConfigurationCellItem.
 */
using MauiCustomRenderers;
using JalroLio;
using BelleVan.Classes;
using JalroLio.Devices;
using JalroLioPages;
using Microsoft.Maui.Controls.Xaml;
using System.Collections.ObjectModel;
using BelleVan.Resources.Strings;

namespace BelleVan
{
    /////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ObjectCardPage : BaseContentPage
    {
        /// <summary>
        /// Rows shown by the list view, which gets this page as its binding context.
        /// </summary>
        public ObservableCollection<ConfigurationCellItem> listConfigurationCellItem { get; set; }

        /// <summary>
        /// Each cell starts with an empty value and a byte of 0; its ConfigurationCellType is what
        /// the tap handler switches on to pick the setting to edit.
        /// </summary>
        ConfigurationCellItem configurationCellVehicleModel = new ConfigurationCellItem(AGResources.StringVehicleModel, string.Empty, (byte)0, ConfigurationCellType.PARAM_OC_VEHICLE_MODEL);
        ConfigurationCellItem configurationCellVehicleNumber = new ConfigurationCellItem(AGResources.StringVehicleNumber, string.Empty, (byte)0, ConfigurationCellType.PARAM_OC_VEHICLE_NUMBER);
        ConfigurationCellItem configurationCellTank = new ConfigurationCellItem(AGResources.StringTank, string.Empty, (byte)0, ConfigurationCellType.PARAM_OC_TANK);
        ConfigurationCellItem configurationCellComments = new ConfigurationCellItem(AGResources.StringComments, string.Empty, (byte)0, ConfigurationCellType.PARAM_OC_COMMENTS);

        public ObjectCardPage()
        {
            InitializeComponent();
            listConfigurationCellItem = new ObservableCollection<ConfigurationCellItem>();
            // Only the list view, not the whole page, gets the page as binding context, so its
            // bindings can reach listConfigurationCellItem.
            this.listView.BindingContext = this;

            // The order of these Add calls sets the order of the rows on screen.
            listConfigurationCellItem.Add(configurationCellVehicleModel);
            listConfigurationCellItem.Add(configurationCellVehicleNumber);
            listConfigurationCellItem.Add(configurationCellTank);
            listConfigurationCellItem.Add(configurationCellComments);
        }


        /// <summary>
        /// Hands the device and its stored settings to the base page, then writes each setting's
        /// current text into its cell. Each UpdateValueCell result is stored back in the matching
        /// field, so the field holds whatever cell the call returns for later updates.
        /// </summary>
        internal override void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings)
        {
            base.Init(deviceBle, individualSensorSettings);

            configurationCellVehicleModel = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellVehicleModel, individualSensorSettings.vehicleModel);
            configurationCellVehicleNumber = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellVehicleNumber, individualSensorSettings.vehicleNumber);
            configurationCellTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellTank, individualSensorSettings.tank);
            configurationCellComments = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellComments, individualSensorSettings.comments);

        }



        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection keeps the tapped row from staying highlighted.
            listView.SelectedItem = null;
            ConfigurationCellItem configurationCell = e.Item as ConfigurationCellItem;

            // Only one editor opens at a time: while _childEditPage holds a page, taps are
            // ignored, and so are items that are not ConfigurationCellItem.
            if (_childEditPage == null && configurationCell != null)
            {
                // The resource indexer throws if the key is missing, and the cast throws if the
                // value is not a Color.
                var colorPlaceholder = (Color)Application.Current.Resources["TextPlaceholderColor"];

                EditEntryPage editEntry = null;

                switch (configurationCell.configurationCellType)
                {
                    case ConfigurationCellType.PARAM_OC_VEHICLE_MODEL:

                        editEntry = new EditEntryPage();
                        // The callback compares before writing, so an unchanged value neither
                        // updates the cell nor saves the settings; it returns true either way.
                        editEntry.changeEntryItem = (newTag) =>
                        {
                            if (_individualSensorSettings.vehicleModel != newTag)
                            {
                                _individualSensorSettings.vehicleModel = newTag;         // новое значение
                                configurationCellVehicleModel = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, newTag);
                                // The settings are saved under the device's NameLLS right after
                                // the in-memory copy changes.
                                SettingsClass.SaveIndividualSensorSettings(_deviceBle.NameLLS, _individualSensorSettings);
                            }

                            return true;
                        };
                        // The editor opens on the stored value with a text keyboard and takes the
                        // cell's name as its last argument.
                        editEntry.Init(_individualSensorSettings.vehicleModel, Keyboard.Text, colorPlaceholder, string.Empty, configurationCell.NameCell);
                        NavigationPushAsync(editEntry);

                        break;

                    case ConfigurationCellType.PARAM_OC_VEHICLE_NUMBER:

                        editEntry = new EditEntryPage();
                        editEntry.changeEntryItem = (newTag) =>
                        {
                            if (_individualSensorSettings.vehicleNumber != newTag)
                            {
                                _individualSensorSettings.vehicleNumber = newTag;               // новое значение
                                configurationCellVehicleNumber = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, newTag);
                                SettingsClass.SaveIndividualSensorSettings(_deviceBle.NameLLS, _individualSensorSettings);
                            }

                            return true;
                        };
                        editEntry.Init(_individualSensorSettings.vehicleNumber, Keyboard.Text, colorPlaceholder, string.Empty, configurationCell.NameCell);
                        NavigationPushAsync(editEntry);

                        break;

                    case ConfigurationCellType.PARAM_OC_TANK:

                        editEntry = new EditEntryPage();
                        editEntry.changeEntryItem = (newTag) =>
                        {
                            if (_individualSensorSettings.tank != newTag)
                            {
                                _individualSensorSettings.tank = newTag;               // новое значение
                                configurationCellTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, newTag);
                                SettingsClass.SaveIndividualSensorSettings(_deviceBle.NameLLS, _individualSensorSettings);
                            }

                            return true;
                        };
                        editEntry.Init(_individualSensorSettings.tank, Keyboard.Text, colorPlaceholder, string.Empty, configurationCell.NameCell);
                        NavigationPushAsync(editEntry);
                        break;

                    case ConfigurationCellType.PARAM_OC_COMMENTS:

                        editEntry = new EditEntryPage();
                        editEntry.changeEntryItem = (newTag) =>
                        {
                            if (_individualSensorSettings.comments != newTag)
                            {
                                _individualSensorSettings.comments = newTag;               // новое значение
                                configurationCellComments = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCell, newTag);
                                SettingsClass.SaveIndividualSensorSettings(_deviceBle.NameLLS, _individualSensorSettings);
                            }

                            return true;
                        };
                        // Only the comments editor passes characters: 40; the other three editors
                        // use EditEntryPage's default for that parameter.
                        editEntry.Init(_individualSensorSettings.comments, Keyboard.Text, colorPlaceholder, string.Empty, configurationCell.NameCell, characters: 40);
                        NavigationPushAsync(editEntry);
                        break;
                }

                // Records the opened editor so that further taps are blocked; if the cell type
                // matched no case, editEntry is still null and taps stay allowed.
                _childEditPage = editEntry;
            }
        }





    }
}
