/*
 * Drives a password reset. GetHash and ResetPassword each replace the single pending
 * RequestResetPassword, which the base class reads through Sender. Replies are parsed with that
 * request: code 0xF0 reports ELoaderCmd through CallResultResetPassword, and 0xF1 reports Hash
 * through CallUpdateGetHash, both on the UI scheduler.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PrineraConsts.ClassesSender;
using PrineraConsts.Interfaces;

namespace JalroLio.DevicesConnectHandler
{
    internal class ResetPasswordConnectHandler(JalroLio.Events.ManagerConnectEvent managerConnectEvent, TaskScheduler uiTaskScheduler)
        : BaseDevicesConnectHandler(managerConnectEvent, uiTaskScheduler), JalroLio.InterfacesConnectHandler.IResetPasswordConnectHandler
    {
        private RequestResetPassword? _rrpWriteParam;

        protected override BaseSender Sender
        {
            get { return _rrpWriteParam as BaseSender; }
        }


        internal override void Reset()
        {
            base.Reset();

            _rrpWriteParam = null;
        }

        #region ContractC2F

        public void GetHash()
        {
            // Builds a request with no data, replacing any reset request still pending.
            _rrpWriteParam = new RequestResetPassword();
        }

        public void ResetPassword(byte[] arrayResetPassword)
        {
            // The caller's byte array goes to the request as given.
            _rrpWriteParam = new RequestResetPassword(arrayResetPassword);
        }
        #endregion


        internal override bool ParseListAndCallEvents(byte cmdCode, List<byte> listBuff, int len, CancellationToken cancellationToken)
        {
            switch (cmdCode)
            {
                case 0xF0:
                    if (_rrpWriteParam != null)
                    {
                        // Unlike the table parsers, this one takes the command code first and no
                        // length; the payload still starts at index 4.
                        var szW = _rrpWriteParam.ParsResetPassword(cmdCode, listBuff, 4);

                        Task.Factory.StartNew(
                                () =>
                                {
                                    // Only ELoaderCmd from the parsed result reaches the event.
                                    _managerConnectEvent.CallResultResetPassword(szW.ELoaderCmd);
                                }, cancellationToken, TaskCreationOptions.None, _uiTaskScheduler);
                    }
                    return true;

                case 0xF1:
                    if (_rrpWriteParam != null)
                    {
                        var szW = _rrpWriteParam.ParsResetPassword(cmdCode, listBuff, 4);

                        Task.Factory.StartNew(
                                () =>
                                {
                                    // Only the Hash part of the result is reported here.
                                    _managerConnectEvent.CallUpdateGetHash(szW.Hash);
                                }, cancellationToken, TaskCreationOptions.None, _uiTaskScheduler);
                    }
                    return true;
            }

            return false;
        }
    }
}
