/*
 * Keeps a live, UI-bound list of nearby BLE devices and manages connections to them. The
 * constructor builds PIN encoders, hooks Bluetooth state changes and hands InitAdapter plus
 * background callbacks to the platform core; InitAdapter then subscribes adapter events and starts
 * scanning. Adapter and background events are queued on the UI scheduler under the current
 * cancellation token, and run only while EnableScanEvent allows. Discovery parses advertisements
 * with the PIN map and merges results into deviceList in first-seen order; each scan timeout
 * prunes stale entries and rescans. Connections live in listBluetoothConnectHandler, one handler
 * per device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.Controls;
using JalroLio.Devices;
using JalroLio.Events;
using JalroLio.Platforms;
using JalroLio.ReadAdvertisement;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using PrineraConsts;

namespace JalroLio
{
    class BluetoothHandler
    {
        /// <summary>
        /// Exposes the same collection instance passed to the constructor, so callers see every
        /// insert, replace and removal this class makes.
        /// </summary>
        internal ObservableCollection<BaseDeviceBle> AllDeviceList { get { return deviceList; } }

        /// <summary>
        /// Receives (flag, message) pairs; the constructor reports "ble no available" with false,
        /// and the same callback goes to the platform core and every connect handler.
        /// </summary>
        private Action<bool, string> _logErrorEvent;

        /// <summary>
        /// Invoked with the Bluetooth state once at construction and again on each state change,
        /// after deviceList has been cleared.
        /// </summary>
        private InitListForm _initListForm;
        /// <summary>
        /// When true, scan events are processed and the list is kept even while connections exist;
        /// when false, the first connection cancels queued scan work and DisconnectAllDevices
        /// clears the list.
        /// </summary>
        private bool _isScanWhenConnected = true;

        private ObservableCollection<BaseDeviceBle> deviceList;
        private IAdapter adapter;

        /// <summary>
        /// Maps a device name to the encoder built from its four-byte PIN; passed to advertisement
        /// parsing so records of PIN-protected devices can be read.
        /// </summary>
        private Dictionary<string, GOSTAlgorithm> dNamePin = new Dictionary<string, GOSTAlgorithm>();
        /// <summary>
        /// One connect handler per connected device; its count decides whether scan events are
        /// processed (see EnableScanEvent).
        /// </summary>
        private List<BluetoothConnectHandler> listBluetoothConnectHandler = new List<BluetoothConnectHandler>();
        /// <summary>
        /// Scan filter: drops devices with no name and passes the lower-cased name to the
        /// configured name check.
        /// </summary>
        private Func<IDevice, bool> deviceFilter = (itemDevice) => !string.IsNullOrEmpty(itemDevice.Name) && PRINERAConfigConst.DeviceFilterName(itemDevice.Name.ToLower());
        /// <summary>
        /// Records each device in the order it was first seen; entries are never removed here, so a
        /// device that drops out and reappears keeps its original place.
        /// </summary>
        private List<BaseDeviceBle> listOrderDeviceLls = new List<BaseDeviceBle>();
        /// <summary>
        /// Captured when the handler is constructed, so construction must happen on a thread with a
        /// synchronization context, otherwise FromCurrentSynchronizationContext throws.
        /// </summary>
        private TaskScheduler uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();

        /// <summary>
        /// Reused buffer for stale devices found during one timeout pass; cleared at the start of
        /// each pass.
        /// </summary>
        private List<BaseDeviceBle> deleteDeviceList = new List<BaseDeviceBle>();

        /// <summary>
        /// Scan duration in milliseconds, applied to the adapter before every scan start.
        /// </summary>
        private int _adapterScanTimeout = 10000;
        /// <summary>
        /// Token for queued scan-event tasks; cancelling it stops tasks that have not yet started,
        /// and DisconnectAllDevices swaps in a fresh source so later events run again.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        private ManagerHandlerEvent managerHandlerEvent = new ManagerHandlerEvent();

        /// <summary>
        /// Service filter used only for iOS scans.
        /// </summary>
        private Guid[] serviceUuids = new Guid[] { new Guid(BluetoothService.BLE_DEVICE_UUID), new Guid(BluetoothService.BLE_MARKER_DEVICE_UUID) };

        /// <summary>
        /// The PIN map is filled before the platform core is initialised, so advertisements parsed
        /// once scanning starts can already use it.
        /// </summary>
        internal BluetoothHandler(ObservableCollection<BaseDeviceBle> deviceList, InitListForm initListForm,
            AllIndividualSensorSettings allIndividualSensorSettings,
            ParamAlertDialogLocation paramAlertDialogLocation, bool backgroundMode, Action<bool, string> logErrorEvent)
        {
            this.deviceList = deviceList;
            _initListForm = initListForm;
            _logErrorEvent = logErrorEvent;
            if (allIndividualSensorSettings != null)
            {
                // Only names whose PIN is exactly four characters and four UTF-8 bytes get an
                // encoder; "1234" qualifies, while "12" or a PIN with a multi-byte character is
                // skipped. Dictionary.Add throws if a name appears twice.
                List<string> keys = allIndividualSensorSettings.keyDictionarys;
                for (int i = 0; i < keys.Count; i++)
                {
                    string name = keys[i];
                    string pin = allIndividualSensorSettings.Get(name).pin;
                    byte[] pinArray = null;
                    if (!string.IsNullOrEmpty(pin) && pin.Length == 4)
                    {
                        pinArray = Encoding.UTF8.GetBytes(pin);
                    }
                    if (pinArray != null && pinArray.Length == 4)
                    {
                        // The four PIN bytes become the first 32-bit word of the eight-word key,
                        // read in the machine's byte order by BitConverter.
                        var pinInt32 = BitConverter.ToUInt32(pinArray, 0);
                        uint[] key = { pinInt32, 0x0000_0000, 0x0000_0000, 0x0000_0000, 0x0000_0000, 0x0000_0000, 0x0000_0000, 0x0000_0000 };
                        dNamePin.Add(name, new GOSTAlgorithm(BluetoothService.ivPin, key));
                    }
                }
            }
            var ble = CrossBluetoothLE.Current;
            // Subscribed before platform initialisation, so a state change during it still clears
            // the list and updates the form.
            ble.StateChanged += Ble_StateChanged;
            if (!ble.IsAvailable)
            {
                _logErrorEvent?.Invoke(false, "ble no available");
            }
            // The platform core receives InitAdapter as its start-scan action, plus the background
            // timeout and discovery callbacks.
            CrossBluetoothPrinera.InitBleCore(InitAdapter,
                BackgroundScanTimeoutElapsed, BackgroundDeviceDiscovered, paramAlertDialogLocation, backgroundMode, logErrorEvent);
            _initListForm?.Invoke(ble.State);
        }

        /// <summary>
        /// Returns true only if at least one connect handler existed. Handlers are disposed and
        /// dropped, the token source is replaced so queued scan events run again, every device the
        /// adapter still reports as connected is asked to disconnect, and scanning restarts if it
        /// had stopped.
        /// </summary>
        internal bool DisconnectAllDevices()
        {
            bool status = false;
            if (listBluetoothConnectHandler.Count > 0)
            {
                status = true;
                if (!_isScanWhenConnected)
                {
                    // Cleared only in the mode where scan events were suspended during connection,
                    // since the list would then hold a stale snapshot.
                    deviceList.Clear();
                }
                for (int i = 0; i < listBluetoothConnectHandler.Count; i++)
                {
                    listBluetoothConnectHandler[i].Dispose();
                }
                listBluetoothConnectHandler.Clear();
                cancellationTokenSource = new CancellationTokenSource();
            }
            if (adapter != null)
            {
                IReadOnlyList<IDevice>? devices = adapter.ConnectedDevices;
                if (devices != null)
                {
                    for (int i = 0; i < devices.Count; i++)
                    {
                        // Not awaited; the result and any failure of the disconnect are not
                        // observed here.
                        _ = adapter.DisconnectDeviceAsync(devices[i]);
                    }
                }
                if (!adapter.IsScanning)
                {
                    StartScanningForDevices();
                }
            }
            return status;
        }

        /// <summary>
        /// Replaces or adds the encoder for the name, then checks the first listed device with that
        /// name. pin must hold at least four bytes, since BitConverter reads four from index 0;
        /// BluetoothService.SetPin supplies exactly four. Returns true only when that device
        /// accepts the PIN and re-reading its advertisement yields a new object, which replaces the
        /// old one in place; the encoder stays stored even when false is returned.
        /// </summary>
        internal bool SetPin(string name, byte[] pin)
        {
            var pinInt32 = BitConverter.ToUInt32(pin, 0);
            uint[] key = { pinInt32, 0x0000_0000, 0x0000_0000, 0x0000_0000, 0x0000_0000, 0x0000_0000, 0x0000_0000, 0x0000_0000 };
            GOSTAlgorithm encoder = new GOSTAlgorithm(BluetoothService.ivPin, key);
            if (dNamePin.ContainsKey(name))
            {
                dNamePin[name] = encoder;
            }
            else
            {
                dNamePin.Add(name, encoder);//добавить в словарь
            }

            for (int i = 0; i < deviceList.Count; i++)
            {
                BaseDeviceBle baseDeviceBle = deviceList[i];
                if (baseDeviceBle.NameLLS == name)
                {
                    if (!baseDeviceBle.IsValidPin(pin))
                    {
                        // Only the first matching device is checked; a rejected PIN or failed
                        // re-read ends the search with false.
                        break;
                    }
                    BaseDeviceBle deviceBle = baseDeviceBle.EditAdvertisementPin(dNamePin);
                    if (deviceBle == null)
                    {
                        break;
                    }
                    // Listeners are notified before the list slot is replaced.
                    managerHandlerEvent.CallUpdateCurrentListForm(deviceBle);
                    deviceList[i] = deviceBle;
                    return true;
                }
            }
            return false;
        }

        internal ManagerHandlerEvent GetManagerHandlerEvent()
        {
            return managerHandlerEvent;
        }

        /// <summary>
        /// Adds a connect handler unless one already holds this device, so repeated calls for the
        /// same device add nothing. Connection work and reporting through updateFormConnect belong
        /// to BluetoothConnectHandler.
        /// </summary>
        internal void ConnectToDevice(BaseDeviceBle deviceBle, Action<bool, DeviceBaseParam> updateFormConnect)
        {
            // On the first connection in the mode that suspends scanning, pending scan-event tasks
            // are cancelled before the handler count becomes non-zero.
            if (listBluetoothConnectHandler.Count == 0 && !_isScanWhenConnected)
            {
                cancellationTokenSource.Cancel();
            }

            if (!IsContain(deviceBle))
            {
                BluetoothConnectHandler deviceConnectHandler = new BluetoothConnectHandler(adapter, deviceBle, updateFormConnect, _logErrorEvent, BluetoothService.IsDebugModeSensor);
                listBluetoothConnectHandler.Add(deviceConnectHandler);
            }
        }

        /// <summary>
        /// This and the two methods below do nothing when the device has no connect handler.
        /// </summary>
        internal void WriteParam(BaseDeviceBle deviceBle, DeviceBaseParam dlpWriteParam)
        {
            GetBluetoothConnectHandler(deviceBle)?.WriteParam(dlpWriteParam);
        }

        internal void ReadConfig(BaseDeviceBle deviceBle)
        {
            GetBluetoothConnectHandler(deviceBle)?.ReadConfig();
        }

        internal void SetAutoCalibration(BaseDeviceBle deviceBle, bool isSet)
        {
            GetBluetoothConnectHandler(deviceBle)?.SetAutoCalibration(isSet);
        }

        /// <summary>
        /// The Get…ConnectHandler methods below share one pattern: find the device's handler and
        /// return its feature interface, or null when the device has no handler here.
        /// </summary>
        internal InterfacesConnectHandler.IAutoCalibrationConnectHandler GetAutoCalibrationConnectHandler(BaseDeviceBle deviceBle)
        {
            BluetoothConnectHandler bluetoothConnectHandler = GetBluetoothConnectHandler(deviceBle);
            if (bluetoothConnectHandler == null)
            {
                return null;
            }
            return bluetoothConnectHandler.GetAutoCalibrationConnectHandler();
        }

        internal InterfacesConnectHandler.IToolsDeviceConnectHandler GetToolsDeviceConnectHandler(BaseDeviceBle deviceBle)
        {
            BluetoothConnectHandler bluetoothConnectHandler = GetBluetoothConnectHandler(deviceBle);
            if (bluetoothConnectHandler == null)
            {
                return null;
            }
            return bluetoothConnectHandler.GetToolsDeviceConnectHandler();
        }
        
        internal InterfacesConnectHandler.IResetPasswordConnectHandler GetResetPasswordConnectHandler(BaseDeviceBle deviceBle)
        {
            BluetoothConnectHandler bluetoothConnectHandler = GetBluetoothConnectHandler(deviceBle);
            if (bluetoothConnectHandler == null)
            {
                return null;
            }
            return bluetoothConnectHandler.GetResetPasswordConnectHandler();
        }

        internal InterfacesConnectHandler.IUpdateFwConnectHandler GetUpdateFwConnectHandler(BaseDeviceBle deviceBle)
        {
            BluetoothConnectHandler bluetoothConnectHandler = GetBluetoothConnectHandler(deviceBle);
            if (bluetoothConnectHandler == null)
            {
                return null;
            }
            return bluetoothConnectHandler.GetUpdateFwConnectHandler();
        }

        internal InterfacesConnectHandler.IReceiverTablesConnectHandler GetReceiverTablesLswlConnectHandler(BaseDeviceBle deviceBle)
        {
            BluetoothConnectHandler bluetoothConnectHandler = GetBluetoothConnectHandler(deviceBle);
            if (bluetoothConnectHandler == null)
            {
                return null;
            }
            return bluetoothConnectHandler.GetReceiverTablesLswlConnectHandler();
        }

        internal InterfacesConnectHandler.IReceiverTablesConnectHandler GetReceiverTablesAmwlConnectHandler(BaseDeviceBle deviceBle)
        {
            BluetoothConnectHandler bluetoothConnectHandler = GetBluetoothConnectHandler(deviceBle);
            if (bluetoothConnectHandler == null)
            {
                return null;
            }
            return bluetoothConnectHandler.GetReceiverTablesAmwlConnectHandler();
        }

        internal InterfacesConnectHandler.IReceiverTablesConnectHandler GetReceiverTablesMkwlConnectHandler(BaseDeviceBle deviceBle)
        {
            BluetoothConnectHandler bluetoothConnectHandler = GetBluetoothConnectHandler(deviceBle);
            if (bluetoothConnectHandler == null)
            {
                return null;
            }
            return bluetoothConnectHandler.GetReceiverTablesMkwlConnectHandler();
        }

        internal InterfacesConnectHandler.IReceiverTablesAllConnectHandler GetReceiverTablesAllConnectHandler(BaseDeviceBle deviceBle)
        {
            BluetoothConnectHandler bluetoothConnectHandler = GetBluetoothConnectHandler(deviceBle);
            if (bluetoothConnectHandler == null)
            {
                return null;
            }
            return bluetoothConnectHandler.GetReceiverTablesAllConnectHandler();
        }

        internal InterfacesConnectHandler.ITareTableConnectHandler GetTareTableConnectHandler(BaseDeviceBle deviceBle)
        {
            BluetoothConnectHandler bluetoothConnectHandler = GetBluetoothConnectHandler(deviceBle);
            if (bluetoothConnectHandler == null)
            {
                return null;
            }
            return bluetoothConnectHandler.GetTareTableConnectHandler();
        }

        internal InterfacesConnectHandler.ILogsDeviceConnectHandler GetLogsDeviceConnectHandler(BaseDeviceBle deviceBle)
        {
            BluetoothConnectHandler bluetoothConnectHandler = GetBluetoothConnectHandler(deviceBle);
            if (bluetoothConnectHandler == null)
            {
                return null;
            }
            return bluetoothConnectHandler.GetLogsDeviceConnectHandler();
        }

        internal ManagerConnectEvent GetManagerConnectEvent(BaseDeviceBle deviceBle)
        {
            BluetoothConnectHandler bluetoothConnectHandler = GetBluetoothConnectHandler(deviceBle);
            if (bluetoothConnectHandler == null)
            {
                return null;
            }
            return bluetoothConnectHandler.GetManagerConnectEvent();
        }

        /// <summary>
        /// Called by the platform core. Android scans use low-latency mode. Events are subscribed
        /// before the first scan so no result is missed; a second call would subscribe them twice.
        /// </summary>
        private void InitAdapter()
        {
            adapter = CrossBluetoothLE.Current.Adapter;
            if (Device.RuntimePlatform == Device.Android)
            {
                adapter.ScanMode = ScanMode.LowLatency;
            }
            adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;
            adapter.DeviceDiscovered += Adapter_DeviceDiscovered;
            adapter.DeviceAdvertised += Adapter_DeviceAdvertised;
            StartScanningForDevices();
        }

        private void Ble_StateChanged(object sender, BluetoothStateChangedArgs e)
        {
            // A state change invalidates every entry, so the list is emptied before the form is
            // told the new state.
            deviceList.Clear();
            _initListForm?.Invoke(e.NewState);
        }

        private void Adapter_DeviceDiscovered(object sender, DeviceEventArgs e)
        {
            // Work is queued on the UI scheduler because deviceList is bound to the UI. The token
            // is read when the event fires, so a later cancellation stops tasks that are still
            // waiting.
            _ = Task.Factory.StartNew(() =>
            {
                if (EnableScanEvent())
                {
                    // Only discovery, not re-advertisement, passes the device id to the platform
                    // layer.
                    CrossBluetoothPrinera.SetDeviceAddressAndroid(e.Device.Id);
                    DeviceDiscovered(e.Device, false);
                }
            }, cancellationTokenSource.Token, TaskCreationOptions.None, uiTaskScheduler);
        }

        private void Adapter_DeviceAdvertised(object sender, DeviceEventArgs e)
        {
            _ = Task.Factory.StartNew(() =>
            {
                if (EnableScanEvent())
                {
                    // Advertisements compare records, so an unchanged advertisement only refreshes
                    // the existing entry's timer instead of replacing it.
                    DeviceDiscovered(e.Device, true);
                }
            }, cancellationTokenSource.Token, TaskCreationOptions.None, uiTaskScheduler);
        }

        /// <summary>
        /// Devices whose advertisement yields no reader are ignored. Matching uses the device
        /// type's equality through IndexOf, so a fresh object can stand for an entry already
        /// listed.
        /// </summary>
        private void DeviceDiscovered(IDevice Device, bool checkEqualsAdvertisement)
        {
            BaseReadAdvertisement readAdvertisement = BaseReadAdvertisement.ReadAdvertisementRecords(Device, dNamePin);
            if (readAdvertisement != null)
            {
                // CallUpList is handed to the new device object so it can later move itself in
                // deviceList.
                BaseDeviceBle deviceBle = readAdvertisement.DeviceBleFromAdvertisement(CallUpList);
                deviceBle.FromParamReadAdvertisement(readAdvertisement);

                // Taken before adding, so a device seen for the first time has -1 here and is
                // appended below.
                int indexCurrentBle = listOrderDeviceLls.IndexOf(deviceBle);
                if (indexCurrentBle < 0)
                {
                    listOrderDeviceLls.Add(deviceBle);
                }

                int index = deviceList.IndexOf(deviceBle);

                if (index > -1)
                {
                    BaseDeviceBle currentDeviceBle = deviceList[index];
                    // Previous data are carried to the new object before the comparison and
                    // replacement.
                    deviceBle.AddReadAdvertisement(currentDeviceBle);//перенос предыдущих данных
                    if (!checkEqualsAdvertisement || !deviceBle.EqualsAdvertisementRecords(currentDeviceBle))
                    {
                        managerHandlerEvent.CallUpdateCurrentListForm(deviceBle);
                        deviceList[index] = deviceBle;
                    }
                    else
                    {
                        currentDeviceBle.ResetIntervalSinceDeviceFound();
                    }
                }
                else
                {
                    managerHandlerEvent.CallUpdateCurrentListForm(deviceBle);
                    // A returning device is re-inserted before the first listed device seen later
                    // than it. Example: order [A,B,C], list [A,C], B returns with index 1; at i=1
                    // C has order 2 > 1, so B goes in at 1, giving [A,B,C]. If no later device is
                    // listed, it is appended.
                    if (indexCurrentBle > -1)
                    {
                        bool stateInsert = false;
                        for (int i = 0; i < deviceList.Count; i++)
                        {
                            if (listOrderDeviceLls.IndexOf(deviceList[i]) > indexCurrentBle)
                            {
                                deviceList.Insert(i, deviceBle);
                                stateInsert = true;
                                break;
                            }
                        }
                        if (!stateInsert)
                        {
                            deviceList.Add(deviceBle);
                        }
                    }
                    else
                    {
                        deviceList.Add(deviceBle);
                    }
                }
            }
        }

        /// <summary>
        /// Background-mode counterpart of Adapter_DeviceDiscovered, queued the same way but without
        /// the Android address call.
        /// </summary>
        private void BackgroundDeviceDiscovered(IDevice Device)
        {
            _ = Task.Factory.StartNew(() =>
            {
                if (EnableScanEvent())
                {
                    DeviceDiscovered(Device, false);
                }
            }, cancellationTokenSource.Token, TaskCreationOptions.None, uiTaskScheduler);
        }

        /// <summary>
        /// When scan events are suspended, the timeout neither prunes nor restarts scanning;
        /// scanning then stays off until DisconnectAllDevices restarts it.
        /// </summary>
        private void Adapter_ScanTimeoutElapsed(object? sender, EventArgs e)
        {
            _ = Task.Factory.StartNew(() =>
            {
                if (EnableScanEvent())
                {
                    // Prunes against the adapter's devices from the scan that just ended, then
                    // starts a new one, so scanning runs in repeated timed rounds.
                    ScanTimeoutElapsed(adapter.DiscoveredDevices);
                    StartScanningForDevices();
                }
            }, cancellationTokenSource.Token, TaskCreationOptions.None, uiTaskScheduler);
        }
        
        /// <summary>
        /// A device is removed only when its found-interval check fails and it is absent from
        /// DiscoveredDevices; a null list counts as absent for all.
        /// </summary>
        private void ScanTimeoutElapsed(IReadOnlyList<IDevice> DiscoveredDevices)
        {
            // Removal waits for a second loop, since removing by index while iterating forward
            // would skip the following entry.
            deleteDeviceList.Clear();
            for (int i = 0; i < deviceList.Count; i++)
            {
                BaseDeviceBle deviceBle = deviceList[i];
                if (!deviceBle.ValidIntervalSinceDeviceFound())
                {
                    if (DiscoveredDevices == null || !DiscoveredDevices.Contains(deviceBle.Device))
                    {
                        deleteDeviceList.Add(deviceBle);
                    }
                }
            }

            for (int i = 0; i < deleteDeviceList.Count; i++)
            {
                // Remove deletes the first equal entry and returns false if none is left.
                _ = deviceList.Remove(deleteDeviceList[i]);
            }


        }

        private void BackgroundScanTimeoutElapsed(IReadOnlyList<IDevice> DiscoveredDevices)
        {
            _ = Task.Factory.StartNew(() =>
            {
                if (EnableScanEvent())
                {
                    ScanTimeoutElapsed(DiscoveredDevices);
                }
            }, cancellationTokenSource.Token, TaskCreationOptions.None, uiTaskScheduler);
        }

        /// <summary>
        /// Linear search over connect handlers; each handler decides whether it holds the device.
        /// </summary>
        private bool IsContain(BaseDeviceBle deviceBle)
        {
            for (int i = 0; i < listBluetoothConnectHandler.Count; i++)
            {
                if (listBluetoothConnectHandler[i].IsContain(deviceBle))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same search as IsContain, returning the position or -1.
        /// </summary>
        private int IndexOf(BaseDeviceBle deviceBle)
        {
            for (int i = 0; i < listBluetoothConnectHandler.Count; i++)
            {
                if (listBluetoothConnectHandler[i].IsContain(deviceBle))
                {
                    return i;
                }
            }
            return -1;
        }

        private BluetoothConnectHandler GetBluetoothConnectHandler(BaseDeviceBle deviceBle)
        {
            int indexConnectHandler = IndexOf(deviceBle);
            if (indexConnectHandler == -1)
            {
                return null;
            }
            return listBluetoothConnectHandler[indexConnectHandler];
        }

        /// <summary>
        /// Delegates the move to BaseDeviceBle.Move with the list and the first-seen order.
        /// </summary>
        private void CallUpList(BaseDeviceBle deviceBle)
        {
            BaseDeviceBle.Move(deviceList, listOrderDeviceLls, deviceBle);
        }

        /// <summary>
        /// The scan is started without awaiting. On iOS it is limited to the two service UUIDs and
        /// passes true to allow duplicate reports; other platforms scan with no service filter.
        /// </summary>
        private void StartScanningForDevices()
        {
            adapter.ScanTimeout = _adapterScanTimeout;
            if (Device.RuntimePlatform == Device.iOS)
            {
                _ = adapter.StartScanningForDevicesAsync(serviceUuids, deviceFilter, true);
            }
            else
            {
                _ = adapter.StartScanningForDevicesAsync((Guid[])null, deviceFilter);
            }

        }

        /// <summary>
        /// True when nothing is connected or when scanning continues during connections; each
        /// queued scan task checks it when it runs, not when it was queued.
        /// </summary>
        private bool EnableScanEvent()
        {
            return listBluetoothConnectHandler.Count == 0 || _isScanWhenConnected;
        }
    }
}
