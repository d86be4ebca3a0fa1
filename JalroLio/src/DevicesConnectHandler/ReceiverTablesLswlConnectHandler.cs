/*
 * Reads, clears and writes a receiver device table, with command 0x20 for reads and 0x21 for clear
 * and write. Each public method replaces the pending DeviceItemsTableInReceiver request, which the
 * base class reaches through Sender. Replies to either code are parsed with it from index 4 and
 * reported through CallUpdateDeviceItemsTableInReceiver on the UI scheduler.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PrineraConsts.ClassesSender;
using PrineraConsts.Interfaces;

namespace JalroLio.DevicesConnectHandler
{
    internal class ReceiverTablesLswlConnectHandler(JalroLio.Events.ManagerConnectEvent managerConnectEvent, TaskScheduler uiTaskScheduler)
        : BaseDevicesConnectHandler(managerConnectEvent, uiTaskScheduler), JalroLio.InterfacesConnectHandler.IReceiverTablesConnectHandler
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
            _ditirWriteParam = new ClassesSender.DeviceItemsTableInReceiver((byte)0x20);
        }

        public void ReadPointTableReceiver(int indexPoint, int countPoints)
        {
            // The index and count are passed on unchecked, and the read code is the same as for
            // the count request.
            _ditirWriteParam = new ClassesSender.DeviceItemsTableInReceiver((byte)0x20, indexPoint, countPoints);
        }

        public void WriteClearTableReceiver()
        {
            // A clear is the write code sent with no items.
            _ditirWriteParam = new ClassesSender.DeviceItemsTableInReceiver((byte)0x21);
        }

        /// <summary>
        /// Filters to DeviceItemInReceiver entries, dropping nulls and other subclasses; two
        /// matching entries out of five yield a two-item write. With no match, including an empty
        /// array, the pending request is not replaced and an earlier one stays in place.
        /// </summary>
        public void WritePointTableReceiver(BaseItemInReceiver[] points)
        {
            List<DeviceItemInReceiver> tempList = new List<DeviceItemInReceiver>();

            for (int i = 0; i < points.Length; i++)
            {
                if (points[i] as DeviceItemInReceiver != null)
                {
                    tempList.Add(points[i] as DeviceItemInReceiver);
                }
            }

            if (tempList.Count > 0)
            {
                _ditirWriteParam = new ClassesSender.DeviceItemsTableInReceiver((byte)0x21, tempList.ToArray());
            }
        }
        #endregion


        internal override bool ParseListAndCallEvents(byte cmdCode, List<byte> listBuff, int len, CancellationToken cancellationToken)
        {
            switch (cmdCode)
            {
                case 0x20:
                case 0x21:
                    if (_ditirWriteParam != null)
                    {
                        // The reply is decoded by the last request built, whatever its code, using
                        // the received code and length.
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
