using JalroLio.ClassesSender;
using JalroLio.Events;
using System.Collections.Generic;
using JalroLio.InterfacesConnectHandler;
using System.Threading.Tasks;
using System.Threading;
using PrineraConsts.Interfaces;

namespace JalroLio.DevicesConnectHandler
{
    /// <summary>
    /// Requests a tare point by number and passes the parsed reply to the event manager on the UI
    /// scheduler.
    /// </summary>
    internal class AutoCalibrationConnectHandler : BaseDevicesConnectHandler, IAutoCalibrationConnectHandler
    {
        private AutoTarePoint _atpWriteParam;

        protected override PrineraConsts.ClassesSender.BaseSender Sender => _atpWriteParam;
        internal AutoCalibrationConnectHandler(ManagerConnectEvent managerConnectEvent, TaskScheduler uiTaskScheduler) : base(managerConnectEvent, uiTaskScheduler)
        {
        }

        /// <summary>
        /// Dropping the request means a later REQUEST_READ_POINT_AUTO_TARE reply is used up but not
        /// reported.
        /// </summary>
        internal override void Reset()
        {
            base.Reset();
            _atpWriteParam = null;
        }
        /// <summary>
        /// Sending happens on the next GetArrayWriteParam call; this only queues the request.
        /// </summary>
        public void GetTarePoint(byte readNumber)
        {
            _atpWriteParam = new AutoTarePoint(readNumber);
        }
        internal override bool ParseListAndCallEvents(byte cmdCode, List<byte> listBuff, int len, CancellationToken cancellationToken)
        {
            // Returns true for this reply code even when no request is pending, so the reply is
            // treated as handled and not passed on.
            if (cmdCode == (byte)TypeCMD.REQUEST_READ_POINT_AUTO_TARE)
            {
                if (_atpWriteParam != null)
                {
                    var tp = _atpWriteParam.parsePoint(listBuff, 4);
                    // Raised on the UI scheduler so event handlers can touch the interface
                    // directly.
                    Task.Factory.StartNew(() => _managerConnectEvent.CallUpdateTarePoint(tp), cancellationToken, TaskCreationOptions.None, _uiTaskScheduler);
                }
                return true;
            }
            return false;
        }
    }
}
