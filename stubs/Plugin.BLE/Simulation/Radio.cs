// Stand-in for Plugin.BLE (package): the simulated radio range; a host or test places simulated peripherals in it.
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE.Simulation
{
    public static class Radio
    {
        internal static readonly object Sync = new();
        static readonly List<SimPeripheral> inRange = new();
        static SimBluetoothLE current = new();
        static bool bluetoothOn = true;

        internal static SimBluetoothLE Current { get { lock (Sync) return current; } }

        /// <summary>Peripherals in range now.</summary>
        public static IReadOnlyList<SimPeripheral> InRange { get { lock (Sync) return inRange.ToArray(); } }

        /// <summary>Puts a peripheral in range: scans see it from their next advertising round.</summary>
        public static void Place(SimPeripheral peripheral)
        {
            ArgumentNullException.ThrowIfNull(peripheral);
            lock (Sync)
            {
                if (!inRange.Contains(peripheral))
                    inRange.Add(peripheral);
            }
        }

        /// <summary>Takes a peripheral out of range; a connection to it is lost.</summary>
        public static void Remove(SimPeripheral peripheral)
        {
            lock (Sync)
            {
                if (!inRange.Remove(peripheral))
                    return;
            }
            peripheral.Link?.Disconnect(peripheral);
        }

        /// <summary>The phone's Bluetooth switch. Off drops every connection and hides all peripherals; each change raises StateChanged.</summary>
        public static bool BluetoothOn
        {
            get { lock (Sync) return bluetoothOn; }
            set
            {
                SimBluetoothLE ble;
                lock (Sync)
                {
                    if (bluetoothOn == value)
                        return;
                    bluetoothOn = value;
                    ble = current;
                }
                if (!value)
                    ble.Adapter.DisconnectAll();
                ble.RaiseStateChanged(value ? BluetoothState.Off : BluetoothState.On, value ? BluetoothState.On : BluetoothState.Off);
            }
        }

        /// <summary>For tests: empties the range, switches Bluetooth on and starts a fresh radio (new CrossBluetoothLE.Current).</summary>
        public static void Reset()
        {
            SimBluetoothLE old;
            lock (Sync)
            {
                old = current;
                current = new SimBluetoothLE();
                inRange.Clear();
                bluetoothOn = true;
            }
            old.Adapter.StopScan();
            old.Adapter.DisconnectAll();
        }

        internal static bool IsReachable(SimPeripheral peripheral)
        {
            lock (Sync) return bluetoothOn && inRange.Contains(peripheral);
        }
    }

    /// <summary>Runs the radio's callbacks one after another on the thread pool, in the order posted, like a phone's Bluetooth callback thread.</summary>
    sealed class CallbackQueue
    {
        readonly object _sync = new();
        Task _tail = Task.CompletedTask;

        public void Post(Action callback)
        {
            lock (_sync)
            {
                _tail = _tail.ContinueWith(_ =>
                {
                    try
                    {
                        callback();
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine($"[ble] callback failed: {e}");
                    }
                }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
            }
        }
    }
}
