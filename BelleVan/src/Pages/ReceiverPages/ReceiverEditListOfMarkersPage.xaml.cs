/*
 * Shows the receiver's markers as a checkable list and lets the user either reconfigure or delete
 * the checked ones. The checked markers are tracked in _editItems, which is filled by the per-cell
 * handler UpdateItemCell and by the select-all checkbox handler. The configure button opens a
 * sub-page whose two cells edit the active-state time and the activating output; on confirmation
 * the values are written to every checked marker. The delete button removes the checked markers
 * and re-indexes the rest. Both actions then save the whole settings object for the device. Init
 * must run before either button is used, because it supplies the marker list, the device and the
 * settings being saved.
 */
using BelleVan.Classes;
using BelleVan.Resources.Strings;
using BelleVan.ViewModels.Cells;
using BelleVan.ViewModels.Cells.Receiver;
using MauiLibrary;
using MauiLibrary.Logs;
using JalroLio;
using JalroLio.Devices;
using JalroLioPages;
using System.Collections.ObjectModel;

namespace BelleVan.Pages.ReceiverPages;

public partial class ReceiverEditListOfMarkersPage : BaseContentPage
{
    /// <summary>
    /// After Init this is the same List object as individualSensorSettings.MkwlItemsInReceiver, so
    /// removing markers here changes the settings that are saved.
    /// </summary>
    List<MarkerItemInReceiver> _itemsInReceiver = new List<MarkerItemInReceiver>();
    /// <summary>
    /// Set to true only after a confirmed deletion; nothing in this page resets it.
    /// </summary>
    internal bool NeedUpdate { get; private set; }

    /// <summary>
    /// One cell per marker, kept in the same order as _itemsInReceiver. A cell is replaced by a new
    /// one rather than changed whenever its checked state or its marker's index must change.
    /// </summary>
    public ObservableCollection<ReceiverEditListCellItem> listDevices { get; set; } = new ObservableCollection<ReceiverEditListCellItem>();

    /// <summary>
    /// Templates with "-" as the value; when the configure page opens they are replaced by copies
    /// that carry the current values.
    /// </summary>
    ConfigurationCellItem _configurationCellTimeActiveState = new ConfigurationCellItem(AGResourcesTkrd.StringTimeActiveState, 
        "-", 0, ConfigurationCellType.PARAM_RD_TIME_ACTIVE_STATE_MKWL);

    ConfigurationCellItem _configurationCellActivatingOutput = new ConfigurationCellItem(AGResourcesTkrd.StringActiveOutput,
        "-", 0, ConfigurationCellType.PARAM_RD_ACTIVATING_OUTPUT_MKWL);

    /// <summary>
    /// Data of the currently checked markers, in the order they were checked; the configure and
    /// delete actions act only on these.
    /// </summary>
    private List<MarkerItemInReceiver> _editItems = new List<MarkerItemInReceiver>();

    public ReceiverEditListOfMarkersPage()
	{
		InitializeComponent();

        this.listViewDevices.BindingContext = this;

        abConfigMarkers.TextButton = AGResourcesTkrd.StringConfigureMarkers.ToUpper();
        abConfigMarkers.callback = () => 
        { 
            if(_editItems.Count > 0)
            { 
                // A configure sub-page is built only while _childEditPage is null, so repeated
                // taps do not stack pages.
                if(_childEditPage is null)
                {
                    Color cTextPlaceholderColor = (Color)Application.Current.Resources["TextPlaceholderColor"];

                    ConfigurationSubPage configurationSubPage = new ConfigurationSubPage();
                    // The first checked marker seeds both editors. For example, with checked
                    // markers at times 30 and 60 where 30 was checked first, the editor shows 30,
                    // and applying writes 30 to both.
                    MarkerItemInReceiver markerEditItem = _editItems[0];
                    // timeActive and activ are captured locals shared by the editor delegates
                    // below and by the apply delegate, which is how edited values reach the
                    // markers.
                    int timeActive = markerEditItem.PollingTime;
                    bool activ = markerEditItem.ActivatingOutput;
                    _configurationCellTimeActiveState = new ConfigurationCellItem(_configurationCellTimeActiveState, 
                        AGResourcesTkrd.StringTimeActiveState, timeActive.ToString());
                    // The bool becomes 0 or 1 through Convert.ToInt32 and is used as the tag to
                    // look up the yes/no text.
                    _configurationCellActivatingOutput = new ConfigurationCellItem(_configurationCellActivatingOutput,
                        AGResourcesTkrd.StringActiveOutput, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayYesNo, Convert.ToInt32(activ)));
                    configurationSubPage.ItemTapped = delegate (ConfigurationCellItem configurationCell)
                    {
                        EditEntryPage? eePage = null;
                        EditCheckListPage? eCheckListPage = null;

                        switch (configurationCell.configurationCellType)
                        {
                            case ConfigurationCellType.PARAM_RD_TIME_ACTIVE_STATE_MKWL:
                                eePage = new EditEntryPage();
                                eePage.changeEntryItem = delegate (string newTag)
                                {
                                    // Accepts only integers from 0 to 600 inclusive. Input such as
                                    // "601" or "abc" returns false and leaves timeActive and the
                                    // cell unchanged.
                                    if (int.TryParse(newTag, out int val))
                                    {
                                        if ((0 <= val) && (val <= 600))
                                        {
                                            timeActive = val;
                                            _configurationCellTimeActiveState = configurationSubPage.UpdateValueCell(configurationCell, val.ToString());
                                            return true;
                                        }
                                        return false;
                                    }
                                    else
                                        return false;
                                };
                                string[] additionalDescription = { AGResourcesTkrd.StringTimeActiveStateDescLine0,
                                    AGResourcesTkrd.StringTimeActiveStateDescLine1 };

                                eePage.Init(timeActive.ToString(), Microsoft.Maui.Keyboard.Numeric, cTextPlaceholderColor, string.Empty, 
                                    configurationCell.NameCell, null, string.Empty, additionalDescription);
                                break;
                            case ConfigurationCellType.PARAM_RD_ACTIVATING_OUTPUT_MKWL:
                                eCheckListPage = new EditCheckListPage();
                                eCheckListPage.InitYesNo(activ, configurationCell.NameCell, AGResourcesTkrd.StringActiveOutputInfo);
                                eCheckListPage.changeCheckItem = delegate (NameCheck nameCheck)
                                {
                                    // Stores the chosen boolean for the apply step and shows the
                                    // option's name in the cell.
                                    activ = nameCheck.TagBoolean;
                                    _configurationCellActivatingOutput = configurationSubPage.UpdateValueCell(configurationCell, nameCheck.Name);
                                };
                                break;
                        }

                        // Pushes whichever editor was created; any other cell type pushes nothing.
                        if (eePage is not null)
                            configurationSubPage.NavigationPushAsync(eePage);
                        else
                            if (eCheckListPage is not null)
                                configurationSubPage.NavigationPushAsync(eCheckListPage);
                    };
                    // The activating-output cell is listed before the time cell.
                    var list = new List<ConfigurationCellItem>() { _configurationCellActivatingOutput, _configurationCellTimeActiveState };
                    configurationSubPage.Init(AGResourcesTkrd.StringConfigureMarkers, list, AGResourcesTkrd.StringApplySettings.ToUpper(),
                        delegate (BaseEditPage senderSubPage)
                        {
                            // Apply asks for confirmation first; a "no" leaves the markers, the
                            // saved settings and the sub-page as they are.
                            ManagerUserDialogs.GetConfirmConfig(AGResourcesTkrd.StringApplySettingsToSelectedObjects, AGResources.StringYes, AGResources.StringNo,
                                delegate (bool isApply)
                                {
                                    if (isApply)
                                    {
                                        for (int i = 0; i < _editItems.Count; i++)
                                        {
                                            MarkerItemInReceiver markerItem = _editItems[i];
                                            markerItem.PollingTime = timeActive;
                                            markerItem.ActivatingOutput = activ;
                                        }

                                        LogUtility.NavigationLogging("abConfigMarkers", this, ChangeUiActionType.ButtonClicked, $"count: {_editItems.Count:d}");

                                        // The marker objects live in the settings' own list, so
                                        // saving the settings persists the values just written.
                                        SettingsClass.SaveIndividualSensorSettings(_deviceBle.NameLLS, _individualSensorSettings);
                                        senderSubPage.Navigation.PopAsync();
                                    }
                                });
                        });
                    _childEditPage = configurationSubPage;
                    this.NavigationPushAsync(_childEditPage);
                }
            }
            else
            {
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResourcesTkrd.StringSelectObjects);
            }
        };

        abDeleteMarkers.TextButton = AGResourcesTkrd.StringDeleteMarkers.ToUpper();
        // Deletion also requires at least one checked marker and a confirmation.
        abDeleteMarkers.callback = () => 
        { 
            if(_editItems.Count > 0)
            { 
                ManagerUserDialogs.GetConfirmConfig(AGResourcesTkrd.StringDialogRemoveSelectObjects, AGResources.StringYes, AGResources.StringNo,
                    delegate (bool isWrite)
                    {
                        if (isWrite)
                        {
                            // The lowest Idx among the deleted markers; only rows from that
                            // position onward need new indices and cells.
                            int minIdx = int.MaxValue;
                            for (int i = 0; i < _editItems.Count; i++)
                            {
                                MarkerItemInReceiver markerItem = _editItems[i];
                                _itemsInReceiver.Remove(markerItem);
                                int idx = markerItem.Idx;
                                if (minIdx > idx)
                                    minIdx = idx;
                                // Drops one cell from the end per deleted marker so the cell count
                                // matches the shrunken list; the loop below rebuilds the contents.
                                // For example, with markers Idx 0–4 and Idx 1 and 3 deleted, two
                                // cells are removed leaving three, minIdx is 1, and positions 1
                                // and 2 get Idx 1 and 2 and fresh cells while cell 0 is kept.
                                listDevices.RemoveAt(listDevices.Count-1);
                            }
                            for (int i = minIdx; i < _itemsInReceiver.Count; i++)
                            {
                                _itemsInReceiver[i].Idx = i;
                                ReceiverEditListCellItem editCheckItem = new ReceiverEditListCellItem(_itemsInReceiver[i]);
                                // Each rebuilt cell needs the handler again, since it is a new
                                // object.
                                editCheckItem.AddValueChanged(UpdateItemCell);
                                listDevices[i] = editCheckItem;
                            }

                            LogUtility.NavigationLogging("abDeleteMarkers", this, ChangeUiActionType.ButtonClicked, $"count: {_editItems.Count:d}");

                            SettingsClass.SaveIndividualSensorSettings(_deviceBle.NameLLS, _individualSensorSettings);
                            // The deleted markers can no longer be selected, so the selection and
                            // the select-all box are cleared.
                            _editItems.Clear();
                            UncheckedSelectAll();

                            NeedUpdate = true;
                        }
                    });
            }
            else
            {
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResourcesTkrd.StringSelectObjects);
            }
        };
	}

    /// <summary>
    /// Wraps each stored marker in a cell subscribed to UpdateItemCell, in list order.
    /// </summary>
    internal override void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings)
    {
        base.Init(deviceBle, individualSensorSettings);

        _itemsInReceiver = individualSensorSettings.MkwlItemsInReceiver;
        for (int i = 0; i < _itemsInReceiver.Count; i++)
        {
            ReceiverEditListCellItem editCheckItem = new ReceiverEditListCellItem(_itemsInReceiver[i]);
            editCheckItem.AddValueChanged(UpdateItemCell);
            listDevices.Add(editCheckItem);
        }
    }

    /// <summary>
    /// Replaces each cell whose state differs from the box with a new cell in the target state and
    /// updates _editItems directly. Cells already in that state are skipped, so _editItems gets no
    /// duplicates.
    /// </summary>
    private void cbSelectAll_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        bool check = e.Value;
        for (int i = 0; i < listDevices.Count; i++)
        {
            ReceiverEditListCellItem editCellItem = listDevices[i];
            if (editCellItem.IsChecked != check)
            {
                ReceiverEditListCellItem editCheckItem = new ReceiverEditListCellItem(editCellItem.Data, check);
                editCheckItem.AddValueChanged(UpdateItemCell);
                listDevices[i] = editCheckItem;
                if (check)
                    _editItems.Add(editCellItem.Data);
                else
                    _editItems.Remove(editCellItem.Data);
            }
        }
    }

    private void listViewDevices_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        // Clears the selection after each tap so no row stays highlighted; checking is handled by
        // the cells, not by selection.
        listViewDevices.SelectedItem = null;
    }

    private bool CheckAllEditableMarkersChecked()
    {
        // True only when the list is non-empty and every cell's marker is in _editItems, judged by
        // count alone.
        return ((_editItems.Count == listDevices.Count) && (listDevices.Count > 0));
    }

    void UncheckedSelectAll()
    {
        if (cbSelectAll.IsChecked)
        { 
            // The handler is detached while the box is changed from code, so the change does not
            // rerun the select-all loop and replace every cell.
            cbSelectAll.CheckedChanged -= cbSelectAll_CheckedChanged;
            cbSelectAll.IsChecked = false;
            cbSelectAll.CheckedChanged += cbSelectAll_CheckedChanged;
        }
    }

    void CheckedSelectAll()
    {
        if (!cbSelectAll.IsChecked)
        {
            // Same detach pattern as in UncheckedSelectAll, for the checked direction.
            cbSelectAll.CheckedChanged -= cbSelectAll_CheckedChanged;
            cbSelectAll.IsChecked = true;
            cbSelectAll.CheckedChanged += cbSelectAll_CheckedChanged;
        }
    }

    /// <summary>
    /// Handles a single cell's checked change and keeps _editItems and the select-all box
    /// consistent with it. Events that are not from a ReceiverEditListCellItem with checked-change
    /// arguments are ignored.
    /// </summary>
    private void UpdateItemCell(object sender, EventArgs e)
    {
        try
        {
            ReceiverEditListCellItem? editCellItem = sender as ReceiverEditListCellItem;
            CheckedBaseCellItem.PropertyCheckedChangedEventArgs? editPropertyEventArgs = e as CheckedBaseCellItem.PropertyCheckedChangedEventArgs;
            if ((editCellItem is not null) && (editPropertyEventArgs is not null))
            {
                LogUtility.NavigationLogging("UpdateItemCell", this, ChangeUiActionType.UI_EntryCompleted,
                    $"{editCellItem.ToString()}-{editPropertyEventArgs.IsChecked.ToString()}-{_editItems.Count:d}");

                if (editPropertyEventArgs.IsChecked)
                {
                    _editItems.Add(editCellItem.Data);
                    // Checking the last unchecked cell also ticks select-all.
                    if (CheckAllEditableMarkersChecked())
                        CheckedSelectAll();
                }
                else
                {
                    _editItems.Remove(editCellItem.Data);
                    // Unchecking any single cell clears select-all.
                    UncheckedSelectAll();
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception in the handler is logged and shown to the user as an error alert
            // instead of propagating.
            string exMessage = ex.Message;
            LogUtility.NavigationLogging("UpdateItemCell", this, ChangeUiActionType.UI_EntryCompleted, exMessage);

            ManagerUserDialogs.UserDialogsInstanceAlert(exMessage, AGResources.StringError);
        }
    }
}
