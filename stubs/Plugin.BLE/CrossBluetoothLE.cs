// Stand-in for Plugin.BLE (package): the entry point; it hands out the simulated radio.
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        public static IBluetoothLE Current => Simulation.Radio.Current;
    }
}
