// Stand-in for Plugin.BLE (package): the phone's Bluetooth LE and its adapter, over the simulated radio range.
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;

namespace Plugin.BLE.Simulation
{
    sealed class SimBluetoothLE : IBluetoothLE
    {
        internal readonly CallbackQueue Callbacks = new();

        public SimBluetoothLE()
        {
            Adapter = new SimAdapter(this);
        }

        public event EventHandler<BluetoothStateChangedArgs> StateChanged;

        /// <summary>
        /// This stub always gives true, while Plugin.BLE gives false on a phone without Bluetooth
        /// LE.
        /// </summary>
        public bool IsAvailable => true;

        public BluetoothState State => Radio.BluetoothOn ? BluetoothState.On : BluetoothState.Off;

        public SimAdapter Adapter { get; }

        IAdapter IBluetoothLE.Adapter => Adapter;

        // Android delivers Bluetooth's state broadcast on the main thread.
        internal void RaiseStateChanged(BluetoothState oldState, BluetoothState newState)
        {
            void Raise() => StateChanged?.Invoke(this, new BluetoothStateChangedArgs(oldState, newState));
            var dispatcher = Microsoft.Maui.Controls.Application.Current?.Dispatcher;
            if (dispatcher != null)
                dispatcher.Dispatch(Raise);
            else
                Callbacks.Post(Raise);
        }
    }

    sealed class SimAdapter(SimBluetoothLE ble) : IAdapter
    {
        /// <summary>Time between two advertisements of a peripheral.</summary>
        internal static readonly TimeSpan AdvertisingInterval = TimeSpan.FromMilliseconds(500);

        readonly List<SimPeripheral> _discovered = new();
        readonly List<SimPeripheral> _connected = new();
        CancellationTokenSource _scan;

        public event EventHandler ScanTimeoutElapsed;
        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceEventArgs> DeviceAdvertised;

        public bool IsScanning { get { lock (Radio.Sync) return _scan != null; } }

        /// <summary>
        /// Nothing in this stub reads ScanMode, while Plugin.BLE hands it to Android's scanner
        /// settings.
        /// </summary>
        public ScanMode ScanMode { get; set; } = ScanMode.LowPower;

        public int ScanTimeout { get; set; } = 10000;

        public IReadOnlyList<IDevice> ConnectedDevices { get { lock (Radio.Sync) return _connected.ToArray(); } }

        public IReadOnlyList<IDevice> DiscoveredDevices { get { lock (Radio.Sync) return _discovered.ToArray(); } }

        /// <summary>Completes when the scan ends: after ScanTimeout (raising ScanTimeoutElapsed) or on cancellation. A call while scanning does nothing.</summary>
        public Task StartScanningForDevicesAsync(Guid[] serviceUuids, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default)
        {
            CancellationTokenSource scan;
            lock (Radio.Sync)
            {
                if (_scan != null)
                    return Task.CompletedTask;
                _scan = scan = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                _discovered.Clear();
            }
            // This stub drops allowDuplicatesKey. Each advertising round raises DeviceAdvertised
            // for every matching peripheral in range.
            return Task.Run(() => ScanAsync(scan, serviceUuids, deviceFilter));
        }

        async Task ScanAsync(CancellationTokenSource scan, Guid[] serviceUuids, Func<IDevice, bool> deviceFilter)
        {
            bool timedOut = false;
            try
            {
                var deadline = Task.Delay(ScanTimeout, scan.Token);
                while (true)
                {
                    scan.Token.ThrowIfCancellationRequested();
                    foreach (var peripheral in Radio.InRange)
                        Ble.Callbacks.Post(() => Advertise(scan, peripheral, serviceUuids, deviceFilter));
                    var tick = Task.Delay(AdvertisingInterval, scan.Token);
                    if (await Task.WhenAny(tick, deadline).ConfigureAwait(false) == deadline)
                    {
                        await deadline.ConfigureAwait(false);
                        timedOut = true;
                        break;
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            lock (Radio.Sync)
            {
                if (_scan == scan)
                    _scan = null;
            }
            scan.Dispose();
            if (timedOut)
                Ble.Callbacks.Post(() => ScanTimeoutElapsed?.Invoke(this, System.EventArgs.Empty));
        }

        internal SimBluetoothLE Ble => ble;

        void Advertise(CancellationTokenSource scan, SimPeripheral peripheral, Guid[] serviceUuids, Func<IDevice, bool> deviceFilter)
        {
            bool isNew;
            lock (Radio.Sync)
            {
                if (_scan != scan || !Radio.IsReachable(peripheral))
                    return;
            }
            peripheral.Advertise();
            if (serviceUuids is { Length: > 0 } && !serviceUuids.Any(peripheral.AdvertisesService))
                return;
            if (deviceFilter != null && !deviceFilter(peripheral))
                return;
            lock (Radio.Sync)
            {
                isNew = !_discovered.Contains(peripheral);
                if (isNew)
                    _discovered.Add(peripheral);
            }
            if (isNew)
                DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = peripheral });
            DeviceAdvertised?.Invoke(this, new DeviceEventArgs { Device = peripheral });
        }

        internal void StopScan()
        {
            lock (Radio.Sync)
                _scan?.Cancel();
        }

        /// <summary>
        /// This stub ignores the connect parameters, and the token only stops the task before it
        /// starts. Plugin.BLE uses autoConnect and can cancel a connection attempt while it runs.
        /// </summary>
        public Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default) =>
            Task.Run(() => Connect((SimPeripheral)device), cancellationToken);

        public Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default) =>
            Task.Run(() =>
            {
                var peripheral = Radio.InRange.FirstOrDefault(p => p.Id == deviceGuid)
                    ?? throw new DeviceConnectionException(deviceGuid, string.Empty, "Device not in range");
                Connect(peripheral);
                return (IDevice)peripheral;
            }, cancellationToken);

        public Task DisconnectDeviceAsync(IDevice device) => Task.Run(() => Disconnect((SimPeripheral)device));

        void Connect(SimPeripheral peripheral)
        {
            lock (Radio.Sync)
            {
                if (!Radio.IsReachable(peripheral))
                    throw new DeviceConnectionException(peripheral.Id, peripheral.Name, "Device not reachable");
                if (_connected.Contains(peripheral))
                    return;
                _connected.Add(peripheral);
                peripheral.Link = this;
            }
            peripheral.RaiseConnected();
        }

        internal void Disconnect(SimPeripheral peripheral)
        {
            lock (Radio.Sync)
            {
                if (!_connected.Remove(peripheral))
                    return;
                peripheral.Link = null;
            }
            peripheral.RaiseDisconnected();
        }

        internal void DisconnectAll()
        {
            foreach (SimPeripheral peripheral in ConnectedDevices)
                Disconnect(peripheral);
        }
    }
}
