// Stand-in for Plugin.BLE (package): value types, event args and exceptions of the API.
namespace Plugin.BLE.Abstractions
{
    /// <summary>
    /// Plugin.BLE also has a Limited state, which no device here can report.
    /// </summary>
    public enum DeviceState
    {
        Disconnected,
        Connecting,
        Connected
    }

    public enum ConnectionParameterSet
    {
        None
    }

    public readonly struct ConnectParameters(bool autoConnect = false, bool forceBleTransport = false, ConnectionParameterSet connectionParameterSet = ConnectionParameterSet.None)
    {
        public bool AutoConnect { get; } = autoConnect;
        public bool ForceBleTransport { get; } = forceBleTransport;
        public ConnectionParameterSet ConnectionParameterSet { get; } = connectionParameterSet;
    }

    /// <summary>
    /// Plugin.BLE defines many more record types; this stub has only service data.
    /// </summary>
    public enum AdvertisementRecordType
    {
        /// <summary>Service data with a 16-bit service UUID (little-endian) in its first two bytes.</summary>
        ServiceData = 0x16
    }

    public class AdvertisementRecord(AdvertisementRecordType type, byte[] data)
    {
        public AdvertisementRecordType Type { get; } = type;
        public byte[] Data { get; } = data;
    }
}

namespace Plugin.BLE.Abstractions.EventArgs
{
    using Plugin.BLE.Abstractions.Contracts;

    public class DeviceEventArgs : System.EventArgs
    {
        public IDevice Device { get; set; }
    }

    public class BluetoothStateChangedArgs(BluetoothState oldState, BluetoothState newState) : System.EventArgs
    {
        public BluetoothState OldState { get; } = oldState;
        public BluetoothState NewState { get; } = newState;
    }

    public class CharacteristicUpdatedEventArgs(ICharacteristic characteristic) : System.EventArgs
    {
        public ICharacteristic Characteristic { get; } = characteristic;
    }
}

namespace Plugin.BLE.Abstractions.Exceptions
{
    public class DeviceConnectionException(Guid deviceId, string deviceName, string message) : Exception(message)
    {
        public Guid DeviceId { get; } = deviceId;
        public string DeviceName { get; } = deviceName;
    }
}

// Imported by the app without using a type from it.
namespace Plugin.BLE.Abstractions.Extensions { static class NamespaceFiller { } }
