/*
 * Publishes the outcomes of one device connection: the internal Call methods wrap each value in
 * its event-args class and raise the matching public event with this manager as sender. Every
 * raise uses the null-conditional invoke, so an event with no subscribers is skipped and the
 * delegate is read only once. Handlers run synchronously in subscription order on the thread that
 * calls the Call method, so a slow handler delays that caller and an exception from a handler
 * propagates back into it.
 */
using JalroLio.ClassesSender;
using PrineraConsts;

namespace JalroLio.Events
{
    /// <summary>
    /// Events of one device connection; the handlers raise them on the UI thread.
    /// </summary>
    public class ManagerConnectEvent
    {
        public event EventHandler<UpdateConnectEventArgs> UpdateFormConnect;
        public event EventHandler<UpdateConnectEventArgs> UpdateFormConfig;
        public event EventHandler<ResultWriteEventArgs> ErrorPasswordConfig;
        public event EventHandler<ResultWriteEventArgs> ResultWriteConfig;
        public event EventHandler<UpdateRssiBleEventArgs> UpdateRssiBle;
        public event EventHandler<UpdateTarePointEventArgs> UpdateTarePoint;
        public event EventHandler<UpdateTareTableDeviceEventArgs> UpdateTareTableDevice;
        public event EventHandler<UpdateLogsDeviceEventArgs> UpdateLogsDevice;
        public event EventHandler<UpdateLoadFwEventArgs> UpdateLoadFw;
        public event EventHandler<UpdateDeviceItemsTableInReceiverEventArgs> UpdateDeviceItemsTableInReceiver;
        public event EventHandler<UpdateReloaderDeviceEventArgs> UpdateReloaderDevice;
        public event EventHandler<ResultResetPasswordEventArgs> ResultResetPassword;
        public event EventHandler<UpdateGetHashEventArgs> UpdateGetHash;

        /// <summary>
        /// The connect and config events share UpdateConnectEventArgs; the same flag and parameter
        /// set are passed, and only the raised event differs.
        /// </summary>
        internal void CallUpdateFormConnect(bool isConnect, DeviceBaseParam deviceBaseParam) =>
            UpdateFormConnect?.Invoke(this, new UpdateConnectEventArgs(isConnect, deviceBaseParam));

        internal void CallUpdateFormConfig(bool isConnect, DeviceBaseParam deviceBaseParam) =>
            UpdateFormConfig?.Invoke(this, new UpdateConnectEventArgs(isConnect, deviceBaseParam));

        /// <summary>
        /// Password errors reuse ResultWriteEventArgs, so subscribers read IsSuccess and the last
        /// parameter set exactly as they do for a write result.
        /// </summary>
        internal void CallErrorPasswordConfig(bool isSuccess, DeviceBaseParam deviceBaseParam) =>
            ErrorPasswordConfig?.Invoke(this, new ResultWriteEventArgs(isSuccess, deviceBaseParam));

        internal void CallResultWriteConfig(bool isSuccess, DeviceBaseParam deviceBaseParam) =>
            ResultWriteConfig?.Invoke(this, new ResultWriteEventArgs(isSuccess, deviceBaseParam));

        internal void CallUpdateRssiBle(int rssi) => UpdateRssiBle?.Invoke(this, new UpdateRssiBleEventArgs(rssi));

        internal void CallUpdateTarePoint(TarePoint tarePoint) => UpdateTarePoint?.Invoke(this, new UpdateTarePointEventArgs(tarePoint));

        internal void CallUpdateTareTableDevice(TareTableDeviceResult result) =>
            UpdateTareTableDevice?.Invoke(this, new UpdateTareTableDeviceEventArgs(result));

        /// <summary>
        /// A single args class serves count, block and clear replies; subscribers tell them apart
        /// by TypeOperation inside the result.
        /// </summary>
        internal void CallUpdateLogsDevice(LogsDeviceResult result) => UpdateLogsDevice?.Invoke(this, new UpdateLogsDeviceEventArgs(result));

        /// <summary>
        /// Raised once for each firmware reply handed in; the result carries the offset and command
        /// the device asks for next.
        /// </summary>
        internal void CallUpdateLoadFw(LoadFwToDeviceResult result) => UpdateLoadFw?.Invoke(this, new UpdateLoadFwEventArgs(result));

        internal void CallUpdateDeviceItemsTableInReceiver(DeviceItemsTableInReceiverResult result) =>
            UpdateDeviceItemsTableInReceiver?.Invoke(this, new UpdateDeviceItemsTableInReceiverEventArgs(result));

        /// <summary>
        /// The device drops the connection right after this reply, so this may be the last event
        /// raised for the connection.
        /// </summary>
        internal void CallUpdateReloaderDevice(ReloaderDeviceResult result) =>
            UpdateReloaderDevice?.Invoke(this, new UpdateReloaderDeviceEventArgs(result));

        internal void CallResultResetPassword(ELoaderCmd eLoaderCmd) =>
            ResultResetPassword?.Invoke(this, new ResultResetPasswordEventArgs(eLoaderCmd));

        /// <summary>
        /// The hash array is passed by reference, not copied.
        /// </summary>
        internal void CallUpdateGetHash(byte[] hash) => UpdateGetHash?.Invoke(this, new UpdateGetHashEventArgs(hash));
    }
}
