/*
 * Shows the Bluetooth LE devices held in deviceAllList, the collection handed to
 * BluetoothService.Init, and copies each change to it into four per-type collections (LLS, angle,
 * marker, receiver) in DeviceList_CollectionChanged. The list view binds its ItemsSource by
 * property name to whichever collection matches _currentTypeDevicesList, which OnAppearing takes
 * from saved settings. While a fling decelerates, the live binding is swapped for a plain list
 * copy, and the binding comes back when the motion ends. An activity indicator is shown whenever
 * the bound collection is empty. A device page opens either when a connectable device is tapped or
 * when a name received through the messenger matches a device's NameLLS, and _childPage being set
 * stops either path from opening another page.
 */
using BelleVan.Classes;
using BelleVan.Classes.DataTemplateSelectors;
using BelleVan.Resources.Strings;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Devices;
using JalroLio.Devices;
using JalroLio;
using Plugin.BLE.Abstractions.Contracts;
using System.Collections.ObjectModel;
using MauiLibrary;
using System.Collections.Specialized;

namespace BelleVan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListBleDevicesPage : BaseContentPage
    {
        /// <summary>
        /// Records which of the five collections listView is bound to. The Set*List methods compare
        /// against it to skip needless rebinding, and GetCurrentObservableCollection maps it back
        /// to a collection.
        /// </summary>
        private TypeDevicesList _currentTypeDevicesList;

        /// <summary>
        /// These stay public properties with exactly these names because ChangeListBinding binds
        /// ItemsSource by property name, resolved against BindingContext = this.
        /// </summary>
        public ObservableCollection<BaseDeviceBle> deviceAllList { get; set; }
        /// <summary>
        /// Only DeviceList_CollectionChanged fills the per-type collections, always as a mirror of
        /// deviceAllList.
        /// </summary>
        public ObservableCollection<BaseDeviceBle> deviceLlsList { get; set; }
        public ObservableCollection<BaseDeviceBle> deviceAngleList { get; set; }
        public ObservableCollection<BaseDeviceBle> deviceMarkerList { get; set; }
        public ObservableCollection<BaseDeviceBle> deviceReceiverList { get; set; }
        /// <summary>
        /// Name of a device waiting to be opened. The NFC message sets it, and both the main-menu
        /// message and CallItemBleDevicesPage clear it. While it is non-empty, every change to the
        /// device list retries the search.
        /// </summary>
        string _selectNameLLS = string.Empty;

        #region

        /// <summary>
        /// Each typed collection has its own order list, and the two are always passed together to
        /// BaseDeviceBle.AddReplace and BaseDeviceBle.Move.
        /// </summary>
        private List<BaseDeviceBle> _listOrderDevicesLls = [];

        private List<BaseDeviceBle> _listOrderDevicesAngle = [];

        private List<BaseDeviceBle> _listOrderDevicesMarker = [];

        private List<BaseDeviceBle> _listOrderDevicesReceiver = [];

        #endregion

        #region CYCLE LIFE

        /// <summary>
        /// Builds all collections before anything can raise CollectionChanged, then starts the
        /// Bluetooth service, hooks the scroll events and registers the messenger handlers.
        /// </summary>
        public ListBleDevicesPage()
        {
            // инициализация графических объектов
            InitializeComponent();

            // Инициализация списков приборов для разных типов
            deviceAllList = [];
            // The typed collections are created before the handler is attached, so
            // DeviceList_CollectionChanged never sees them as null.
            deviceLlsList = [];
            deviceAngleList = [];
            deviceMarkerList = [];
            deviceReceiverList = [];

            // Обработчики
            deviceAllList.CollectionChanged += DeviceList_CollectionChanged;

            // Инициализация данных графических объектов
            listView.BindingContext = this;

            // выдача текста в графические объекты
            labelActivity.Text = AGResources.StringSearch3.ToUpper();

            var individualSensorSettings = SettingsClass.GetIndividualSensorSettings();

            var paramAlert = new ParamAlertDialogLocation
            {
                getCheckBatteryOptimization = SettingsClass.GetCheckBatteryOptimization,
                setCheckBatteryOptimization = (val) => { SettingsClass.SetCheckBatteryOptimization(false); }
            };

            // InitForm is handed over as the Bluetooth-state callback. The last lambda routes
            // service messages to the log: Info when the flag is true, Error when it is false.
            BluetoothService.Init(deviceAllList, InitForm, individualSensorSettings, paramAlert, 
                false,
                (info, strError) =>
                {
                    if (info)
                    {
                        App.LoggingService.Info(strError);
                    }
                    else
                    {
                        App.LoggingService.Error(strError);
                    }
                }
                );

            // Reading the manufacturer is wrapped so that a failure only writes an error to the
            // log and does not abort building the page.
            try
            {
                string manufacturer = DeviceInfo.Manufacturer; // Производитель устройства
                App.LoggingService.Info(string.Format("Manufacturer: {0}", manufacturer));
            }
            catch (Exception ex)
            {
                App.LoggingService.Error(string.Format("Manufacturer: {0}", ex.Message));
            }

            // Only the deceleration events do any work; the two dragging handlers are empty.
            listView.StartDragging += ListView_StartDragging;
            listView.EndDragging += ListView_EndDragging;
            listView.StartDeceleration += ListView_StartDeceleration; ;
            listView.EndDeceleration += ListView_EndDeceleration; ;

            // Opening the main menu drops any pending NFC-selected name, so a later list change
            // won't open that device unexpectedly.
            WeakReferenceMessenger.Default.Register<MessageCallItemMainMenu>(this, (r, m) =>
            {
                _selectNameLLS = string.Empty;
            });

            // The message is handled only when no child page is open. The name is stored and
            // searched at once; if the device isn't listed yet, the name stays set and each later
            // change to the device list retries the search.
            WeakReferenceMessenger.Default.Register<MessageSuccessConfigureNfc>(this, (r, m) =>
            {
                if (_childPage == null)
                {
                    _selectNameLLS = m.Value;
                    SearchNameInDeviceList();
                }
            });

        }

        /// <summary>
        /// Unregisters both messenger handlers after the base cleanup, so the lambdas stop firing
        /// once the page is disposed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            WeakReferenceMessenger.Default.UnregisterAll(this);
        }

        #endregion

        #region SCROLL LIST VIEW

        /// <summary>
        /// Passes force=true so the live binding is restored even though the selected type hasn't
        /// changed.
        /// </summary>
        private void ListView_EndDeceleration(object sender, EventArgs e)
        {
            BindingDevicesList();
        }

        /// <summary>
        /// Freezes the displayed items for the rest of the fling, so collection updates can't
        /// reshuffle rows while the list is still moving.
        /// </summary>
        private void ListView_StartDeceleration(object sender, EventArgs e)
        {
            UnbindingDevicesList();
        }

        private void ListView_EndDragging(object sender, EventArgs e)
        {
        }

        private void ListView_StartDragging(object sender, EventArgs e)
        {
        }

        #endregion

        #region COLLECTION CHANGED

        /// <summary>
        /// The empty check runs first, so removing the last device clears every typed collection
        /// through the early return instead of the Remove branch. For example, a Remove that leaves
        /// Count at 0 never reaches the switch or the name search.
        /// </summary>
        void DeviceList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (deviceAllList.Count == 0)
            {
                // Если не осталость девайсов, то отобразим ActivityIndecator
                VisibleActivityIndicator();

                // Отчистим listview
                if (deviceLlsList.Count > 0)
                {
                    deviceLlsList.Clear();
                }

                if (deviceAngleList.Count > 0)
                {
                    deviceAngleList.Clear();
                }

                if (deviceMarkerList.Count > 0)
                {
                    deviceMarkerList.Clear();
                }

                if (deviceReceiverList.Count > 0)
                {
                    deviceReceiverList.Clear();
                }

                return;
            }

            // Обновим значения для розных видежей Cell
            switch (e.Action)
            {
                // Each removed device is removed from all four typed collections. Remove simply
                // returns false where the item is absent, so no type test is needed.
                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        if (e.OldItems[i] is BaseDeviceBle device)
                        {
                            deviceLlsList.Remove(device);
                            deviceAngleList.Remove(device);
                            deviceMarkerList.Remove(device);
                            deviceReceiverList.Remove(device);
                        }
                    }
                    break;

                // This branch is reached only when deviceAllList still has items after the reset.
                // The typed collections stay empty until the next Add or Replace.
                case NotifyCollectionChangedAction.Reset:
                    deviceLlsList.Clear();
                    deviceAngleList.Clear();
                    deviceMarkerList.Clear();
                    deviceReceiverList.Clear();
                    break;

                // Each new item is routed by its runtime type, and the first matching test wins.
                // For example, an added DeviceAngle goes only to deviceAngleList together with
                // _listOrderDevicesAngle. Items of any other type appear only in deviceAllList.
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Replace:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        if (e.NewItems[i] is BaseDeviceBle device)
                        {
                            // после обновления листа происходит перемещение вверх
                            // не будем нарушать порядок листа так как после обновления может 
                            // потеряться след за прибором 
                            if (device is DeviceLls)
                            {
                                BaseDeviceBle.AddReplace(deviceLlsList, _listOrderDevicesLls, device);
                            }
                            else if (device is DeviceAngle)
                            {
                                BaseDeviceBle.AddReplace(deviceAngleList, _listOrderDevicesAngle, device);
                            }
                            else if (device is DeviceMarker)
                            {
                                BaseDeviceBle.AddReplace(deviceMarkerList, _listOrderDevicesMarker, device);
                            }
                            else if (device is DeviceReceiver)
                            {
                                BaseDeviceBle.AddReplace(deviceReceiverList, _listOrderDevicesReceiver, device);
                            }
                        }                       
                    }
                    break;

                // Moves are routed by type the same way, so each typed collection follows the
                // reordering through its own order list.
                case NotifyCollectionChangedAction.Move:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        if (e.NewItems[i] is BaseDeviceBle device)
                        {
                            // после обновления листа происходит перемещение вверх
                            // не будем нарушать порядок листа так как после обновления может 
                            // потеряться след за прибором 
                            if (device is DeviceLls)
                            {
                                BaseDeviceBle.Move(deviceLlsList, _listOrderDevicesLls, device);
                            }
                            else if (device is DeviceAngle)
                            {
                                BaseDeviceBle.Move(deviceAngleList, _listOrderDevicesAngle, device);
                            }
                            else if (device is DeviceMarker)
                            {
                                BaseDeviceBle.Move(deviceMarkerList, _listOrderDevicesMarker, device);
                            }
                            else if (device is DeviceReceiver)
                            {
                                BaseDeviceBle.Move(deviceReceiverList, _listOrderDevicesReceiver, device);
                            }
                        }

                    }
                    break;
            }

            // обработаем отображение индикаторов по текущему типу видежей
            if (GetCurrentObservableCollection(_currentTypeDevicesList).Count > 0)
            {
                // Если остались девайсы, то спрячем ActivityIndecator
                UnvisibleActivityIndicator();
            }
            else
            {
                // Если не осталость девайсов, то отобразим ActivityIndecator
                VisibleActivityIndicator();
            }

            // After every change that leaves the list non-empty, the pending name is searched
            // again, unless a device page is already open.
            if (_childPage == null)
            {
                SearchNameInDeviceList();
            }
        }

        #endregion

        #region OnAppearing

        /// <summary>
        /// Disconnects all devices whenever the page appears, writing a log line only when the call
        /// returns true. It then binds the list type saved in settings.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if(BluetoothService.DisconnectAllDevices())
            {
                App.LoggingService.Info("DisconnectAllDevices");
            }           

            // Because force is false, the binding and the indicator are left untouched when the
            // saved type matches the current one.
            SetBindingFromList(SettingsClass.GetTypeDevicesList(), false);
        }

        #endregion

        #region

        /// <summary>
        /// Does nothing when no name is pending. Otherwise it scans every device in deviceAllList,
        /// whatever its type, and opens the first whose NameLLS matches. Opening clears the name,
        /// so the match is not opened again.
        /// </summary>
        private void SearchNameInDeviceList()
        {
            if (!string.IsNullOrEmpty(_selectNameLLS))
            {
                foreach (BaseDeviceBle deviceLls in deviceAllList)
                {
                    if (deviceLls.NameLLS == _selectNameLLS)
                    {
                        CallItemBleDevicesPage(deviceLls);

                        return;
                    }
                }
            }
        }

        #endregion

        #region TAPPED

        /// <summary>
        /// Clearing SelectedItem keeps the row from staying highlighted, so the same device can be
        /// tapped again. The connectable and firmware checks apply only to taps;
        /// SearchNameInDeviceList opens a matching device directly.
        /// </summary>
        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;

            // Taps are ignored while a device page is open.
            if (_childPage == null)
            {
                if (e.Item is BaseDeviceBle deviceBle)
                {
                    if (deviceBle.IsConnectable)
                    {
                        // An LLS device with IsVeryOldFirmware gets an update prompt instead of
                        // its page, even though it is connectable.
                        if (deviceBle is DeviceLls device && device.IsVeryOldFirmware)
                        {
                            ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringUpdateSensorFirmware);
                        }
                        else
                        {
                            CallItemBleDevicesPage(deviceBle);
                        }
                    }
                    else
                    {
                        ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringConnectionToSensorDisable);
                    }
                }
                else
                {
                    // Any tapped item that isn't a BaseDeviceBle is logged and shown as a generic
                    // error.
                    App.LoggingService.Error("ListView_ItemTapped selectDeviceLls null");
                    ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringError);
                }
            }
        }

        #endregion

        #region UTILS VIEW

        /// <summary>
        /// Called by BluetoothService with the adapter state. On swaps the status grid for the list
        /// grid only if the status grid is showing; every other state shows the disabled messages.
        /// Each call is logged.
        /// </summary>
        private void InitForm(BluetoothState bluetoothState)
        {
            if (bluetoothState == BluetoothState.On)
            {
                if (gridStatus.IsVisible == true)
                {
                    // Display grid view
                    gridView.IsVisible = true;
                    gridStatus.IsVisible = false;
                }
            }
            else
            {
                labelStatus1.Text = AGResources.StringBluetoothDisabled1.ToUpper();
                labelStatus2.Text = AGResources.StringBluetoothDisabled2.ToUpper();
                gridView.IsVisible = false;
                gridStatus.IsVisible = true;
            }

            App.LoggingService.Info(string.Format("[IF] BluetoothState {0}", bluetoothState.ToString()));
        }

        /// <summary>
        /// The visibility test makes repeated calls a no-op, so the indicator starts and "List
        /// empty" is logged only on the transition from hidden to shown.
        /// </summary>
        private void VisibleActivityIndicator()
        {
            if (gridActivity.IsVisible == false)
            {
                activityIndicator.IsRunning = true;

                gridActivity.IsVisible = true;

                App.LoggingService.Info("List empty");
            }
        }

        /// <summary>
        /// Mirror of VisibleActivityIndicator: stops the indicator and logs only on the transition
        /// from shown to hidden.
        /// </summary>
        private void UnvisibleActivityIndicator()
        {
            if (gridActivity.IsVisible == true)
            {
                activityIndicator.IsRunning = false;

                gridActivity.IsVisible = false;

                App.LoggingService.Info("Find ok");
            }
        }

        #endregion

        #region BINDING LIST

        /// <summary>
        /// Rebinds to deviceAllList and updates the indicator, only when the type actually changes
        /// or force is set. The other four Set*List methods follow the same pattern for their own
        /// collections.
        /// </summary>
        private void SetDeviceAllList(bool force)
        {
            if ((_currentTypeDevicesList != TypeDevicesList.DeviceAll) || force)
            {
                ChangeListBinding(nameof(deviceAllList));
                _currentTypeDevicesList = TypeDevicesList.DeviceAll;

                // обработаем отображение индикаторов по текущему типу видежей
                if (deviceAllList.Count > 0)
                {
                    // Если остались девайсы, то спрячем ActivityIndecator
                    UnvisibleActivityIndicator();
                }
                else
                {
                    // Если не осталость девайсов, то отобразим ActivityIndecator
                    VisibleActivityIndicator();
                }
            }           
        }

        /// <summary>
        /// Same pattern as SetDeviceAllList, bound to deviceLlsList.
        /// </summary>
        private void SetDeviceLlsList(bool force)
        {
            if ((_currentTypeDevicesList != TypeDevicesList.DeviceLls) || force)
            {
                ChangeListBinding(nameof(deviceLlsList));
                _currentTypeDevicesList = TypeDevicesList.DeviceLls;

                // обработаем отображение индикаторов по текущему типу видежей
                if (deviceLlsList.Count > 0)
                {
                    // Если остались девайсы, то спрячем ActivityIndecator
                    UnvisibleActivityIndicator();
                }
                else
                {
                    // Если не осталость девайсов, то отобразим ActivityIndecator
                    VisibleActivityIndicator();
                }
            }           
        }

        /// <summary>
        /// Same pattern as SetDeviceAllList, bound to deviceAngleList.
        /// </summary>
        private void SetDeviceAngleList(bool force)
        {
            if ((_currentTypeDevicesList != TypeDevicesList.DeviceAngle) || force)
            {
                ChangeListBinding(nameof(deviceAngleList));
                _currentTypeDevicesList = TypeDevicesList.DeviceAngle;

                // обработаем отображение индикаторов по текущему типу видежей
                if (deviceAngleList.Count > 0)
                {
                    // Если остались девайсы, то спрячем ActivityIndecator
                    UnvisibleActivityIndicator();
                }
                else
                {
                    // Если не осталость девайсов, то отобразим ActivityIndecator
                    VisibleActivityIndicator();
                }
            }           
        }

        /// <summary>
        /// Same pattern as SetDeviceAllList, bound to deviceReceiverList.
        /// </summary>
        private void SetDeviceReceiverList(bool force)
        {
            if ((_currentTypeDevicesList != TypeDevicesList.DeviceReceiver) || force)
            {
                ChangeListBinding(nameof(deviceReceiverList));
                _currentTypeDevicesList = TypeDevicesList.DeviceReceiver;

                // обработаем отображение индикаторов по текущему типу видежей
                if (deviceReceiverList.Count > 0)
                {
                    // Если остались девайсы, то спрячем ActivityIndecator
                    UnvisibleActivityIndicator();
                }
                else
                {
                    // Если не осталость девайсов, то отобразим ActivityIndecator
                    VisibleActivityIndicator();
                }
            }           
        }

        /// <summary>
        /// Same pattern as SetDeviceAllList, bound to deviceMarkerList.
        /// </summary>
        private void SetDeviceMarkerList(bool force)
        {
            if ((_currentTypeDevicesList != TypeDevicesList.DeviceMarker) || force)
            {
                ChangeListBinding(nameof(deviceMarkerList));
                _currentTypeDevicesList = TypeDevicesList.DeviceMarker;

                // обработаем отображение индикаторов по текущему типу видежей
                if (deviceMarkerList.Count > 0)
                {
                    // Если остались девайсы, то спрячем ActivityIndecator
                    UnvisibleActivityIndicator();
                }
                else
                {
                    // Если не осталость девайсов, то отобразим ActivityIndecator
                    VisibleActivityIndicator();
                }
            }               
        }

        /// <summary>
        /// Removes the old ItemsSource binding, then binds by property name against the current
        /// BindingContext. The name must match a property exactly, which is why callers use nameof.
        /// </summary>
        private void ChangeListBinding(string bindingName)
        {
            listView.RemoveBinding(ListView.ItemsSourceProperty);
            listView.SetBinding(ListView.ItemsSourceProperty, new Binding(bindingName));
        }

        /// <summary>
        /// Dispatches to the matching Set*List method; a value outside the five listed cases
        /// changes nothing.
        /// </summary>
        private void SetBindingFromList(TypeDevicesList typeDevicesList, bool force)
        {
            switch (typeDevicesList)
            {
                case TypeDevicesList.DeviceAll:
                    SetDeviceAllList(force); break;
                case TypeDevicesList.DeviceLls:
                    SetDeviceLlsList(force); break;
                case TypeDevicesList.DeviceAngle:
                    SetDeviceAngleList(force); break;
                case TypeDevicesList.DeviceMarker:
                    SetDeviceMarkerList(force); break;
                case TypeDevicesList.DeviceReceiver:
                    SetDeviceReceiverList(force); break;
            }
        }

        #endregion

        #region

        /// <summary>
        /// Falls back to deviceAllList for DeviceAll and for any value not listed.
        /// </summary>
        private ObservableCollection<BaseDeviceBle> GetCurrentObservableCollection(TypeDevicesList typeDevicesList)
        {
            switch (typeDevicesList)
            {
                case TypeDevicesList.DeviceLls: return deviceLlsList;
                case TypeDevicesList.DeviceAngle: return deviceAngleList;
                case TypeDevicesList.DeviceMarker: return deviceMarkerList;
                case TypeDevicesList.DeviceReceiver: return deviceReceiverList;
            }

            return deviceAllList;
        }

        #endregion

        #region ROUTER

        /// <summary>
        /// Clearing BindingContext first means the named binding no longer resolves. ItemsSource
        /// then takes a ToList copy, which doesn't raise change events, so updates made during the
        /// fling are not shown.
        /// </summary>
        private void UnbindingDevicesList()
        {
            System.Diagnostics.Trace.WriteLine("UnbindingDevicesList");
            listView.BindingContext = null;
            listView.ItemsSource = GetCurrentObservableCollection(_currentTypeDevicesList).ToList();
        }

        /// <summary>
        /// The forced rebind recreates the named binding, and restoring BindingContext points it at
        /// the live collection again, so changes made during the fling appear now.
        /// </summary>
        private void BindingDevicesList()
        {
            System.Diagnostics.Trace.WriteLine("BindingDevicesList");
            SetBindingFromList(_currentTypeDevicesList, true);

            listView.BindingContext = this;
        }

        #endregion

       #region ROUTER    

        /// <summary>
        /// Clears the pending name before navigating so later list changes don't open the device
        /// again. The page is initialised with the device before it is pushed, and storing it in
        /// _childPage makes the tap, NFC and search paths skip while it is non-null.
        /// </summary>
        private void CallItemBleDevicesPage(BaseDeviceBle deviceBle)
        {
            _selectNameLLS = string.Empty;

            ItemBleDevicesPage childPage = new ItemBleDevicesPage();
            childPage.Init(deviceBle);

            _childPage = childPage;
            NavigationPushAsync(childPage);
        }
    }

    #endregion
}
