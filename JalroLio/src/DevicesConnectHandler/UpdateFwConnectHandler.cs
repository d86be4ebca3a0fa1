/*
 * Drives a firmware upload. SendAlfaFw, SendBetaFw and SendReleaseFw each build a start request
 * carrying version, length, CRC and timeT, while SendPieceFw builds a piece request with a
 * caller-chosen operation, an offset, the bytes and the connected firmware prefix. Every method
 * replaces the single pending LoadFwToDevice request, which the base class reaches through Sender.
 * Replies are matched by their operation code, parsed by the pending request from index 4 and
 * reported through CallUpdateLoadFw on the UI scheduler.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PrineraConsts.ClassesSender;
using PrineraConsts.Interfaces;

namespace JalroLio.DevicesConnectHandler
{
    internal class UpdateFwConnectHandler(JalroLio.Events.ManagerConnectEvent managerConnectEvent, TaskScheduler uiTaskScheduler)
        : BaseDevicesConnectHandler(managerConnectEvent, uiTaskScheduler), JalroLio.InterfacesConnectHandler.IUpdateFwConnectHandler
    {
        /// <summary>
        /// Only the latest request is kept, so a reply that arrives after a newer Send call is
        /// parsed by the newer object.
        /// </summary>
        private ClassesSender.LoadFwToDevice? _lftdWriteParam;

        protected override BaseSender Sender
        {
            // Returns null while no request is pending; the as cast itself never throws.
            get { return _lftdWriteParam as BaseSender; }
        }

        internal override void Reset()
        {
            base.Reset();

            // Runs after base.Reset, so the base state is cleared first; a later reply then finds
            // no request and raises nothing.
            _lftdWriteParam = null;
        }

        #region ContractC2F

        /// <summary>
        /// Starts an upload with the InfoAlfaFw operation, declaring the total length,
        /// CRC and timeT.
        /// </summary>
        public void SendAlfaFw(string fwVersion, int lenghtFw, uint crcFw, uint timeT)
        {
            _lftdWriteParam = new ClassesSender.LoadFwToDevice(PrineraConsts.TypeCmdOperationWithFw.InfoAlfaFw, fwVersion, lenghtFw, crcFw, timeT);
        }

        /// <summary>
        /// Same as SendAlfaFw but with the InfoBetaFw operation.
        /// </summary>
        public void SendBetaFw(string fwVersion, int lenghtFw, uint crcFw, uint timeT)
        {
            _lftdWriteParam = new ClassesSender.LoadFwToDevice(PrineraConsts.TypeCmdOperationWithFw.InfoBetaFw, fwVersion, lenghtFw, crcFw, timeT);
        }

        /// <summary>
        /// Unlike the start methods, this passes the operation as given and adds the connected
        /// firmware prefix; offsetStepFw and arrayFw go to the request unchecked.
        /// </summary>
        public void SendPieceFw(PrineraConsts.TypeCmdOperationWithFw modeReadWrite, string fwVersion, int offsetStepFw, byte[] arrayFw)
        {
            _lftdWriteParam = new ClassesSender.LoadFwToDevice(
                                modeReadWrite,
                                fwVersion,
                                offsetStepFw,
                                arrayFw,
                                this.PrefixFW);
        }

        /// <summary>
        /// Same start form with the InfoReleaseFw operation.
        /// </summary>
        public void SendReleaseFw(string fwVersion, int lenghtFw, uint crcFw, uint timeT)
        {
            _lftdWriteParam = new ClassesSender.LoadFwToDevice(PrineraConsts.TypeCmdOperationWithFw.InfoReleaseFw, fwVersion, lenghtFw, crcFw, timeT);
        }
        #endregion


        /// <summary>
        /// Six codes form three pairs sharing an operation type: Info/Piece of Release, Beta and
        /// Alfa. Within each pair the Info code passes true and the Piece code false to parseLoadFw.
        /// </summary>
        internal override bool ParseListAndCallEvents(byte cmdCode, List<byte> listBuff, int len, CancellationToken cancellationToken)
        {
            // The case labels are the operation values cast to byte, so those values must fit in a
            // byte and be distinct or the switch does not compile; any other code returns false
            // and stays unclaimed.
            switch (cmdCode)
            {
                // Mapped to InfoReleaseFw with true. PieceReleaseFw uses the same type with
                // false.
                case (byte)PrineraConsts.TypeCmdOperationWithFw.InfoReleaseFw:
                    // No pending request means the reply is claimed but nothing is reported.
                    if (_lftdWriteParam != null)
                    {
                        // Unlike the table handlers, len is not forwarded; the parser gets only
                        // the list, the offset, the operation and the Info flag.
                        var szW = _lftdWriteParam.parseLoadFw(listBuff, 4, PrineraConsts.TypeCmdOperationWithFw.InfoReleaseFw, true);

                        // szW is computed before scheduling, so the UI task reports a value fixed
                        // at parse time even if a newer request then replaces the pending one.
                        Task.Factory.StartNew(
                                () =>
                                {
                                    _managerConnectEvent.CallUpdateLoadFw(szW);
                                }, cancellationToken, TaskCreationOptions.None, _uiTaskScheduler);
                    }
                    return true;

                // Mapped to InfoBetaFw with true. PieceBetaFw is its false counterpart.
                case (byte)PrineraConsts.TypeCmdOperationWithFw.InfoBetaFw:
                    if (_lftdWriteParam != null)
                    {
                        var szW = _lftdWriteParam.parseLoadFw(listBuff, 4, PrineraConsts.TypeCmdOperationWithFw.InfoBetaFw, true);

                        Task.Factory.StartNew(
                                () =>
                                {
                                    _managerConnectEvent.CallUpdateLoadFw(szW);
                                }, cancellationToken, TaskCreationOptions.None, _uiTaskScheduler);
                    }
                    return true;

                // Mapped to InfoAlfaFw with true. PieceAlfaFw is its false counterpart.
                case (byte)PrineraConsts.TypeCmdOperationWithFw.InfoAlfaFw:
                    if (_lftdWriteParam != null)
                    {
                        var szW = _lftdWriteParam.parseLoadFw(listBuff, 4, PrineraConsts.TypeCmdOperationWithFw.InfoAlfaFw, true);

                        Task.Factory.StartNew(
                                () =>
                                {
                                    _managerConnectEvent.CallUpdateLoadFw(szW);
                                }, cancellationToken, TaskCreationOptions.None, _uiTaskScheduler);
                    }
                    return true;

                // Same type as InfoReleaseFw but false. Swapping the flag between paired codes
                // changes what the app is told.
                case (byte)PrineraConsts.TypeCmdOperationWithFw.PieceReleaseFw:
                    if (_lftdWriteParam != null)
                    {
                        var szW = _lftdWriteParam.parseLoadFw(listBuff, 4, PrineraConsts.TypeCmdOperationWithFw.InfoReleaseFw, false);

                        Task.Factory.StartNew(
                                () =>
                                {
                                    _managerConnectEvent.CallUpdateLoadFw(szW);
                                }, cancellationToken, TaskCreationOptions.None, _uiTaskScheduler);
                    }
                    return true;

                // Handled like PieceReleaseFw, with InfoBetaFw as the operation.
                case (byte)PrineraConsts.TypeCmdOperationWithFw.PieceBetaFw:
                    if (_lftdWriteParam != null)
                    {
                        var szW = _lftdWriteParam.parseLoadFw(listBuff, 4, PrineraConsts.TypeCmdOperationWithFw.InfoBetaFw, false);

                        Task.Factory.StartNew(
                                () =>
                                {
                                    _managerConnectEvent.CallUpdateLoadFw(szW);
                                }, cancellationToken, TaskCreationOptions.None, _uiTaskScheduler);
                    }
                    return true;

                // Same type as InfoAlfaFw but false.
                case (byte)PrineraConsts.TypeCmdOperationWithFw.PieceAlfaFw:
                    if (_lftdWriteParam != null)
                    {
                        // All six cases report through the same CallUpdateLoadFw event, so
                        // listeners can tell the replies apart only from the parsed result.
                        var szW = _lftdWriteParam.parseLoadFw(listBuff, 4, PrineraConsts.TypeCmdOperationWithFw.InfoAlfaFw, false);

                        Task.Factory.StartNew(
                                () =>
                                {
                                    _managerConnectEvent.CallUpdateLoadFw(szW);
                                }, cancellationToken, TaskCreationOptions.None, _uiTaskScheduler);
                    }
                    return true;
            }
            // Codes outside the six operations reach this point.
            return false;
        }
    }
}
