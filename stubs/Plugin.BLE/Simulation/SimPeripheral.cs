// Stand-in for Plugin.BLE (package): a simulated peripheral (advertisement and GATT model) as the app's IDevice sees it.
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Simulation
{
    public class SimPeripheral(Guid id, string name) : IDevice
    {
        readonly List<SimService> _services = new();
        IReadOnlyList<AdvertisementRecord> _advertised = Array.Empty<AdvertisementRecord>();

        public Guid Id { get; } = id;
        public string Name { get; set; } = name;
        public int Rssi { get; set; } = -60;
        public bool IsConnectable { get; set; } = true;

        /// <summary>What the peripheral advertises from its next advertisement on; the app sees the records of the last one.</summary>
        public IReadOnlyList<AdvertisementRecord> AdvertisementRecords { get; set; } = Array.Empty<AdvertisementRecord>();

        IReadOnlyList<AdvertisementRecord> IDevice.AdvertisementRecords => _advertised;

        public DeviceState State => Link != null ? DeviceState.Connected : DeviceState.Disconnected;

        /// <summary>Raised on a pool thread when the app connects, before its connect call returns.</summary>
        public event Action Connected;

        /// <summary>Raised on a pool thread when the link ends (app disconnect, out of range, Bluetooth off).</summary>
        public event Action Disconnected;

        internal SimAdapter Link { get; set; }

        public IReadOnlyList<SimService> Services { get { lock (_services) return _services.ToArray(); } }

        public SimService AddService(Guid id)
        {
            var service = new SimService(this, id);
            lock (_services)
                _services.Add(service);
            return service;
        }

        public Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            EnsureConnected();
            return Task.FromResult<IService>(Services.FirstOrDefault(s => s.Id == id));
        }

        public Task<bool> UpdateRssiAsync() => Task.FromResult(Link != null);

        public override string ToString() => Name;

        internal void EnsureConnected()
        {
            if (Link == null)
                throw new InvalidOperationException($"{Name} is not connected");
        }

        /// <summary>Raised before each advertisement, so the peripheral can change what it sends in turn.</summary>
        public event Action Advertising;

        internal void Advertise()
        {
            Advertising?.Invoke();
            _advertised = AdvertisementRecords;
        }

        /// <summary>Whether the last advertisement carries service data of this 16-bit Bluetooth base UUID.</summary>
        internal bool AdvertisesService(Guid uuid)
        {
            var text = uuid.ToString();
            if (!text.EndsWith("-0000-1000-8000-00805f9b34fb") || !text.StartsWith("0000"))
                return false;
            int shortUuid = Convert.ToInt32(text.Substring(4, 4), 16);
            return _advertised.Any(r => r.Type == AdvertisementRecordType.ServiceData && r.Data is { Length: >= 2 } &&
                (r.Data[0] | (r.Data[1] << 8)) == shortUuid);
        }

        internal void RaiseConnected() => Connected?.Invoke();

        internal void RaiseDisconnected()
        {
            foreach (var service in Services)
                foreach (var characteristic in service.Characteristics)
                    characteristic.StopUpdates();
            Disconnected?.Invoke();
        }
    }

    public class SimService : IService
    {
        readonly List<SimCharacteristic> _characteristics = new();

        internal SimService(SimPeripheral peripheral, Guid id)
        {
            Peripheral = peripheral;
            Id = id;
        }

        public Guid Id { get; }

        public SimPeripheral Peripheral { get; }

        public IReadOnlyList<SimCharacteristic> Characteristics { get { lock (_characteristics) return _characteristics.ToArray(); } }

        public SimCharacteristic AddCharacteristic(Guid id, bool canWrite, bool canUpdate)
        {
            var characteristic = new SimCharacteristic(Peripheral, id, canWrite, canUpdate);
            lock (_characteristics)
                _characteristics.Add(characteristic);
            return characteristic;
        }

        public Task<ICharacteristic> GetCharacteristicAsync(Guid id, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            Peripheral.EnsureConnected();
            return Task.FromResult<ICharacteristic>(Characteristics.FirstOrDefault(c => c.Id == id));
        }
    }

    public class SimCharacteristic : ICharacteristic
    {
        readonly SimPeripheral _peripheral;
        volatile bool _updating;

        internal SimCharacteristic(SimPeripheral peripheral, Guid id, bool canWrite, bool canUpdate)
        {
            _peripheral = peripheral;
            Id = id;
            CanWrite = canWrite;
            CanUpdate = canUpdate;
        }

        public Guid Id { get; }
        public bool CanWrite { get; }
        public bool CanUpdate { get; }
        public byte[] Value { get; private set; } = Array.Empty<byte>();

        /// <summary>True once the app has started updates on this connection.</summary>
        public bool IsUpdating => _updating;

        /// <summary>For the app: raised (on the radio's callback thread, in order) for each notification.</summary>
        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        /// <summary>For the peripheral: a copy of each value the app writes, raised on a pool thread before the write completes.</summary>
        public event Action<byte[]> Written;

        public Task StartUpdatesAsync(CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (!CanUpdate)
                throw new InvalidOperationException("Characteristic does not support updates");
            _peripheral.EnsureConnected();
            _updating = true;
            return Task.CompletedTask;
        }

        public Task<int> WriteAsync(byte[] data, CancellationToken cancellationToken = default)
        {
            var copy = (byte[])data.Clone();
            return Task.Run(() =>
            {
                if (!CanWrite)
                    throw new InvalidOperationException("Characteristic does not support write");
                _peripheral.EnsureConnected();
                Value = copy;
                Written?.Invoke(copy);
                return 0;
            }, cancellationToken);
        }

        /// <summary>Sends a value from the peripheral: the app gets ValueUpdated if it started updates, else the value is only stored.</summary>
        public void Notify(byte[] data)
        {
            var copy = (byte[])data.Clone();
            var link = _peripheral.Link;
            if (!_updating || link == null)
            {
                Value = copy;
                return;
            }
            link.Ble.Callbacks.Post(() =>
            {
                if (!_updating)
                    return;
                Value = copy;
                ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
            });
        }

        internal void StopUpdates() => _updating = false;
    }
}
