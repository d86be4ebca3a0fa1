/*
 * Runs one BLE link to a device. It connects, finds four characteristics on one GATT service and
 * runs a request/response loop in which each valid reply triggers the next write. Bytes from the
 * RX notification pile up in listBuff. A notification on the RX-ready characteristic either clears
 * that buffer or validates a finished frame, then sends it to parameter handling,
 * write-confirmation handling or the array of sub-handlers. The next request is then picked by
 * priority, and a CrossTimer watchdog rebuilds the whole connection when no valid frame arrives
 * within its interval. UI-facing callbacks run on the scheduler captured at construction, and a
 * CancellationTokenSource that is replaced on each reconnect gates the pending continuations.
 */
using MauiLibrary.Timer;
using JalroLio.ClassesSender;
using JalroLio.DevicesConnectHandler;
using JalroLio.Events;
using JalroLio.Devices;
using JalroLio.InterfacesConnectHandler;
using JalroLio.LSRequest;
using Microsoft.Maui.Devices;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using System.Diagnostics;
using System.Linq;
using PrineraConsts;

namespace JalroLio
{
    /// <summary>
    /// Owns the connection state, the reassembly buffer, the watchdog timer and the sub-handlers
    /// for one BaseDeviceBle.
    /// </summary>
    internal class BluetoothConnectHandler : IDisposable
    {
        /// <summary>
        /// RX carries raw incoming data chunks and TX carries outgoing chunks. The two ready
        /// characteristics below carry one-byte markers that frame a packet in each direction.
        /// </summary>
        private Guid RX_CHAR_UUID { get; } = new Guid("00000001-0000-1000-8000-00805f9b34fb");
        private Guid TX_CHAR_UUID { get; } = new Guid("00000002-0000-1000-8000-00805f9b34fb");
        private Guid RX_READY_CHAR_UUID { get; } = new Guid(STR_RX_READY_CHAR_UUID);
        private Guid TX_READY_CHAR_UUID { get; } = new Guid(STR_TX_READY_CHAR_UUID);
        private const string STR_RX_READY_CHAR_UUID = "00000003-0000-1000-8000-00805f9b34fb";
        private const string STR_TX_READY_CHAR_UUID = "00000004-0000-1000-8000-00805f9b34fb";
        /// <summary>
        /// Service UUID used in GetServiceAsync; its value is the same as RX_CHAR_UUID.
        /// </summary>
        private Guid STR_UUID { get; } = new Guid("00000001-0000-1000-8000-00805f9b34fb");
        /// <summary>
        /// FromCurrentSynchronizationContext throws InvalidOperationException when the current
        /// thread has no synchronization context. This object must therefore be constructed on a
        /// thread that has one, such as the UI thread.
        /// </summary>
        TaskScheduler uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();

        /// <summary>
        /// Watchdog interval armed while a connect attempt is running; if the attempt hangs,
        /// CheckConnectBle fires after 6 s and starts over.
        /// </summary>
        private readonly TimeSpan TIME_SPAN_TIMER_START = TimeSpan.FromSeconds(6);
        /// <summary>
        /// Watchdog interval after a successful connect: each tick needs at least one valid packet
        /// since the previous tick.
        /// </summary>
        private readonly TimeSpan TIME_SPAN_TIMER_NORMAL = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Watchdog interval after a failed connect, so the next attempt starts about 1 s later
        /// because no packet can have arrived.
        /// </summary>
        private readonly TimeSpan TIME_SPAN_TIMER_ERROR = TimeSpan.FromSeconds(1);


        private IAdapter adapter;
        /// <summary>
        /// Set once by Dispose; after that CheckConnectBle no longer reconnects.
        /// </summary>
        private bool IsClose = false;
        /// <summary>
        /// Set by every valid received frame and cleared by each watchdog tick, so a tick sees
        /// whether anything valid arrived during its interval.
        /// </summary>
        private bool IsCheckConnectBle = false;
        private Action<bool, DeviceBaseParam?> updateFormConnect;
        /// <summary>
        /// Filled only after a successful connect and used for every outgoing write.
        /// </summary>
        private ICharacteristic? TxChar = null;
        private ICharacteristic? TxReadyChar = null;
        /// <summary>
        /// Kept so the next connect attempt can detach the ValueUpdated handlers from the previous
        /// characteristics.
        /// </summary>
        ICharacteristic? _RxCharThr;
        ICharacteristic? _RxReadyCharThr;
        /// <summary>
        /// When true, the next request chosen after a valid frame is a config read instead of a
        /// measurement; the flag is consumed there.
        /// </summary>
        bool requestParam = false;

        /// <summary>
        /// Replaced on each reconnect; the continuations and UI posts of the previous attempt are
        /// tied to the old token.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Reassembly buffer for one incoming packet; 1024 is only its initial capacity, and it
        /// grows with AddRange.
        /// </summary>
        private List<byte> listBuff = new List<byte>(1024);

        BaseDeviceBle _baseDeviceBle;

        /// <summary>
        /// Used as a plain flag: it is only polled with WaitOne(0) and never waited on.
        /// </summary>
        private ManualResetEvent modeAutoCalibration = new ManualResetEvent(false);
        /// <summary>
        /// Pending parameter write. WriteParam replaces it, a successful connect clears it, and
        /// RxReadyChar_ValueUpdated drives it through its IsCheckingPass and needWriteParam flags.
        /// </summary>
        private RequestDeviceLlsParam? rdlpWriteParam = null;

        /// <summary>
        /// Shared by every sub-handler, so all events for this connection go through one object.
        /// </summary>
        ManagerConnectEvent? managerConnectEvent = new ManagerConnectEvent();
        ReceiverTablesLswlConnectHandler _receiverLswlConnectHandler;
        ReceiverTablesAmwlConnectHandler _receiverAmwlConnectHandler;
        ReceiverTablesMkwlConnectHandler _receiverMkwlConnectHandler;
        ReceiverTablesAllConnectHandler _receiverAllConnectHandler;
        TareTableConnectHandler _tareTableConnectHandler;
        LogsDeviceConnectHandler _logsDeviceConnectHandler;
        UpdateFwConnectHandler _updateFwConnectHandler;
        ResetPasswordConnectHandler _resetPasswordConnectHandler;
        ToolsDeviceConnectHandler _toolsDeviceConnectHandler;
        AutoCalibrationConnectHandler _autoCalibrationConnectHandler;

        /// <summary>
        /// Order matters: parsing and outgoing-array polling both stop at the first handler that
        /// accepts or has data, so earlier entries take precedence.
        /// </summary>
        BaseDevicesConnectHandler[] _arrayDevicesConnectHandler;

        /// <summary>
        /// Plain base request until the first parameter reply with numberFW == -1 swaps in a
        /// firmware-specific subclass; reset to a fresh base on each successful connect.
        /// </summary>
        LsRequestBase _lsRequest = new LsRequestBase();

        /// <summary>
        /// Null when no watchdog is armed; StopTimerPrinera and CheckConnectBle set it to null
        /// before a new one is created.
        /// </summary>
        private CrossTimer? timerPrineraConnectReset = null;

        Action<bool, string> _logErrorEvent;

        /// <summary>
        /// Passed to each firmware-specific request object created on identification.
        /// </summary>
        bool _isDebugModeSensor;

        /// <summary>
        /// The connect attempt starts before the constructor returns, so callbacks can fire on the
        /// UI scheduler right after construction.
        /// </summary>
        internal BluetoothConnectHandler(IAdapter adapter, BaseDeviceBle baseDeviceBle, Action<bool, DeviceBaseParam?> updateFormConnect, Action<bool, string> logErrorEvent, bool isDebugModeSensor)
        {
            this.adapter = adapter;
            this._baseDeviceBle = baseDeviceBle;
            this.updateFormConnect = updateFormConnect;
            _logErrorEvent = logErrorEvent;
            _isDebugModeSensor = isDebugModeSensor;

            _autoCalibrationConnectHandler = new AutoCalibrationConnectHandler(managerConnectEvent, uiTaskScheduler);
            _toolsDeviceConnectHandler = new ToolsDeviceConnectHandler(managerConnectEvent, uiTaskScheduler);
            _receiverLswlConnectHandler = new ReceiverTablesLswlConnectHandler(managerConnectEvent, uiTaskScheduler);
            _receiverAmwlConnectHandler = new ReceiverTablesAmwlConnectHandler(managerConnectEvent, uiTaskScheduler);
            _receiverMkwlConnectHandler = new ReceiverTablesMkwlConnectHandler(managerConnectEvent, uiTaskScheduler);
            _receiverAllConnectHandler = new ReceiverTablesAllConnectHandler(managerConnectEvent, uiTaskScheduler);
            _tareTableConnectHandler = new TareTableConnectHandler(managerConnectEvent, uiTaskScheduler);
            _logsDeviceConnectHandler = new LogsDeviceConnectHandler(managerConnectEvent, uiTaskScheduler);
            _updateFwConnectHandler = new UpdateFwConnectHandler(managerConnectEvent, uiTaskScheduler);
            _resetPasswordConnectHandler = new ResetPasswordConnectHandler(managerConnectEvent, uiTaskScheduler);
            // The auto-calibration handler is first and the catch-all table receiver is last, so
            // the specific handlers see each frame type before it.
            _arrayDevicesConnectHandler =
                [
                _autoCalibrationConnectHandler,
                    _toolsDeviceConnectHandler,
                    _resetPasswordConnectHandler,
                    _updateFwConnectHandler,
                    _logsDeviceConnectHandler,
                    _tareTableConnectHandler,
                    _receiverLswlConnectHandler,
                    _receiverAmwlConnectHandler,
                    _receiverMkwlConnectHandler,
                    _receiverAllConnectHandler
                ];

            ConnectToDevice(_logErrorEvent);
        }

        /// <summary>
        /// A null argument is ignored and leaves any earlier pending write in place. The request is
        /// only stored here, and it is acted on when the next valid frame arrives.
        /// </summary>
        internal void WriteParam(DeviceBaseParam? dlpWriteParam)
        {
            if (dlpWriteParam != null)
                rdlpWriteParam = new RequestDeviceLlsParam(dlpWriteParam);
        }

        /// <summary>
        /// Takes effect after the next valid received frame, when the next request is chosen, not
        /// immediately.
        /// </summary>
        internal void ReadConfig()
        {
            requestParam = true;
        }

        /// <summary>
        /// These accessors expose the sub-handlers through their interfaces. The instances stay the
        /// same for the object's lifetime and are Reset on each successful connect.
        /// </summary>
        internal IAutoCalibrationConnectHandler GetAutoCalibrationConnectHandler()
        {
            return _autoCalibrationConnectHandler;
        }
        internal IToolsDeviceConnectHandler GetToolsDeviceConnectHandler()
        {
            return _toolsDeviceConnectHandler;
        }
        internal ILogsDeviceConnectHandler GetLogsDeviceConnectHandler()
        {
            return _logsDeviceConnectHandler;
        }

        internal IReceiverTablesConnectHandler GetReceiverTablesLswlConnectHandler()
        {
            return _receiverLswlConnectHandler;
        }
        internal IReceiverTablesConnectHandler GetReceiverTablesAmwlConnectHandler()
        {
            return _receiverAmwlConnectHandler;
        }
        internal IReceiverTablesConnectHandler GetReceiverTablesMkwlConnectHandler()
        {
            return _receiverMkwlConnectHandler;
        }
        internal IReceiverTablesAllConnectHandler GetReceiverTablesAllConnectHandler()
        {
            return _receiverAllConnectHandler;
        }

        internal ITareTableConnectHandler GetTareTableConnectHandler()
        {
            return _tareTableConnectHandler;
        }
        internal IUpdateFwConnectHandler GetUpdateFwConnectHandler()
        {
            return _updateFwConnectHandler;
        }
        internal IResetPasswordConnectHandler GetResetPasswordConnectHandler()
        {
            return _resetPasswordConnectHandler;
        }

        /// <summary>
        /// Turns auto-calibration measurement requests on or off; the next request chosen after a
        /// valid frame uses the new state.
        /// </summary>
        internal void SetAutoCalibration(bool isSet)
        {
            if (isSet)
            {
                if (!modeAutoCalibration.WaitOne(0))
                    modeAutoCalibration.Set();
            }
            else
            {
                if (modeAutoCalibration.WaitOne(0))
                    modeAutoCalibration.Reset();
            }
        }

        /// <summary>
        /// Starts a fresh connect attempt. It arms the 6 s start watchdog, reports "disconnected"
        /// to the forms, swaps the cancellation token and connects asynchronously. The continuation
        /// stores the TX characteristics, resets per-connection state and sends the first request.
        /// </summary>
        private void ConnectToDevice(Action<bool, string> logErrorEvent)
        {
            try
            {
                // Stops any running watchdog before arming the start timer, so two timers never
                // call CheckConnectBle together.
                StopTimerPrinera();
                timerPrineraConnectReset = CreateTimerPrinera(TIME_SPAN_TIMER_START);
                // Reports the disconnected state on both the direct callback and the event
                // manager, and closes the config form state.
                updateFormConnect?.Invoke(false, null);
                managerConnectEvent.CallUpdateFormConnect(false, null);
                managerConnectEvent.CallUpdateFormConfig(false, null);
                // Cancelling first keeps continuations queued by the previous connection from
                // running once the new attempt begins.
                cancellationTokenSource.Cancel();
                cancellationTokenSource = new CancellationTokenSource();
                Trace.WriteLine(string.Format("[{0}] BLE: ConnectToDevice. State: {1}", DateTime.Now.ToString(), _baseDeviceBle.Device.State.ToString()));
                // The inner ConnectToDevice turns its exceptions into IsError results, so
                // res.Result yields a value. The continuation runs on the UI scheduler and is
                // skipped if a newer attempt has cancelled this token.
                ConnectToDevice(_baseDeviceBle.Device, cancellationTokenSource.Token).ContinueWith(res =>
                {
                    // Stops the 6 s start watchdog; a new one with the outcome's interval is armed
                    // at the end of this continuation.
                    StopTimerPrinera();
                    ResultConnectToDevice resultConnectToDevice = res.Result;
                    TimeSpan timeout;
                    if (resultConnectToDevice.IsError)
                    {
                        timeout = TIME_SPAN_TIMER_ERROR;
                        string errorText = string.Format("Ble error connect: {0}", resultConnectToDevice.strError!);
                        logErrorEvent?.Invoke(false, errorText);
                        Trace.WriteLine(errorText);
                    }
                    else
                    {
                        timeout = TIME_SPAN_TIMER_NORMAL;
                        Trace.WriteLine("BLE: подключился успешно");
                        TxChar = resultConnectToDevice._TxChar;
                        TxReadyChar = resultConnectToDevice._TxReadyChar;
                        
                        // Per-connection reset: a config read is queued, auto-calibration is off,
                        // any pending write is dropped, sub-handlers are cleared, and the request
                        // object goes back to base until the firmware is identified again.
                        requestParam = true;
                        modeAutoCalibration.Reset();
                        rdlpWriteParam = null;
                        for(int i = 0; i < _arrayDevicesConnectHandler.Length; i++)
                        {
                            _arrayDevicesConnectHandler[i].Reset();
                        }
                        _lsRequest = new LsRequestBase();
                        // StdRequest opens the loop. Its reply arrives through
                        // RxReadyChar_ValueUpdated, which then sends the next request. The index
                        // written is the current BluetoothService.rts, which is incremented
                        // afterwards.
                        RequestWriteAsync(TxChar, TxReadyChar, _baseDeviceBle.StdRequest(), BluetoothService.rts++, cancellationTokenSource.Token).ContinueWith(resTx =>
                        {
                            RequestWriteAsyncLog(resTx.Result);
                        }, cancellationTokenSource.Token);
                    }

                    // Arms the watchdog: 1 s after an error, so the retry comes soon, and 5 s
                    // after success, to supervise the packet loop.
                    timerPrineraConnectReset = CreateTimerPrinera(timeout);

                }, cancellationTokenSource.Token, TaskContinuationOptions.None, uiTaskScheduler);
            }
            catch (Exception ee)
            {
                // Catches only exceptions raised while starting the attempt; failures inside the
                // async work arrive as IsError results instead.
                logErrorEvent?.Invoke(false, string.Format("ConnectToDevice fatal: {0}", ee.Message));
                return;
            }
        }
        /// <summary>
        /// Handles the one-byte framing marker. A 1 marks the start of a packet and empties the
        /// buffer. A 0 marks the end, so the buffer is checked as a frame, handled, and the next
        /// request is sent. Any other value is ignored.
        /// </summary>
        private void RxReadyChar_ValueUpdated(object? sender, CharacteristicUpdatedEventArgs e)
        {
            try
            {
                byte indexRxTx = e.Characteristic.Value[0];
                if (indexRxTx == 1)
                {
                    listBuff.Clear();
                    return;
                }
                // At least two bytes are needed to read the length prefix.
                if (indexRxTx == 0 && listBuff.Count > 1)
                {
                    // Little-endian 16-bit total length. Frame layout: length (2 bytes), 0x92,
                    // type, payload, CRC. Example: bytes 0x0A 0x00 give 10, so the payload is
                    // bytes 4..8 (LenPacket - 5 = 5 bytes) and the CRC byte at index 9 covers
                    // bytes 0..8.
                    int LenPacket = listBuff[0] | (listBuff[1] << 8);
                    // LenPacket > 4 and Count >= LenPacket keep the type and CRC indexes in range;
                    // bytes past LenPacket are ignored. A rejected frame returns before
                    // IsCheckConnectBle is set and before a next request is sent.
                    if (listBuff.Count < LenPacket || LenPacket <= 4 || listBuff[2] != 0x92 ||
                        listBuff[LenPacket - 1] != PRINERAConfigConst.CRC_1wire(listBuff, offset: 0, count: LenPacket - 1))
                    {
                        Trace.WriteLine("BLE: RxReadyChar. Wrong Rx packet.");
                        return;
                    }

                    // Marks the link alive for the next watchdog tick.
                    IsCheckConnectBle = true;
                    byte type = listBuff[3];
                    // Both type codes are parsed as a parameter reply from the payload.
                    if (type == 0xf5 || type == LsRequestBase.CMD_READ_PARAM)
                    {
                        DeviceBaseParam devLlsParam = _lsRequest.ParsParam(listBuff, 4, LenPacket - 5);
                        // Firmware identification happens once per connection, the first time a
                        // parameter reply is seen while the request object still has numberFW ==
                        // -1. Unknown prefixes fall to PRINERARequest.
                        if (_lsRequest.numberFW == -1)
                        {
                            switch (devLlsParam.prefixFW)
                            {
                                case TypePrefixFw.AGLS:
                                    _lsRequest = new AGLSRequest(devLlsParam.numberFW, _isDebugModeSensor);
                                    break;
                                case TypePrefixFw.LSWL:
                                    _lsRequest = new LSWLRequest(devLlsParam.numberFW, _isDebugModeSensor);
                                    break;
                                case TypePrefixFw.AMWL:
                                    _lsRequest = new AMWLRequest(devLlsParam.numberFW, _isDebugModeSensor);
                                    break;
                                case TypePrefixFw.MKWL:
                                    _lsRequest = new MKWLRequest(devLlsParam.numberFW, _isDebugModeSensor);
                                    break;
                                case TypePrefixFw.RDWL:
                                    _lsRequest = new RDWLRequest(devLlsParam.numberFW, _isDebugModeSensor);
                                    break;
                                default:
                                    _lsRequest = new PRINERARequest(devLlsParam.numberFW, _isDebugModeSensor);
                                    break;
                            }
                            // Every sub-handler learns the identified prefix before it parses
                            // later frames.
                            for(int i = 0; i < _arrayDevicesConnectHandler.Length; i++)
                            {
                                _arrayDevicesConnectHandler[i].SetPrefixFW(_lsRequest.prefixFW);
                            }
                        }

                        // Password-check path: the flag is cleared first, so the result is
                        // reported for only one reply.
                        if (rdlpWriteParam != null && rdlpWriteParam.IsCheckingPass)
                        {
                            rdlpWriteParam.IsCheckingPass = false;
                            DeviceBaseParam dlpWriteParam = rdlpWriteParam.DWriteParam;
                            if (devLlsParam.IsValidPassword)
                            {
                                // With a valid password, a full write is queued for the
                                // next-request step below unless the request only checks the
                                // password.
                                if (!dlpWriteParam.IsOnlyCheckPass)
                                    rdlpWriteParam.needWriteParam = true;

                                // Event calls are posted to the UI scheduler; they are dropped if
                                // the token is cancelled by a reconnect first.
                                _ = Task.Factory.StartNew(() =>
                                {
                                    managerConnectEvent.CallErrorPasswordConfig(true, dlpWriteParam.GetToWrite(false, dlpWriteParam.NeedUpdate, dlpWriteParam.CurrentPass));
                                }, cancellationTokenSource.Token, TaskCreationOptions.None, uiTaskScheduler);
                            }
                            else
                            {
                                _ = Task.Factory.StartNew(() =>
                                {
                                    managerConnectEvent.CallErrorPasswordConfig(false, dlpWriteParam.GetToWrite(false, dlpWriteParam.NeedUpdate, dlpWriteParam.CurrentPass));
                                }, cancellationTokenSource.Token, TaskCreationOptions.None, uiTaskScheduler);
                            }
                        }
                        else
                        {
                            // Ordinary parameter reply: both connect callbacks get the parsed
                            // values, and the config form updates only when the device marks the
                            // reply as a config request.
                            _ = Task.Factory.StartNew(() =>
                            {
                                managerConnectEvent.CallUpdateFormConnect(true, devLlsParam);
                                updateFormConnect?.Invoke(true, devLlsParam);
                                if (devLlsParam.IsConfigRequest)
                                    managerConnectEvent.CallUpdateFormConfig(true, devLlsParam);
                            }, cancellationTokenSource.Token, TaskCreationOptions.None, uiTaskScheduler);
                        }
                    }
                    else if (type == 0xf4)
                    {
                        if (rdlpWriteParam != null)
                        {
                            DeviceBaseParam dlpWriteParam = rdlpWriteParam.DWriteParam;
                            if (dlpWriteParam.CheckPacket(listBuff, 4, LenPacket - 5))
                            {
                                _ = Task.Factory.StartNew(() =>
                                {
                                    updateFormConnect?.Invoke(true, dlpWriteParam.GetToWrite(false, dlpWriteParam.NeedUpdate, dlpWriteParam.CurrentPass));
                                    managerConnectEvent.CallResultWriteConfig(true, dlpWriteParam.GetToWrite(false, dlpWriteParam.NeedUpdate, dlpWriteParam.CurrentPass));
                                }, cancellationTokenSource.Token, TaskCreationOptions.None, uiTaskScheduler);
                            }
                            else
                            {
                                _ = Task.Factory.StartNew(() =>
                                {
                                    managerConnectEvent.CallResultWriteConfig(false, null);
                                }, cancellationTokenSource.Token, TaskCreationOptions.None, uiTaskScheduler);
                            }
                        }
                    }
                    else
                    {
                        // Any other type goes to the sub-handlers in array order, and the first
                        // one that returns true consumes it.
                        for (int i = 0; i < _arrayDevicesConnectHandler.Length; i++)
                        {
                            if (_arrayDevicesConnectHandler[i].ParseListAndCallEvents(type, listBuff, LenPacket, cancellationTokenSource.Token))
                                break;
                        }
                    }

                    // Request flags are reset before the next request is chosen. The order of
                    // priority is a queued parameter write, then a config read, then the first
                    // sub-handler with a queued array, then an auto-calibration measurement, then
                    // a plain measurement request.
                    _lsRequest.ResetFlags();
                    byte[]? arrayWriteNext = null;
                    // needWriteParam is set only by the valid-password branch above, so the write
                    // goes out right after a successful check.
                    if (rdlpWriteParam != null && rdlpWriteParam.needWriteParam)
                    {
                        rdlpWriteParam.needWriteParam = false;
                        arrayWriteNext = rdlpWriteParam.WriteParam();
                    }
                    else
                    if (requestParam)
                    {
                        requestParam = false;
                        arrayWriteNext = _lsRequest.ConfigRequest();
                    }
                    else
                    {
                        byte[]? array = null;
                        for(int i = 0; i < _arrayDevicesConnectHandler.Length; i++)
                        {
                            array = _arrayDevicesConnectHandler[i].GetArrayWriteParam();
                            if (array != null)
                                break;
                        }
                        if (array != null)
                            arrayWriteNext = array;
                        else
                        if (modeAutoCalibration.WaitOne(0))
                            arrayWriteNext = AutoTarePoint.RequestMeasuringAutoCalibration();
                        else
                            arrayWriteNext = _lsRequest.RequestMeasuringParam();
                    }

                    // With nothing to send, the loop waits; if no frame arrives, the watchdog
                    // reconnects.
                    if (arrayWriteNext != null)
                    {
                        RequestWriteAsync(TxChar, TxReadyChar, arrayWriteNext, BluetoothService.rts++, cancellationTokenSource.Token).ContinueWith(resTx =>
                        {
                            RequestWriteAsyncLog(resTx.Result);
                        }, cancellationTokenSource.Token);
                    }
                }
            }
            catch (Exception ee)
            {
                Trace.WriteLine("BLE: RxReadyChar " + ee.Message);
            }
        }


        /// <summary>
        /// Appends each notified chunk to the buffer with no framing check; the RX-ready marker
        /// decides where a packet starts and ends.
        /// </summary>
        private void RxChar_ValueUpdated(object? sender, CharacteristicUpdatedEventArgs e)
        {
            try
            {
                listBuff.AddRange(e.Characteristic.Value);
            }
            catch (Exception ee)
            { Trace.WriteLine("BLE: RxChar " + ee.Message); }
        }


        /// <summary>
        /// Outcome of one outgoing request; the only use is logging in RequestWriteAsyncLog.
        /// </summary>
        private class ResultWriteToDevice
        {
            internal bool IsError = false;
            internal string strError = string.Empty;
        }

        /// <summary>
        /// Waits 100 ms, then writes the array in 20-byte chunks and finally writes indexRequest to
        /// the TX-ready characteristic to mark the end of the request. Example: 45 bytes go as
        /// chunks of 20, 20 and 5. Every chunk write sends the whole 20-byte sendBuffer, so the
        /// last write carries 5 new bytes followed by 15 bytes left from the previous chunk.
        /// </summary>
        private async Task<ResultWriteToDevice> RequestWriteAsync(ICharacteristic txChar, ICharacteristic txReadyChar, byte[] array, byte indexRequest, CancellationToken cancellationToken)
        {
            ResultWriteToDevice resultWriteToDevice = new ResultWriteToDevice();
            try
            {
                await Task.Delay(100, cancellationToken);
                byte[] sendBuffer = new byte[20];
                int offsetWr = 0;
                bool IsError = false;
                while (offsetWr < array.Length)
                {
                    int count = array.Length - offsetWr;
                    if (count > 20)
                        count = 20;
                    Array.Copy(array, offsetWr, sendBuffer, 0, count);
                    offsetWr += count;
                    // Polls CanWrite about every millisecond; this delay does not observe the
                    // cancellation token.
                    while (!txChar.CanWrite)
                    {
                        await Task.Delay(1);
                    }
                    int errorCode = await txChar.WriteAsync(sendBuffer, cancellationToken);
                    // A non-zero result from WriteAsync stops the loop, and the end marker is not
                    // sent.
                    if (errorCode != 0)
                    {
                        Console.WriteLine("WriteAsync errorCode: " + errorCode.ToString());
                        IsError = true;
                        break;
                    }
                }
                if (!IsError)
                {
                    while (!txChar.CanWrite)
                    {
                        await Task.Delay(1);
                    }
                    await txReadyChar.WriteAsync(new byte[] { indexRequest }, cancellationToken);
                }
                else
                {
                    resultWriteToDevice.IsError = true;
                    resultWriteToDevice.strError = "Не удалось всё передать";
                }
            }
            catch (Exception ee)
            {
                resultWriteToDevice.IsError = true;
                resultWriteToDevice.strError = ee.Message;
            }
            return resultWriteToDevice;
        }

        /// <summary>
        /// Outcome of one connect attempt; the TX characteristics are set only when all four
        /// characteristics were found.
        /// </summary>
        private class ResultConnectToDevice
        {
            internal bool IsError = false;
            internal ICharacteristic? _TxReadyChar = null;
            internal ICharacteristic? _TxChar = null;
            internal string strError = string.Empty;
        }
        /// <summary>
        /// Drops any old connection and old notification handlers, connects, finds the four
        /// characteristics and subscribes to RX and ready. Exceptions and failures become IsError
        /// results with strError.
        /// </summary>
        private async Task<ResultConnectToDevice> ConnectToDevice(IDevice connectedDevice, CancellationToken cancellationToken)
        {
            ResultConnectToDevice resultConnectToDevice = new ResultConnectToDevice();
            try
            {

                // A device that is still connected is disconnected first, with a 5 ms pause before
                // reconnecting.
                if (adapter.ConnectedDevices.Contains(connectedDevice))
                {
                    await adapter.DisconnectDeviceAsync(connectedDevice);
                    await Task.Delay(5);
                }

                // IsConnect stays true only when no earlier subscriptions exist, meaning the first
                // attempt. On later attempts it becomes false, and the old handlers are detached
                // so they do not fire twice.
                bool IsConnect = true;
                if (_RxCharThr != null)
                {
                    _RxCharThr.ValueUpdated -= RxChar_ValueUpdated;
                    _RxCharThr = null;
                    IsConnect = false;
                }
                if (_RxReadyCharThr != null)
                {
                    _RxReadyCharThr.ValueUpdated -= RxReadyChar_ValueUpdated;
                    _RxReadyCharThr = null;
                    IsConnect = false;
                }

                IDevice device;
                // The first attempt, or any attempt on Android, connects the existing IDevice with
                // autoConnect off and BLE transport forced. Later attempts on other platforms
                // reconnect by Id through ConnectToKnownDeviceAsync.
                if (IsConnect || DeviceInfo.Platform == DevicePlatform.Android)
                {
                    await adapter.ConnectToDeviceAsync(connectedDevice,
                        new ConnectParameters(false, true, ConnectionParameterSet.None),
                        cancellationToken: cancellationToken);
                    device = connectedDevice;
                }
                else
                {
                    device = await adapter.ConnectToKnownDeviceAsync(connectedDevice.Id, cancellationToken: cancellationToken);
                }

                if (device.State == DeviceState.Connected)
                {
                    // All four characteristics come from this one service.
                    IService _StringService = await device.GetServiceAsync(STR_UUID, cancellationToken);

                    _RxReadyCharThr = await _StringService.GetCharacteristicAsync(RX_READY_CHAR_UUID);
                    ICharacteristic? _TxReadyChar = await _StringService.GetCharacteristicAsync(TX_READY_CHAR_UUID);
                    ICharacteristic? _TxChar = await _StringService.GetCharacteristicAsync(TX_CHAR_UUID);
                    _RxCharThr = await _StringService.GetCharacteristicAsync(RX_CHAR_UUID);

                    // All four must be present; otherwise the attempt fails with no handlers
                    // attached.
                    if (_RxReadyCharThr != null && _TxReadyChar != null && _TxChar != null && _RxCharThr != null)
                    {
                        resultConnectToDevice._TxReadyChar = _TxReadyChar;
                        resultConnectToDevice._TxChar = _TxChar;
                        // Handlers are attached before notifications start, so no early value is
                        // missed. The fields keep the references so the next attempt can detach
                        // them, even if CanUpdate turns out false.
                        _RxCharThr.ValueUpdated += RxChar_ValueUpdated;
                        _RxReadyCharThr.ValueUpdated += RxReadyChar_ValueUpdated;
                        if (_RxCharThr.CanUpdate && _RxReadyCharThr.CanUpdate)
                        {
                            await _RxCharThr.StartUpdatesAsync();
                            await _RxReadyCharThr.StartUpdatesAsync();
                        }
                        else
                        {
                            resultConnectToDevice.IsError = true;
                            resultConnectToDevice.strError = "Не смог запустить StartUpdatesAsync";
                        }
                    }
                    else
                    {
                        resultConnectToDevice.IsError = true;
                        resultConnectToDevice.strError = "Не все компаненты найдены";
                    }
                }
                else
                {
                    resultConnectToDevice.IsError = true;
                    resultConnectToDevice.strError = "Подключиться не удалось";
                }

            }
            catch (Exception ee)
            {
                resultConnectToDevice.strError = ee.Message;
                resultConnectToDevice.IsError = true;
            }
            return resultConnectToDevice;
        }

        /// <summary>
        /// Watchdog callback. If at least one valid frame arrived since the last tick, it clears
        /// the flag, refreshes RSSI and returns true. Otherwise it logs the interval, for example
        /// 5000 ms, and starts a new connection, which arms its own timer. It returns false when it
        /// reconnects or once the handler is closed.
        /// </summary>
        private bool CheckConnectBle(CrossTimer sender)
        {
            if (!IsClose)
            {
                if (IsCheckConnectBle)
                {
                    IsCheckConnectBle = false;
                    GetRssi(cancellationTokenSource.Token);
                    return true;
                }
                else
                {
                    double val = sender.Interval.TotalMilliseconds;
                    _logErrorEvent?.Invoke(false, string.Format("BLE: CheckConnectBle IsCheckConnectBle = false, {0:f0} ms", val));
                    // Cleared before ConnectToDevice, so StopTimerPrinera there does not act on
                    // the timer whose callback is running now.
                    timerPrineraConnectReset = null;
                    ConnectToDevice(_logErrorEvent);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads RSSI asynchronously and raises the event on the UI scheduler; a reconnect that
        /// cancels the token drops it.
        /// </summary>
        private void GetRssi(CancellationToken cancellationToken)
        {
            _baseDeviceBle!.GetRssiAsync().ContinueWith(res =>
            {
                managerConnectEvent.CallUpdateRssiBle(res.Result);
            }, cancellationToken, TaskContinuationOptions.None, uiTaskScheduler);
        }

        /// <summary>
        /// A null result is ignored; errors and successes are only traced.
        /// </summary>
        private void RequestWriteAsyncLog(ResultWriteToDevice? resultWriteToDevice)
        {
            if (resultWriteToDevice != null)
            {
                if (resultWriteToDevice.IsError)
                {
                    Trace.WriteLine("BLE: Ошибка при отправке " + resultWriteToDevice.strError);
                    return;
                }
                Trace.WriteLine(string.Format("[BLE] {0} Отправили успешно", DateTime.Now.TimeOfDay.ToString(@"hh\:mm\:ss")));
            }
        }

        /// <summary>
        /// Stops and forgets the current watchdog; it does nothing when none is armed.
        /// </summary>
        private void StopTimerPrinera()
        {
            timerPrineraConnectReset?.Stop();
            timerPrineraConnectReset = null;
        }
        /// <summary>
        /// Every watchdog calls CheckConnectBle when its interval elapses.
        /// </summary>
        private CrossTimer CreateTimerPrinera(TimeSpan interval)
        {
            return CrossTimer.CreateTimerAndStart(interval, CheckConnectBle);
        }

        /// <summary>
        /// Runs only once. Setting IsClose keeps the next watchdog tick from reconnecting, and
        /// cancelling the token drops pending continuations and UI posts.
        /// </summary>
        public void Dispose()
        {
            if (!IsClose)
            {
                IsClose = true;

                cancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Compares using BaseDeviceBle.Equals and returns false when either side is null.
        /// </summary>
        internal bool IsContain(BaseDeviceBle baseDeviceBle)
        {
            if (_baseDeviceBle != null && baseDeviceBle != null)
                return _baseDeviceBle!.Equals(baseDeviceBle);
            return false;
        }

        /// <summary>
        /// Exposes the shared event manager that the sub-handlers also use.
        /// </summary>
        internal ManagerConnectEvent GetManagerConnectEvent()
        {
            return managerConnectEvent;
        }

        /// <summary>
        /// Returns the device's own text, or an empty string when there is no device.
        /// </summary>
        public override string ToString()
        {
            if (_baseDeviceBle == null)
                return string.Empty;
            return _baseDeviceBle!.ToString();
        }
    }
}
