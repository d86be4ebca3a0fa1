/*
 * Reads the receiver device table, using one command code for both the count and the point
 * requests. Each read method replaces the pending DeviceItemsTableInReceiver request, which the
 * base class reaches through Sender. Each reply is parsed with that request and reported through
 * CallUpdateDeviceItemsTableInReceiver on the UI scheduler. Reset clears the pending request after
 * the base reset.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PrineraConsts.ClassesSender;
using PrineraConsts.Interfaces;

namespace JalroLio.DevicesConnectHandler
{
    /// <summary>
    /// Reads the full receiver device table using CMD_READ_ALL. It has only read methods and no
    /// write or clear.
    /// </summary>
    internal class ReceiverTablesAllConnectHandler(JalroLio.Events.ManagerConnectEvent managerConnectEvent, TaskScheduler uiTaskScheduler)
        : BaseDevicesConnectHandler(managerConnectEvent, uiTaskScheduler), JalroLio.InterfacesConnectHandler.IReceiverTablesAllConnectHandler
    {
        private ClassesSender.DeviceItemsTableInReceiver? _ditirWriteParam;

        protected override BaseSender Sender
        {
            get { return _ditirWriteParam as BaseSender; }
        }


        internal override void Reset()
        {
            base.Reset();

            _ditirWriteParam = null;
        }

        #region ContractC2F

        public void ReadCountTableReceiver()
        {
            // The count request has no index or count, while the point request below adds them;
            // both share CMD_READ_ALL, so a reply is decoded by whichever of the two was created
            // last.
            _ditirWriteParam = new ClassesSender.DeviceItemsTableInReceiver(ClassesSender.DeviceItemsTableInReceiver.CMD_READ_ALL);
        }

        public void ReadPointTableReceiver(int indexPoint, int countPoints)
        {
            // indexPoint and countPoints go to the request as given, with no range check here.
            _ditirWriteParam = new ClassesSender.DeviceItemsTableInReceiver(ClassesSender.DeviceItemsTableInReceiver.CMD_READ_ALL, indexPoint, countPoints);
        }
        #endregion


        /// <summary>
        /// CMD_READ_ALL is consumed even with no pending request, but an event is raised only when
        /// a request exists to parse it.
        /// </summary>
        internal override bool ParseListAndCallEvents(byte cmdCode, List<byte> listBuff, int len, CancellationToken cancellationToken)
        {
            switch (cmdCode)
            {
                case ClassesSender.DeviceItemsTableInReceiver.CMD_READ_ALL:
                    if (_ditirWriteParam != null)
                    {
                        // Parsing starts at index 4 of the list and uses the received command code
                        // and length.
                        var szW = _ditirWriteParam.parsePoint(listBuff, 4, cmdCode, len);

                        Task.Factory.StartNew(
                                () =>
                                {
                                    _managerConnectEvent.CallUpdateDeviceItemsTableInReceiver(szW);
                                }, cancellationToken, TaskCreationOptions.None, _uiTaskScheduler);
                    }
                    return true;
            }

            return false;
        }
    }
}
