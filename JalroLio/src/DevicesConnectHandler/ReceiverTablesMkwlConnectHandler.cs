/*
 * Reads, clears and writes a receiver marker table, with command 0x24 for reads and 0x25 for clear
 * and write. Each method replaces the pending MarkerItemsTableInReceiver request, which the base
 * class reaches through Sender. Replies to either code are parsed by it with ParsePoint and
 * reported on the UI scheduler through the same CallUpdateDeviceItemsTableInReceiver event the
 * device-table handlers use.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PrineraConsts.ClassesSender;
using PrineraConsts.Interfaces;

namespace JalroLio.DevicesConnectHandler
{
    internal class ReceiverTablesMkwlConnectHandler(JalroLio.Events.ManagerConnectEvent managerConnectEvent, TaskScheduler uiTaskScheduler)
        : BaseDevicesConnectHandler(managerConnectEvent, uiTaskScheduler), JalroLio.InterfacesConnectHandler.IReceiverTablesConnectHandler
    {
        private ClassesSender.MarkerItemsTableInReceiver? _mitirWriteParam;

        protected override BaseSender Sender
        {
            get { return _mitirWriteParam as BaseSender; }
        }


        internal override void Reset()
        {
            base.Reset();

            _mitirWriteParam = null;
        }

        #region ContractC2F

        public void ReadCountTableReceiver()
        {
            _mitirWriteParam = new ClassesSender.MarkerItemsTableInReceiver((byte)0x24);
        }

        public void ReadPointTableReceiver(int indexPoint, int countPoints)
        {
            // The index and count reach the request unchecked and reuse the read code of the count
            // request.
            _mitirWriteParam = new ClassesSender.MarkerItemsTableInReceiver((byte)0x24, indexPoint, countPoints);
        }

        public void WriteClearTableReceiver()
        {
            // Built with the write code and no items, which makes it a clear.
            _mitirWriteParam = new ClassesSender.MarkerItemsTableInReceiver((byte)0x25);
        }

        /// <summary>
        /// Only MarkerItemInReceiver entries are kept, so nulls and other item types are skipped;
        /// one marker among four items gives a one-item write. If nothing matches, including an
        /// empty array, no new request is built and the previous one stays pending.
        /// </summary>
        public void WritePointTableReceiver(BaseItemInReceiver[] points)
        {
            List<MarkerItemInReceiver> tempList = new List<MarkerItemInReceiver>();

            for (int i = 0; i < points.Length; i++)
            {
                if (points[i] as MarkerItemInReceiver != null)
                {
                    tempList.Add(points[i] as MarkerItemInReceiver);
                }
            }

            if (tempList.Count > 0)
            {
                _mitirWriteParam = new ClassesSender.MarkerItemsTableInReceiver((byte)0x25, tempList.ToArray());
            }
        }
        #endregion


        internal override bool ParseListAndCallEvents(byte cmdCode, List<byte> listBuff, int len, CancellationToken cancellationToken)
        {
            switch (cmdCode)
            {
                case 0x24:
                case 0x25:
                    // Without a pending request the code is still claimed, but no event is raised.
                    if (_mitirWriteParam != null)
                    {
                        var szW = _mitirWriteParam.ParsePoint(listBuff, 4, cmdCode, len);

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
