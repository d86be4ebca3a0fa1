// Stand-in for Mono.Android's Android.Bluetooth: the phone's Bluetooth switch (on unless a host turns it off).
namespace Android.Bluetooth;

public class BluetoothManager : Java.Lang.Object
{
    public BluetoothAdapter? Adapter { get; } = BluetoothAdapter.DefaultAdapter;
}

public class BluetoothAdapter : Java.Lang.Object
{
    public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

    public static BluetoothAdapter? DefaultAdapter { get; } = new();

    public bool IsEnabled { get; private set; } = true;

    public bool Enable() { IsEnabled = true; return true; }

    public bool Disable() { IsEnabled = false; return true; }
}
