/*
 * Builds a list of ConfigurationCellItem rows, section headers and three value rows, in Init, and
 * binds it to a ListView whose BindingContext is the page itself. Tapping a value row opens an
 * EditCheckListPage set to the stored value. Its changeCheckItem callback saves the choice through
 * SettingsClass, rewrites the row's value text and applies the choice: it plays the chosen sound
 * or switches screen sleep. The constructor leaves the list empty, so Init must run before the
 * page shows content.
 */
using BelleVan.Classes;
using BelleVan.Resources.Strings;
using JalroLio;
using JalroLioPages;
using MauiLibrary;
using System.Collections.ObjectModel;

namespace BelleVan.MainMenu
{
    /// <summary>
    /// The flyout "Settings" screen: the tare sounds and the screen auto-lock, the app settings
    /// that no other screen edits. Each row opens a check list; a choice is saved at once.
    /// </summary>
    public class SettingsPage : BaseContentPage
    {
        /// <summary>
        /// Bound by name in the constructor; Init clears and refills this same collection, so the
        /// ListView follows without rebinding.
        /// </summary>
        public ObservableCollection<ConfigurationCellItem> listConfigurationCellItem { get; set; } = new ObservableCollection<ConfigurationCellItem>();

        private readonly ListView _listView;

        public SettingsPage()
        {
            Title = AGResources.StringSettings;
            BackgroundImageSource = "background_image.png";
            _listView = new ListView
            {
                HasUnevenRows = true,
                BackgroundColor = Colors.Transparent,
                SeparatorColor = Color.FromArgb("#666666"),
                ItemTemplate = new ConfigurationTemplateSelector(),
            };
            _listView.SetBinding(ListView.ItemsSourceProperty, nameof(listConfigurationCellItem));
            _listView.ItemTapped += ListView_ItemTapped;
            _listView.BindingContext = this;
            Content = _listView;
        }

        internal void Init()
        {
            // Clearing first lets Init run again without duplicate rows.
            listConfigurationCellItem.Clear();
            // Header rows use the one-argument constructor. Value rows pass the text found by
            // SearchByTag, 0, and the type that ListView_ItemTapped switches on.
            listConfigurationCellItem.Add(new ConfigurationCellItem(AGResources.StringAudioSetup.ToUpper()));
            // SearchByTag turns the stored index into the shown name; the default -1 looks up the
            // arraySound entry tagged -1.
            listConfigurationCellItem.Add(new ConfigurationCellItem(AGResources.StringAddingNewLine,
                PRINERAStringConst.SearchByTag(SoundManager.arraySound, SettingsClass.GetSoundAddRowManualTare()), 0, ConfigurationCellType.PARAM_ST_SOUND_ADD_ROW));
            listConfigurationCellItem.Add(new ConfigurationCellItem(AGResources.StringCompletingCalibration,
                PRINERAStringConst.SearchByTag(SoundManager.arraySound, SettingsClass.GetSoundFinishAutoTare()), 0, ConfigurationCellType.PARAM_ST_SOUND_FINISH_TARE));
            listConfigurationCellItem.Add(new ConfigurationCellItem(AGResources.StringDisplaySetup.ToUpper()));
            // The bool setting is looked up in ArrayYesNo by value; the edit callback below maps
            // Tag 1 back to true.
            listConfigurationCellItem.Add(new ConfigurationCellItem(AGResources.StringScreenAutoLock,
                PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayYesNo, SettingsClass.GetScreenBrightControl()), 0, ConfigurationCellType.PARAM_ST_SCREEN_AUTO_BLOCK));
        }

        private void ListView_ItemTapped(object? sender, ItemTappedEventArgs e)
        {
            // Clearing the selection lets the same row be tapped again at once.
            _listView.SelectedItem = null;
            // A set _childEditPage means an edit page is already open, so a repeated tap does not
            // push a second one.
            if (e.Item is not ConfigurationCellItem cell || _childEditPage != null) { return; }

            var editCheckListPage = new EditCheckListPage();
            switch (cell.configurationCellType)
            {
                case ConfigurationCellType.PARAM_ST_SOUND_ADD_ROW:
                    editCheckListPage.Init(SoundManager.arraySound, SettingsClass.GetSoundAddRowManualTare(), cell.NameCell, AGResources.StringAddingNewLineComment);
                    // Runs for each choice made on the edit page: it saves first, then updates the
                    // row and plays the chosen sound.
                    editCheckListPage.changeCheckItem = check =>
                    {
                        SettingsClass.SaveSoundAddRowManualTare(check.Tag);
                        ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, cell, check.Name);
                        SoundManager.Play(check.Tag, false, false, false);
                    };
                    break;
                case ConfigurationCellType.PARAM_ST_SOUND_FINISH_TARE:
                    editCheckListPage.Init(SoundManager.arraySound, SettingsClass.GetSoundFinishAutoTare(), cell.NameCell, AGResources.StringCompletingCalibrationComment);
                    editCheckListPage.changeCheckItem = check =>
                    {
                        SettingsClass.SaveSoundFinishAutoTare(check.Tag);
                        ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, cell, check.Name);
                        SoundManager.Play(check.Tag, false, false, false);
                    };
                    break;
                case ConfigurationCellType.PARAM_ST_SCREEN_AUTO_BLOCK:
                    // InitYesNo takes the bool directly, and the callback receives Tag 1 for yes.
                    editCheckListPage.InitYesNo(SettingsClass.GetScreenBrightControl(), cell.NameCell, AGResources.StringScreenAutoLockComment);
                    editCheckListPage.changeCheckItem = check =>
                    {
                        bool screenAutoLock = check.Tag == 1;
                        SettingsClass.SaveScreenBrightControl(screenAutoLock);
                        // Applies the choice to screen sleep at once, besides saving it.
                        CrossPlatformWorker.CurrentManagerScreenBright("USP Tool Droid").SleepScreen(screenAutoLock);
                        ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, cell, check.Name);
                    };
                    break;
                // Any other row type opens nothing and leaves _childEditPage unset.
                default:
                    return;
            }
            // Recorded before the push, so the guard above holds while the page is open.
            _childEditPage = editCheckListPage;
            NavigationPushAsync(editCheckListPage);
        }
    }
}
