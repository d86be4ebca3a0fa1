/*
 * Lets the user pick visible BLE devices of one type to add to a receiver's table, without letting
 * that table grow past its limit. Init picks the marker or sensor table for the given type, builds
 * a cell for each matching device in the Bluetooth service's current list, and subscribes to
 * changes in that list; Dispose later removes the subscription. Devices already in the table are
 * counted apart from the user's selection. The rest can be checked until the table count plus the
 * selection reaches the type's limit, after which the unchecked cells are disabled. The select-all
 * checkbox and the cells are kept in step in both directions, and the move button stores the
 * selection in ArraySerialNumbers before closing the page.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using BelleVan.Resources.Strings;
using BelleVan.ViewModels.Cells;
using BelleVan.ViewModels.Cells.Receiver;
using MauiLibrary;
using MauiLibrary.Logs;
using JalroLio;
using JalroLio.Devices;
using PrineraConsts;

namespace BelleVan.Pages.ReceiverPages;

/// <summary>
/// Страница взаимодействия с приёмником Tkrd списка видимых устройств 
/// </summary>
public partial class ReceiverListOfVisibleDevicesPage : BaseContentPage
{
    /// <summary>
    /// Serial numbers handed back to the caller. This is set only when the move button is pressed
    /// with a non-empty selection, and stays null otherwise.
    /// </summary>
    private int[] _arraySerialNumbers;
    /// <summary>
    /// Limit on table entries for the current type, taken from ReceiverListOfBasePage in Init.
    /// </summary>
    private int _maxCountInTable;
    /// <summary>
    /// Number of cells whose device is already in the receiver table. It goes up in the two Add
    /// methods, down when such a cell is removed, and back to zero on Reset.
    /// CheckAllVisibleDevicesChecked adds it to the selection count.
    /// </summary>
    private int _visibleDeviceInReceiverCounter;
    internal int[] ArraySerialNumbers => _arraySerialNumbers;
    /// <summary>
    /// Bound to listViewDevices. A cell is changed by replacing it at its index with the item
    /// returned by ChangeChecked or ChangeEnableChecked, with the handler attached again each time.
    /// </summary>
    public ObservableCollection<ReceiverVisibleBaseCellItem> listDevices { get; set; } = [];
    /// <summary>
    /// Stays LSWL until Init sets it. It decides which table and which cell type are used.
    /// </summary>
    private TypePrefixFw _typeAddSensor = TypePrefixFw.LSWL;
    /// <summary>
    /// Serial numbers the user has checked. Devices already in the table are not included, so they
    /// do not count twice toward the limit.
    /// </summary>
    private List<int> _listSelected = [];
    /// <summary>
    /// This holds the settings' list itself rather than a copy, so GetCurrentCountInTable sees any
    /// later change to that list.
    /// </summary>
    private List<DeviceItemInReceiver> _sensorsInReceiver = [];
    private List<MarkerItemInReceiver> _markersInReceiver = [];

    /// <summary>
    /// Конструктор
    /// </summary>
    public ReceiverListOfVisibleDevicesPage()
    {
        InitializeComponent();
        listViewDevices.BindingContext = this;
        // If nothing is selected, the user gets an alert and the page stays open.
        abMoveDeviceToList.callback = () =>
        {
            LogUtility.NavigationLogging(nameof(abMoveDeviceToList), this, ChangeUiActionType.ButtonClicked,
                $"devices count {_listSelected.Count:d}");
            if (_listSelected.Count > 0)
            {
                // The selection is copied into an array before popping, so the caller reads a
                // fixed result through ArraySerialNumbers.
                _arraySerialNumbers = _listSelected.ToArray();
                Navigation.PopAsync();
            }
            else
            {
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResourcesTkrd.StringSelectObjects);
            }
        };
    }

    /// <summary>
    /// Освобождение ресурсов
    /// </summary>
    public override void Dispose()
    {
        // The _disposable flag makes this run only once, so a second call does not unsubscribe or
        // clear child pages again.
        if (!_disposable)
        {
            _disposable = true;
            ClearChildPage();
            //Отписка
            BluetoothService.GetCurrentDeviceList().CollectionChanged -= DeviceList_CollectionChanged;
        }
    }

    /// <summary>
    /// Инниниализация полей страницы после создания
    /// </summary>
    /// <param name="deviceBle">BLE устройство</param>
    /// <param name="individualSensorSettings">Расширенная таблица управления списками сенсоров</param>
    /// <param name="typeAddSensor">Тип добавляемого устройства</param>
    internal void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings,
        TypePrefixFw typeAddSensor)
    {
        base.Init(deviceBle, individualSensorSettings);
        _typeAddSensor = typeAddSensor;
        // For example, with a limit of 10 and 7 entries already in the table, at most 3 devices
        // can be selected. Selection stops when 7 + selected is no longer less than 10.
        _maxCountInTable = ReceiverListOfBasePage.GetMaxCountInTable(typeAddSensor);
        ObservableCollection<BaseDeviceBle> collection = BluetoothService.GetCurrentDeviceList();
        //Подписка
        collection.CollectionChanged += DeviceList_CollectionChanged;
        string firstColumn, secondColumn, textAbMoveDeviceToList;
        if (typeAddSensor == TypePrefixFw.MKWL)
        {
            firstColumn = AGResourcesTkrd.StringMarkerId;
            secondColumn = AGResourcesTkrd.StringGroupOfMarkers;
            textAbMoveDeviceToList = AGResourcesTkrd.StringMoveMarkersToList.ToUpper();
            // Markers use their own table. The sensor table stays empty, so GetCurrentCountInTable
            // reads the marker count.
            _markersInReceiver = _individualSensorSettings.MkwlItemsInReceiver;
            for (int i = 0; i < collection.Count; i++)
            {
                // Devices of other types return false and get no cell.
                AddMarkerAndEventUpdateItemCell(collection[i]);
            }
        }
        else
        {
            firstColumn = "S/N";
            secondColumn = string.Empty;
            textAbMoveDeviceToList = AGResourcesTkrd.StringMoveSensorsToList.ToUpper();
            if (typeAddSensor == TypePrefixFw.AMWL)
            {
                // AMWL devices are kept in the Amwl table. All other sensor types use the
                // Lswl table.
                _sensorsInReceiver = _individualSensorSettings.AmwlItemsInReceiver;
            }
            else
            {
                _sensorsInReceiver = _individualSensorSettings.LswlItemsInReceiver;
            }
            for (int i = 0; i < collection.Count; i++)
            {
                AddSensorAndEventUpdateItemCell(collection[i]);
            }
        }
        //Если нет новых устройств - выделяем Все
        if (CheckAllVisibleDevicesChecked())
        {
            // With 5 cells, 2 of them already in the table and nothing selected, this is false.
            // With 2 cells that are both already in the table it is true, so select-all starts
            // checked.
            CheckedSelectAll();
        }
        //Присваиваем заголовки
        lFirstColumn.Text = firstColumn;
        lSecondColumn.Text = secondColumn;
        abMoveDeviceToList.TextButton = textAbMoveDeviceToList;
        // The page title combines the visible-devices text with the device type name for the
        // chosen prefix.
        Title =
            $"{AGResourcesTkrd.StringVisible} {DeviceBaseParam.TypeDeviceFromPrefix(typeAddSensor)}";
    }

    /// <summary>
    /// Обработчик события CollectionChanged
    /// </summary>
    private void DeviceList_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Only Remove, Reset and Add are handled. Any other action leaves the list as it is.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Remove:
                bool removeEvent = false;
                // Each removed device is looked up among the cells. Devices that never got a cell,
                // such as those of another type, are skipped.
                for (int i = 0; i < e.OldItems!.Count; i++)
                {
                    if (e.OldItems[i] is BaseDeviceBle baseDeviceBle)
                    {
                        ReceiverVisibleBaseCellItem? cellItem =
                            ReceiverVisibleBaseCellItem.FindByDevice(listDevices, baseDeviceBle);
                        if (cellItem != null)
                        {
                            // This test matches a cell that is checked but not enabled, the state
                            // used for devices already in the table, so the separate counter is
                            // reduced for it.
                            if (!cellItem.IsEnableChecked && cellItem.IsChecked)
                            {
                                _visibleDeviceInReceiverCounter--;
                            }
                            listDevices.Remove(cellItem);
                            // Removing the serial number frees a place under the limit. It does
                            // nothing if the device was not selected.
                            _listSelected.Remove(cellItem.SerialNumber);
                            removeEvent = true;
                        }
                    }
                }
                // Cells are re-enabled only when a removal left the count below the limit.
                // Select-all is then set again from the remaining cells.
                if (removeEvent && CheckMaxCountInTable())
                {
                    EnableList();
                    if (CheckAllVisibleDevicesChecked())
                    {
                        CheckedSelectAll();
                    }
                    else
                    {
                        UncheckedSelectAll();
                    }
                }
                break;
            case NotifyCollectionChangedAction.Reset:
                // All counters, cells and the selection are cleared together, so
                // CheckAllVisibleDevicesChecked stays false while the list is empty.
                _visibleDeviceInReceiverCounter = 0;
                listDevices.Clear();
                _listSelected.Clear();
                UncheckedSelectAll();
                break;
            case NotifyCollectionChangedAction.Add:
                bool addEvent = false;
                for (int i = 0; i < e.NewItems!.Count; i++)
                {
                    if (e.NewItems[i] is BaseDeviceBle baseDeviceBle)
                    {
                        // The same type filter used in Init decides whether a new device gets a
                        // cell.
                        if (_typeAddSensor == TypePrefixFw.MKWL)
                        {
                            if (AddMarkerAndEventUpdateItemCell(baseDeviceBle))
                            {
                                addEvent = true;
                            }
                        }
                        else
                        {
                            if (AddSensorAndEventUpdateItemCell(baseDeviceBle))
                            {
                                addEvent = true;
                            }
                        }
                    }
                }
                // When the limit is already reached, the new cell was built with a false limit
                // check, and select-all is left as it was.
                if (addEvent && CheckMaxCountInTable())
                {
                    if (CheckAllVisibleDevicesChecked())
                    {
                        CheckedSelectAll();
                    }
                    else
                    {
                        UncheckedSelectAll();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Выделить все сенсоры
    /// </summary>
    private void CbSelectAll_CheckedChanged(object? sender, CheckedChangedEventArgs e)
    {
        // Toggling select-all changes only cells whose checkbox is enabled. Cells that are checked
        // but disabled, the devices already in the table, are never touched here.
        bool isChecked = e.Value;
        LogUtility.NavigationLogging(nameof(CbSelectAll_CheckedChanged), this, ChangeUiActionType.ChangeToggled,
               $"IsChecked: {isChecked.ToString()}");
        for (int i = 0; i < listDevices.Count; i++)
        {
            ReceiverVisibleBaseCellItem cellItem = listDevices[i];
            if (isChecked)
            {
                if (cellItem.IsEnableChecked && !cellItem.IsChecked)
                {
                    // With a limit of 10, 7 entries in the table and 5 new cells, the first 3
                    // cells are checked (7+0, 7+1 and 7+2 are below 10). The last 2 are disabled
                    // because 7+3 is not below 10.
                    if (CheckMaxCountInTable())
                    {
                        ReceiverVisibleBaseCellItem updatedCellItem = cellItem.ChangeChecked(true);
                        updatedCellItem.AddValueChanged(UpdateItemCell);
                        listDevices[i] = updatedCellItem;
                        // The selection is updated here directly rather than through
                        // UpdateItemCell.
                        _listSelected.Add(cellItem.SerialNumber);
                    }
                    else
                    {
                        ReceiverVisibleBaseCellItem updatedCellItem = cellItem.ChangeEnableChecked(false);
                        updatedCellItem.AddValueChanged(UpdateItemCell);
                        listDevices[i] = updatedCellItem;
                    }
                }
            }
            else
            {
                // Unchecking clears the user's selections and re-enables cells that were disabled
                // by the limit.
                if (cellItem.IsEnableChecked)
                {
                    if (cellItem.IsChecked)
                    {
                        ReceiverVisibleBaseCellItem updatedCellItem = cellItem.ChangeChecked(false);
                        updatedCellItem.AddValueChanged(UpdateItemCell);
                        listDevices[i] = updatedCellItem;
                        _listSelected.Remove(cellItem.SerialNumber);
                    }
                }
                else
                {
                    if (!cellItem.IsChecked)
                    {
                        ReceiverVisibleBaseCellItem updatedCellItem = cellItem.ChangeEnableChecked(true);
                        updatedCellItem.AddValueChanged(UpdateItemCell);
                        listDevices[i] = updatedCellItem;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Добавить маркер и событие при его изменении
    /// </summary>
    /// <param name="baseDeviceBle">BLE устройства</param>
    /// <returns>Добавлен элемент в список</returns>
    private bool AddMarkerAndEventUpdateItemCell(BaseDeviceBle baseDeviceBle)
    {
        // Devices whose type differs from the one being added are ignored and return false.
        // Devices of that type that are not a DeviceMarker are ignored as well.
        if (baseDeviceBle.TypeDeviceBle == _typeAddSensor)
        {
            if (baseDeviceBle is DeviceMarker deviceMarker)
            {
                // A marker already in the table is counted and gets a cell built with false, true.
                // Any other marker gets the current limit check as its second argument, so a
                // marker that appears after the limit is reached receives false.
                if (MarkerItemInReceiver.ContainsInList(_markersInReceiver, deviceMarker.SerialNumberLLS))
                {
                    _visibleDeviceInReceiverCounter++;
                    AddElementAndEventUpdateItemCell(new ReceiverVisibleMarkerCellItem(
                        deviceMarker, false, true));
                }
                else
                {
                    AddElementAndEventUpdateItemCell(new ReceiverVisibleMarkerCellItem(
                        deviceMarker, CheckMaxCountInTable()));
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Добавить сенсор и событие при его изменении
    /// </summary>
    /// <param name="baseDeviceBle">BLE устройства</param>
    /// <returns>Добавлен элемент в список</returns>
    private bool AddSensorAndEventUpdateItemCell(BaseDeviceBle baseDeviceBle)
    {
        if (baseDeviceBle.TypeDeviceBle == _typeAddSensor)
        {
            // This works the same way as the marker case, but uses the sensor table and sensor
            // cells and does not need a type cast.
            if (DeviceItemInReceiver.ContainsInList(_sensorsInReceiver, baseDeviceBle.SerialNumberLLS))
            {
                _visibleDeviceInReceiverCounter++;
                AddElementAndEventUpdateItemCell(new ReceiverVisibleSensorCellItem(
                    baseDeviceBle, false, true));
            }
            else
            {
                AddElementAndEventUpdateItemCell(new ReceiverVisibleSensorCellItem(
                    baseDeviceBle, CheckMaxCountInTable()));
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Добавить элемент и событие при его изменении
    /// </summary>
    /// <param name="cellItem">Элемент списка</param>
    private void AddElementAndEventUpdateItemCell(ReceiverVisibleBaseCellItem cellItem)
    {
        listDevices.Add(cellItem);
        // The handler is attached after the cell is added to the list, so that a checkbox change
        // on this cell reaches UpdateItemCell.
        cellItem.AddValueChanged(UpdateItemCell);
    }

    /// <summary>
    /// При изменении элемента
    /// </summary>
    private void UpdateItemCell(object sender, EventArgs e)
    {
        try
        {
            if (sender is ReceiverVisibleBaseCellItem cellItem && e is CheckedBaseCellItem.PropertyCheckedChangedEventArgs data)
            {
                LogUtility.NavigationLogging(nameof(UpdateItemCell), this, ChangeUiActionType.ChangeToggled,
                    $"{cellItem.ToString()}-{data.IsChecked.ToString()}-{_listSelected.Count:d}");
                if (data.IsChecked)
                {
                    // The limit is checked before the serial number is added. A check arriving at
                    // the limit does not change the selection.
                    if (CheckMaxCountInTable())
                    {
                        _listSelected.Add(cellItem.SerialNumber);
                        //Если достигли порога - выделяем Все
                        if (!CheckMaxCountInTable())
                        {
                            CheckedSelectAll();
                            //Не активными становятся чекбоксы
                            DisableList();
                        }
                        else if(CheckAllVisibleDevicesChecked())
                        {
                            //Если достигли порога видимых сенсоров выделяем Все
                            CheckedSelectAll();
                        }
                    }
                }
                else
                {
                    // Any uncheck brings the selection back below the limit, so all disabled
                    // unchecked cells are enabled again and select-all is cleared.
                    _listSelected.Remove(cellItem.SerialNumber);
                    //Если выделили не все - снимаем Все, даём снова активировать чекбоксы
                    EnableList();
                    UncheckedSelectAll();
                }
            }
        }
        catch(Exception ex)
        {
            // Any error raised while handling the change is logged and shown to the user as an
            // error alert instead of being thrown further.
            string message = ex.Message;
            LogUtility.NavigationLogging(nameof(UpdateItemCell), this, ChangeUiActionType.ChangeToggled,
                    message);
            ManagerUserDialogs.UserDialogsInstanceAlert(message, AGResources.StringError);
        }
    }

    /// <summary>
    /// Снять выделение с нажатого элемента
    /// </summary>
    private void listViewDevices_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        ((ListView)sender).SelectedItem = null;
    }

    /// <summary>
    /// Определяет текущий размер добавленных элементов
    /// </summary>
    private int GetCurrentCountInTable()
    {
        // This returns the size of the table chosen in Init: markers for MKWL, and the sensor
        // table for every other type.
        if (_typeAddSensor == TypePrefixFw.MKWL)
        {
            return _markersInReceiver.Count;
        }
        else
        {
            return _sensorsInReceiver.Count;
        }
    }

    /// <summary>
    /// Все видимые сенсоры выделены
    /// </summary>
    private bool CheckAllVisibleDevicesChecked()
    {
        // This is true only when every cell is either selected or already in the table, and there
        // is at least one cell. For example, 3 selected plus 2 already in the table with 5 cells
        // gives true.
        return ((_listSelected.Count + _visibleDeviceInReceiverCounter) == listDevices.Count) && listDevices.Count != 0;
    }
    
    /// <summary>
    /// Проверка пары значений при выделении
    /// </summary>
    /// <returns>Значение не достигло порога</returns>
    private bool CheckMaxCountInTable()
    {
        // The comparison is strict, so this returns true while there is still room for one more
        // selection. It becomes false once the table count plus the selection equals the limit.
        return (GetCurrentCountInTable() + _listSelected.Count) < _maxCountInTable;
    }
    
    /// <summary>
    /// Делает чекбоксы в ячейках неактивными
    /// </summary>
    private void DisableList()
    {
        App.LoggingService.Info($"{nameof(ReceiverListOfVisibleDevicesPage)} " +
            $"{nameof(DisableList)}");
        for (int i = 0; i < listDevices.Count; i++)
        {
            ReceiverVisibleBaseCellItem cellItem = listDevices[i];
            // Checked cells stay enabled, so the user can still uncheck them to go back below the
            // limit.
            if (!cellItem.IsChecked && cellItem.IsEnableChecked)
            {
                ReceiverVisibleBaseCellItem updatedCellItem = cellItem.ChangeEnableChecked(false);
                updatedCellItem.AddValueChanged(UpdateItemCell);
                listDevices[i] = updatedCellItem;
            }
        }
    }

    /// <summary>
    /// Делает чекбоксы в ячейках активными
    /// </summary>
    private void EnableList()
    {
        App.LoggingService.Info($"{nameof(ReceiverListOfVisibleDevicesPage)} " +
            $"{nameof(EnableList)}");
        for (int i = 0; i < listDevices.Count; i++)
        {
            ReceiverVisibleBaseCellItem cellItem = listDevices[i];
            // Only cells that are disabled and unchecked are enabled. Disabled checked cells, the
            // devices already in the table, stay disabled.
            if (!cellItem.IsChecked && !cellItem.IsEnableChecked)    
            {
                ReceiverVisibleBaseCellItem updatedCellItem = cellItem.ChangeEnableChecked(true);
                updatedCellItem.AddValueChanged(UpdateItemCell);
                listDevices[i] = updatedCellItem;
            }
        }
    }

    /// <summary>
    /// Снять выделение с Все
    /// </summary>
    private void UncheckedSelectAll()
    {
        if (cbSelectAll.IsChecked)
        {
            // The handler is detached while the value is set in code, so that
            // CbSelectAll_CheckedChanged does not run and uncheck every cell.
            cbSelectAll.CheckedChanged -= CbSelectAll_CheckedChanged;
            cbSelectAll.IsChecked = false;
            cbSelectAll.CheckedChanged += CbSelectAll_CheckedChanged;
        }
    }

    /// <summary>
    /// Выделить Все
    /// </summary>
    private void CheckedSelectAll()
    {
        if (!cbSelectAll.IsChecked)
        {
            // The handler is detached here for the same reason, so that setting the checkbox in
            // code does not run select-all over the cells.
            cbSelectAll.CheckedChanged -= CbSelectAll_CheckedChanged;
            cbSelectAll.IsChecked = true;
            cbSelectAll.CheckedChanged += CbSelectAll_CheckedChanged;
        }
    }
}
