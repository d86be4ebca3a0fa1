/*
 * Requests a device reload. ResetDevice creates a ReloaderDevice request that the base class reads
 * through Sender, and the reply is parsed by that request and reported through
 * CallUpdateReloaderDevice on the UI scheduler. Reset drops the pending request after the base
 * reset.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PrineraConsts.ClassesSender;
using PrineraConsts.Interfaces;

namespace JalroLio.DevicesConnectHandler
{
    internal class ToolsDeviceConnectHandler(JalroLio.Events.ManagerConnectEvent managerConnectEvent, TaskScheduler uiTaskScheduler)
        : BaseDevicesConnectHandler(managerConnectEvent, uiTaskScheduler), JalroLio.InterfacesConnectHandler.IToolsDeviceConnectHandler
    {
        private ClassesSender.ReloaderDevice? _rdWriteParam;

        protected override BaseSender Sender
        {
            get { return _rdWriteParam as BaseSender; }
        }

        internal override void Reset()
        {
            base.Reset();

            _rdWriteParam = null;
        }

        #region ContractC2F

        public void ResetDevice()
        {
            // Each call replaces the pending request with a new instance.
            _rdWriteParam = new ClassesSender.ReloaderDevice();
        }
        #endregion


        /// <summary>
        /// Only CMD_RELOAD is handled. The parser takes no cmdCode or len, just the offset 4
        /// payload start.
        /// </summary>
        internal override bool ParseListAndCallEvents(byte cmdCode, List<byte> listBuff, int len, CancellationToken cancellationToken)
        {
            switch (cmdCode)
            {
                case ClassesSender.ReloaderDevice.CMD_RELOAD:
                    // With no pending request the code is still claimed, and no event is raised.
                    if (_rdWriteParam != null)
                    {
                        var szW = _rdWriteParam.parseReloader(listBuff, 4);

                        // Parsing runs on the calling thread; the UI scheduler only runs the event
                        // call.
                        Task.Factory.StartNew(
                                () =>
                                {
                                    _managerConnectEvent.CallUpdateReloaderDevice(szW);
                                }, cancellationToken, TaskCreationOptions.None, _uiTaskScheduler);
                    }
                    return true;
            }
            return false;
        }
    }
}
