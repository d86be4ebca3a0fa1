/*
 * Event-argument classes, one for each ManagerConnectEvent event. Each constructor stores the
 * given values in get-only properties, so a handler receives the parsed reply or state exactly as
 * the sender passed it. Results built by the sender classes (tare table, logs, firmware load,
 * receiver tables, restart) travel inside these wrappers unchanged.
 */
using JalroLio.ClassesSender;
using PrineraConsts;

namespace JalroLio.Events
{
    /// <summary>
    /// Shared by the connect and config events; the constructor does not check DeviceBaseParam, so
    /// it holds whatever the caller passed, null included.
    /// </summary>
    public class UpdateConnectEventArgs : EventArgs
    {
        public UpdateConnectEventArgs(bool isConnect, DeviceBaseParam deviceBaseParam)
        {
            IsConnect = isConnect;
            DeviceBaseParam = deviceBaseParam;
        }

        public bool IsConnect { get; }
        public DeviceBaseParam DeviceBaseParam { get; }
    }

    /// <summary>
    /// Used by both the password-error and the write-result events; LastDeviceBaseParam is the
    /// parameter set passed along with the outcome.
    /// </summary>
    public class ResultWriteEventArgs : EventArgs
    {
        public ResultWriteEventArgs(bool isSuccess, DeviceBaseParam lastDeviceBaseParam)
        {
            IsSuccess = isSuccess;
            LastDeviceBaseParam = lastDeviceBaseParam;
        }

        public bool IsSuccess { get; }
        public DeviceBaseParam LastDeviceBaseParam { get; }
    }

    public class UpdateRssiBleEventArgs : EventArgs
    {
        public UpdateRssiBleEventArgs(int rssi) => Rssi = rssi;
        public int Rssi { get; }
    }

    public class UpdateTarePointEventArgs : EventArgs
    {
        public UpdateTarePointEventArgs(TarePoint autoTarePoint) => AutoTarePoint = autoTarePoint;
        public TarePoint AutoTarePoint { get; }
    }

    public class UpdateTareTableDeviceEventArgs : EventArgs
    {
        public UpdateTareTableDeviceEventArgs(TareTableDeviceResult tareTableDevice) => TareTableDevice = tareTableDevice;
        public TareTableDeviceResult TareTableDevice { get; }
    }

    public class UpdateLogsDeviceEventArgs : EventArgs
    {
        public UpdateLogsDeviceEventArgs(LogsDeviceResult logsDevice) => LogsDevice = logsDevice;
        public LogsDeviceResult LogsDevice { get; }
    }

    /// <summary>
    /// LoadFwResult holds the offset and command the device asks for next, which is what a handler
    /// needs to build the following piece request.
    /// </summary>
    public class UpdateLoadFwEventArgs : EventArgs
    {
        public UpdateLoadFwEventArgs(LoadFwToDeviceResult loadFwResult) => LoadFwResult = loadFwResult;
        public LoadFwToDeviceResult LoadFwResult { get; }
    }

    public class UpdateDeviceItemsTableInReceiverEventArgs : EventArgs
    {
        public UpdateDeviceItemsTableInReceiverEventArgs(DeviceItemsTableInReceiverResult deviceItemsTableInReceiver) => DeviceItemsTableInReceiver = deviceItemsTableInReceiver;
        public DeviceItemsTableInReceiverResult DeviceItemsTableInReceiver { get; }
    }

    public class UpdateReloaderDeviceEventArgs : EventArgs
    {
        public UpdateReloaderDeviceEventArgs(ReloaderDeviceResult reloaderDevice) => ReloaderDevice = reloaderDevice;
        public ReloaderDeviceResult ReloaderDevice { get; }
    }

    /// <summary>
    /// Carries only the status code of a password reset reply, with no parameter set attached.
    /// </summary>
    public class ResultResetPasswordEventArgs : EventArgs
    {
        public ResultResetPasswordEventArgs(ELoaderCmd eLoaderCmd) => ELoaderCmd = eLoaderCmd;
        public ELoaderCmd ELoaderCmd { get; }
    }

    public class UpdateGetHashEventArgs : EventArgs
    {
        /// <summary>
        /// The array is stored as given, so later changes to it by the caller or by a handler show
        /// through this property.
        /// </summary>
        public UpdateGetHashEventArgs(byte[] hash) => Hash = hash;
        public byte[] Hash { get; }
    }
}
