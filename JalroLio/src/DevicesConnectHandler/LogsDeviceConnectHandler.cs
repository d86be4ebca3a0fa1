/*
 * Handles device log requests. Each public method replaces the single pending LogsDevice request,
 * which the base class reaches through the Sender override. ParseListAndCallEvents decodes clear
 * and read replies with that request and raises CallUpdateLogsDevice on the UI scheduler. Only the
 * latest request is kept, so a reply is parsed by whichever request was created last. Reset runs
 * the base reset first and then drops the pending request.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PrineraConsts.ClassesSender;
using PrineraConsts.Interfaces;

namespace JalroLio.DevicesConnectHandler
{
    internal class LogsDeviceConnectHandler(JalroLio.Events.ManagerConnectEvent managerConnectEvent, TaskScheduler uiTaskScheduler)
        : BaseDevicesConnectHandler(managerConnectEvent, uiTaskScheduler), JalroLio.InterfacesConnectHandler.ILogsDeviceConnectHandler
    {
        /// <summary>
        /// Null until a request method is called, and again after Reset; while null, replies are
        /// consumed without raising an event.
        /// </summary>
        private ClassesSender.LogsDevice? _ldWriteParam;

        protected override BaseSender Sender
        {
            get { return _ldWriteParam as BaseSender; }
        }

        internal override void Reset()
        {
            base.Reset();

            _ldWriteParam = null;
        }

        #region ContractC2F

        /// <summary>
        /// Builds a clear request from the current password and device number, replacing any
        /// pending request.
        /// </summary>
        public void ClearLogsDevice(string currentPass, uint numberDevice)
        {
            _ldWriteParam = new ClassesSender.LogsDevice(currentPass, numberDevice);
        }

        public void ReadCountLogsDevice()
        {
            _ldWriteParam = new ClassesSender.LogsDevice();
        }

        public void ReadLogsDevice(uint startPoint)
        {
            // The flag tells the request whether the connected firmware prefix is LSWL, so
            // the same start point can be encoded differently per firmware.
            _ldWriteParam = new ClassesSender.LogsDevice(startPoint, this.PrefixFW == PrineraConsts.TypePrefixFw.LSWL);
        }
        #endregion


        internal override bool ParseListAndCallEvents(byte cmdCode, List<byte> listBuff, int len, CancellationToken cancellationToken)
        {
            switch (cmdCode)
            {
                case ClassesSender.LogsDevice.CMD_CLEAR_LOGS:
                    if (_ldWriteParam != null)
                    {
                        // The payload is read from index 4 of the received list, and len is passed
                        // through unchanged.
                        var szW = _ldWriteParam.parseLogs(listBuff, 4, cmdCode, len);

                        // Parsing happens on the calling thread and only the event call is posted
                        // to the UI scheduler; a token cancelled before the task starts skips the
                        // event.
                        Task.Factory.StartNew(
                                () =>
                                {
                                    _managerConnectEvent.CallUpdateLogsDevice(szW);
                                }, cancellationToken, TaskCreationOptions.None, _uiTaskScheduler);
                    }
                    return true;

                case ClassesSender.LogsDevice.CMD_READ_LOGS:
                    if (_ldWriteParam != null)
                    {
                        var szW = _ldWriteParam.parseLogs(listBuff, 4, cmdCode, len);

                        Task.Factory.StartNew(
                                () =>
                                {
                                    _managerConnectEvent.CallUpdateLogsDevice(szW);
                                }, cancellationToken, TaskCreationOptions.None, _uiTaskScheduler);
                    }
                    return true;
            }

            return false;
        }
    }
}
