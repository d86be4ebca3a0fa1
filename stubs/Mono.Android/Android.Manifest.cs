// Stand-in for Mono.Android's Android.Manifest permission names.
namespace Android;

public sealed class Manifest
{
    /// <summary>
    /// Holds only three permission names, unlike Android's full list.
    /// </summary>
    public static class Permission
    {
        public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
        public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
        public const string Nfc = "android.permission.NFC";
    }
}
