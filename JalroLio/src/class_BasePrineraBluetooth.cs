/*
 * Declares the shared enums for device status and settings, a delegate taking a BluetoothState,
 * and an internal interface for timers, tracing, the Android device address and BLE start-up.
 * InitBleCore hands the scan callbacks in: one for scan start, one given the device list when the
 * scan timeout elapses, one for each discovered device, and an error logger taking a bool and
 * text. It also takes a location-dialog parameter and a background-mode flag.
 */
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using System.Diagnostics;
using System.Net;
using static System.Net.WebRequestMethods;
using Microsoft.Maui.Controls;
using static Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.Application;
using Plugin.BLE.Abstractions.EventArgs;
using Microsoft.Maui.Controls.PlatformConfiguration;
using System.Net.Sockets;
using Microsoft.Maui.Storage;
using static Microsoft.Maui.ApplicationModel.Permissions;


namespace JalroLio
{
    public delegate void InitListForm(BluetoothState bluetoothState);

    /// <summary>
    /// Flash, Accelerometer and Nfc sit at bits 5, 6 and 7 (32, 64 and 128), so they combine into
    /// one value. For example, Flash | Nfc is 32 + 128 = 160, and None (0) means no bit is set.
    /// </summary>
    [Flags]
    internal enum AdvErrorHardwareFlags : Int32
    {
        None = 0,
        Flash = 1 << 5,
        Accelerometer = 1 << 6,
        Nfc = 1 << 7
    }
    /// <summary>
    /// Codes 0 to 3 fit in two bits, and NOT_SUPPORT (4) lies outside that range.
    /// </summary>
    public enum StatusStabilization
    {
        NO = 0x00,
        YES = 0x01,
        RESERVE_1 = 0x02,
        RESERVE_2 = 0x03,
        NOT_SUPPORT = 4
    }
    // Named apart from DevicesParam.StateAutotareEnum, the state a sensor reports.
    public enum StateAutotareModeEnum
    {
        STATE_AUTOTARE_OFF = 0,
        STATE_AUTOTARE_ON = 1,
        STATE_AUTOTARE_PAUSE = 2,
        STATE_AUTOTARE_READY = 3,
    };

    /// <summary>
    /// Values 1 to 3 match the LSWL, AMWL and MKWL families whose advertisement subtypes are listed
    /// under ReadAdvertisement, and NO (0) stands for none.
    /// </summary>
    public enum TypeDeviceReceiverLogicIn
    {
        NO = 0x00,
        LSWL = 0x01,
        AMWL = 0x02,
        MKWL = 0x03,
    }

    public enum ModeWorkReceiverWithMarkers : byte
    {
        Off = 0,
        List = 1,
        All = 2
    }

    /// <summary>
    /// Mode byte of the automatic data output (tags of ArrayModeAutoIssue).
    /// </summary>
    public enum ModeAutoIssue : byte
    {
        Off = 0,
        Hex = 1,
        Ascii = 2
    }

    public enum MarkerAdvertisingBroadcastMode : int
    {
        OldFormat = 0,
        Standard = 1,
        Coordinates = 2,
    }

    public enum ShowThreshold
    {
        No,
        FuelConsumption,
        RefuelingFuel
    }

    public enum MonitorDesignTheme
    {
        Theme1,
        Theme2,
        Theme3
    }

    public enum TypeValueTableTare
    {
        ADC = 0,
        Frequency = 1
    }

    public enum DeviceAngleOutputMode : byte
    {
        NotUse = 0,
        OutRange = 1,
        Hysteresis1 = 2,
        Hysteresis2 = 3,
        Blade = 4,
        Dipper = 5,
        Vibration = 6,
        Temper = 7,
        Roll = 8,
        Tangage = 9
    }


    internal interface IPlatformBasePrinera
    {
        TimerPrinera GetTimer(TimeSpan interval, Func<TimerPrinera, Boolean> callback);

        void Trace(String tag, String message);

        /// <summary>
        /// Takes the address as a Guid, the type Plugin.BLE uses for device IDs.
        /// </summary>
        void SetDeviceAddressAndroid(System.Guid address);

        void InitBleCore(Action startScan,
        Action<IReadOnlyList<IDevice>> scanTimeoutElapsed,
        Action<IDevice> deviceDiscovered,
        ParamAlertDialogLocation paramAlertDialogLocation,
        bool backgroundMode,
        Action<bool, String> logErrorEvent
            );


    }


}
