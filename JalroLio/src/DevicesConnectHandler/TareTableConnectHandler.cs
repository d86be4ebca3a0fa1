/*
 * Handles the tare table: one method reads the point count, one reads from a start point, and one
 * writes a slice with the current password. Each replaces the single pending TareTableDevice
 * request, which the base class reaches through Sender. Replies under 0xF3 and 0xF8 are both
 * parsed by that request from index 4 and reported through CallUpdateTareTableDevice on the UI
 * scheduler. Reset clears the pending request after the base reset.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PrineraConsts.ClassesSender;
using PrineraConsts.Interfaces;

namespace JalroLio.DevicesConnectHandler
{
    internal class TareTableConnectHandler(JalroLio.Events.ManagerConnectEvent managerConnectEvent, TaskScheduler uiTaskScheduler)
        : BaseDevicesConnectHandler(managerConnectEvent, uiTaskScheduler), JalroLio.InterfacesConnectHandler.ITareTableConnectHandler
    {
        private ClassesSender.TareTableDevice? _ttdWriteParam;

        protected override BaseSender Sender
        {
            get { return _ttdWriteParam as BaseSender; }
        }

        internal override void Reset()
        {
            base.Reset();

            _ttdWriteParam = null;
        }

        #region ContractC2F

        /// <summary>
        /// Чтение кол-ва точек авто тарировки
        /// </summary>
        public void ReadCountTareTableDevice()
        {
            _ttdWriteParam = new ClassesSender.TareTableDevice();
        }

        public void ReadTareTableDevice(uint startPoint)
        {
            // startPoint goes to the request unchanged, with no check against a count read
            // earlier.
            _ttdWriteParam = new ClassesSender.TareTableDevice(startPoint);
        }

        /// <summary>
        /// The write carries the password and a slice described by startPoint and countPoint. It is
        /// encoded differently when the firmware prefix is LSWL.
        /// </summary>
        public void WriteTareTableDevice(string currentPass, TarePoint[] arrayPoint, uint startPoint, uint countPoint)
        {
            // The LSWL test reads PrefixFW when the write is built, so a later prefix change does
            // not affect this request.
            _ttdWriteParam = new ClassesSender.TareTableDevice(currentPass, arrayPoint, startPoint, countPoint, this.PrefixFW == PrineraConsts.TypePrefixFw.LSWL);
        }
        #endregion


        internal override bool ParseListAndCallEvents(byte cmdCode, List<byte> listBuff, int len, CancellationToken cancellationToken)
        {
            switch (cmdCode)
            {
                // Both codes take the same path, and the request object that parses them depends
                // on the last method called, not on the code.
                case 0xF3:
                    if (_ttdWriteParam != null)
                    {
                        var szW = _ttdWriteParam.parsePoint(listBuff, 4, cmdCode, len);

                        // The parsed result is captured by the lambda, and cancellation before the
                        // task runs drops the event.
                        Task.Factory.StartNew(
                                () =>
                                {
                                    _managerConnectEvent.CallUpdateTareTableDevice(szW);
                                }, cancellationToken, TaskCreationOptions.None, _uiTaskScheduler);
                    }
                    return true;

                case 0xF8:
                    if (_ttdWriteParam != null)
                    {
                        var szW = _ttdWriteParam.parsePoint(listBuff, 4, cmdCode, len);

                        Task.Factory.StartNew(
                                () =>
                                {
                                    _managerConnectEvent.CallUpdateTareTableDevice(szW);
                                }, cancellationToken, TaskCreationOptions.None, _uiTaskScheduler);
                    }
                    return true;
            }

            return false;
        }
    }
}
