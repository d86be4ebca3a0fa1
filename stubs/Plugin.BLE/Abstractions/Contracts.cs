// Stand-in for Plugin.BLE (package): the contracts the app calls; the only implementation is the in-process radio in Simulation/.
namespace Plugin.BLE.Abstractions.Contracts
{
    /// <summary>
    /// Plugin.BLE also has Unavailable, Unauthorized, TurningOn and TurningOff. This stub's State
    /// only ever gives On or Off, and it never reports Unknown.
    /// </summary>
    public enum BluetoothState
    {
        Unknown,
        On,
        Off
    }

    public enum ScanMode
    {
        Passive,
        LowPower,
        Balanced,
        LowLatency
    }

    public interface IBluetoothLE
    {
        event EventHandler<Plugin.BLE.Abstractions.EventArgs.BluetoothStateChangedArgs> StateChanged;
        bool IsAvailable { get; }
        BluetoothState State { get; }
        IAdapter Adapter { get; }
    }

    public interface IAdapter
    {
        event EventHandler ScanTimeoutElapsed;
        event EventHandler<Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs> DeviceDiscovered;
        event EventHandler<Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs> DeviceAdvertised;
        bool IsScanning { get; }
        ScanMode ScanMode { get; set; }
        /// <summary>Milliseconds a scan runs before ScanTimeoutElapsed.</summary>
        int ScanTimeout { get; set; }
        IReadOnlyList<IDevice> ConnectedDevices { get; }
        IReadOnlyList<IDevice> DiscoveredDevices { get; }
        Task StartScanningForDevicesAsync(Guid[] serviceUuids, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default);
        Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default);
        Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default);
        Task DisconnectDeviceAsync(IDevice device);
    }

    public interface IDevice
    {
        Guid Id { get; }
        string Name { get; }
        int Rssi { get; }
        /// <summary>Whether the last advertisement accepts connections.</summary>
        bool IsConnectable { get; }
        DeviceState State { get; }
        IReadOnlyList<AdvertisementRecord> AdvertisementRecords { get; }
        Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default);
        /// <summary>Reads the signal strength into Rssi; false when not connected.</summary>
        Task<bool> UpdateRssiAsync();
    }

    public interface IService
    {
        Guid Id { get; }
        Task<ICharacteristic> GetCharacteristicAsync(Guid id, CancellationToken cancellationToken = default);
    }

    public interface ICharacteristic
    {
        event EventHandler<Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs> ValueUpdated;
        Guid Id { get; }
        byte[] Value { get; }
        bool CanWrite { get; }
        bool CanUpdate { get; }
        Task StartUpdatesAsync(CancellationToken cancellationToken = default);
        /// <summary>Returns 0 when the peripheral took the value.</summary>
        Task<int> WriteAsync(byte[] data, CancellationToken cancellationToken = default);
    }
}
