/*
 * Static entry point: Init creates the single BluetoothHandler and every other BluetoothService
 * member forwards to it, so Init must run first or calls fail with a null reference. SetPin
 * validates the PIN text before the handler turns it into an encoder. Some constants and static
 * fields configure the handler and its connect handlers. CrossBluetoothPrinera forwards to one
 * platform object created on first use, giving the handler tracing, the Android address call and
 * background scanning.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using Plugin.BLE.Abstractions.Contracts;
using CommunityToolkit.Maui.Core.Extensions;
using Plugin.BLE.Abstractions.Exceptions;
using PrineraConsts;
using JalroLio.Platforms;
using JalroLio.Devices;
using JalroLio.InterfacesConnectHandler;
using System.Collections.Generic;
using JalroLio.Events;

namespace JalroLio
{
    public class BluetoothService
    {
        //Время сканирования устройств
        public const int SCAN_TIMEOUT_MS = 5000;
        public const int SCAN_TIMEOUT_GALTEVIO_MS = 10000;
        /// <summary>
        /// This and the next UUID form the handler's iOS scan filter.
        /// </summary>
        public const string BLE_DEVICE_UUID = "00000003-0000-1000-8000-00805f9b34fb";
        public const string BLE_MARKER_DEVICE_UUID = "00000004-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// Passed to each new connect handler when it is created, so changing it affects only later
        /// connections.
        /// </summary>
        public static bool IsDebugModeSensor = false;
        
        /// <summary>
        /// Shared IV passed to every PIN encoder the handler builds.
        /// </summary>
        internal static uint[] ivPin = { 0x0000_0000, 0x0000_0000 };

        internal static byte rts = 1;

        /// <summary>
        /// Replaced on each Init call; all forwarding members use whichever handler was created
        /// last.
        /// </summary>
        private static BluetoothHandler bluetoothHandler;

        /// <summary>
        /// Overload with no sensor settings: no PINs are preloaded, and they can be added later
        /// with SetPin.
        /// </summary>
        public static void Init(ObservableCollection<BaseDeviceBle> deviceList, InitListForm initListForm,
            ParamAlertDialogLocation paramAlertDialogLocation, bool backgroundMode, Action<bool, string> logErrorEvent)
        {
            bluetoothHandler = new BluetoothHandler(deviceList, initListForm, null, paramAlertDialogLocation, backgroundMode, logErrorEvent);
        }

        public static void Init(ObservableCollection<BaseDeviceBle> deviceList, InitListForm initListForm,
            AllIndividualSensorSettings allIndividualSensorSettings,
            ParamAlertDialogLocation paramAlertDialogLocation, bool backgroundMode, Action<bool, string> logErrorEvent)
        {
            bluetoothHandler = new BluetoothHandler(deviceList, initListForm, allIndividualSensorSettings, paramAlertDialogLocation, backgroundMode, logErrorEvent);
        }

        /// <summary>
        /// Returns true only if at least one connection handler existed.
        /// </summary>
        public static bool DisconnectAllDevices()
        {
            return bluetoothHandler.DisconnectAllDevices();
        }

        /// <summary>
        /// Rejects null, empty, or any text that is not four characters and four UTF-8 bytes;
        /// "0042" passes, while "042" and "12é4" (five bytes) return false without touching stored
        /// PINs.
        /// </summary>
        public static bool SetPin(string name, string pin)
        {
            byte[] pinArray = null;
            if (!string.IsNullOrEmpty(pin) && pin.Length == 4)
            {
                pinArray = Encoding.UTF8.GetBytes(pin);
            }
            if (pinArray == null || pinArray.Length != 4)
            {
                return false;
            }
            return bluetoothHandler.SetPin(name, pinArray);
        }

        /// <summary>
        /// Adds a connection for the device unless one already exists; results arrive through
        /// updateFormConnect.
        /// </summary>
        public static void ConnectToDevice(BaseDeviceBle deviceBle, Action<bool, DeviceBaseParam> updateFormConnect)
        {
            bluetoothHandler.ConnectToDevice(deviceBle, updateFormConnect);
        }

        public static void WriteParam(BaseDeviceBle deviceBle, DeviceBaseParam dlpWriteParam)
        {
            bluetoothHandler.WriteParam(deviceBle, dlpWriteParam);
        }

        public static void ReadConfig(BaseDeviceBle deviceBle)
        {
            bluetoothHandler.ReadConfig(deviceBle);
        }

        public static void SetAutoCalibration(BaseDeviceBle deviceBle, bool isSet)
        {
            bluetoothHandler.SetAutoCalibration(deviceBle, isSet);
        }

        /// <summary>
        /// Each Get…ConnectHandler below returns null when the device has no active connection
        /// handler.
        /// </summary>
        public static IAutoCalibrationConnectHandler GetAutoCalibrationConnectHandler(BaseDeviceBle deviceBle)
        {
            return bluetoothHandler.GetAutoCalibrationConnectHandler(deviceBle);
        }

        public static IToolsDeviceConnectHandler GetToolsDeviceConnectHandler(BaseDeviceBle deviceBle)
        {
            return bluetoothHandler.GetToolsDeviceConnectHandler(deviceBle);
        }

        public static IResetPasswordConnectHandler GetResetPasswordConnectHandler(BaseDeviceBle deviceBle)
        {
            return bluetoothHandler.GetResetPasswordConnectHandler(deviceBle);
        }

        public static IUpdateFwConnectHandler GetUpdateFwConnectHandler(BaseDeviceBle deviceBle)
        {
            return bluetoothHandler.GetUpdateFwConnectHandler(deviceBle);
        }

        public static IReceiverTablesConnectHandler GetReceiverTablesLswlConnectHandler(BaseDeviceBle deviceBle)
        {
            return bluetoothHandler.GetReceiverTablesLswlConnectHandler(deviceBle);
        }

        public static IReceiverTablesConnectHandler GetReceiverTablesAmwlConnectHandler(BaseDeviceBle deviceBle)
        {
            return bluetoothHandler.GetReceiverTablesAmwlConnectHandler(deviceBle);
        }

        public static IReceiverTablesConnectHandler GetReceiverTablesMkwlConnectHandler(BaseDeviceBle deviceBle)
        {
            return bluetoothHandler.GetReceiverTablesMkwlConnectHandler(deviceBle);
        }

        public static IReceiverTablesAllConnectHandler GetReceiverTablesAllConnectHandler(BaseDeviceBle deviceBle)
        {
            return bluetoothHandler.GetReceiverTablesAllConnectHandler(deviceBle);
        }

        public static ITareTableConnectHandler GetTareTableConnectHandler(BaseDeviceBle deviceBle)
        {
            return bluetoothHandler.GetTareTableConnectHandler(deviceBle);
        }

        public static ILogsDeviceConnectHandler GetLogsDeviceConnectHandler(BaseDeviceBle deviceBle)
        {
            return bluetoothHandler.GetLogsDeviceConnectHandler(deviceBle);
        }

        public static ManagerHandlerEvent GetManagerHandlerEvent()
        {
            return bluetoothHandler.GetManagerHandlerEvent();
        }

        public static ManagerConnectEvent GetManagerConnectEvent(BaseDeviceBle deviceBle)
        {
            return bluetoothHandler.GetManagerConnectEvent(deviceBle);
        }

        /// <summary>
        /// Returns the same collection passed to Init, updated in place.
        /// </summary>
        public static ObservableCollection<BaseDeviceBle> GetCurrentDeviceList()
        {
            return bluetoothHandler.AllDeviceList;
        }
    }

    /// <summary>
    /// Holds one platform object for the whole process.
    /// </summary>
    public static class CrossBluetoothPrinera
    {
        private static readonly IPlatformBasePrinera _platformBase = new PlatformBasePrinera();

        internal static void Trace(string tag, string message) => _platformBase.Trace(tag, message);

        internal static void SetDeviceAddressAndroid(Guid address)
        {
            _platformBase.SetDeviceAddressAndroid(address);
        }

        /// <summary>
        /// startScan is the handler's adapter setup, which subscribes adapter events and begins the
        /// first scan.
        /// </summary>
        internal static void InitBleCore(Action startScan, 
            Action<IReadOnlyList<IDevice>> scanTimeoutElapsed, Action<IDevice> deviceDiscovered, ParamAlertDialogLocation paramAlertDialogLocation, bool backgroundMode,
            Action<bool, string> logErrorEvent)
        {
            _platformBase.InitBleCore(startScan,
                scanTimeoutElapsed, deviceDiscovered, paramAlertDialogLocation, backgroundMode, logErrorEvent);
        }
    }
}
