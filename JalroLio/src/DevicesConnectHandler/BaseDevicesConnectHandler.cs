/*
 * Holds the event manager and UI task scheduler that a device handler needs, plus a firmware
 * prefix that callers set. ParseListAndCallEvents returns false by default, which means the reply
 * is not handled. GetArrayWriteParam hands out the subclass Sender's request bytes at most once
 * per request: it clears needWriteParam before calling WriteParam, so later calls return null
 * until the flag is set again.
 */
using JalroLio.Events;
using JalroLio.InterfacesConnectHandler;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PrineraConsts;

namespace JalroLio.DevicesConnectHandler
{
    internal class BaseDevicesConnectHandler
    {
        protected TaskScheduler _uiTaskScheduler;
        protected ManagerConnectEvent _managerConnectEvent;

        internal TypePrefixFw PrefixFW { get; private set; }



        /// <summary>
        /// Null unless a subclass overrides it, so GetArrayWriteParam returns null for a handler
        /// without a sender.
        /// </summary>
        protected virtual PrineraConsts.ClassesSender.BaseSender Sender { get; }

        internal BaseDevicesConnectHandler(ManagerConnectEvent managerConnectEvent, TaskScheduler uiTaskScheduler)
        {
            _managerConnectEvent = managerConnectEvent;
            _uiTaskScheduler = uiTaskScheduler;
        }

        internal virtual void Reset()
        {
        }

        internal void SetPrefixFW(TypePrefixFw prefixFW)
        {
            PrefixFW = prefixFW;
        }

        internal virtual bool ParseListAndCallEvents(byte cmdCode, List<byte> listBuff, int len, CancellationToken cancellationToken)
        {
            return false;
        }
        internal virtual byte[] GetArrayWriteParam()
        {
            if (Sender != null && Sender.needWriteParam)
            {
                Sender.needWriteParam = false;
                return Sender.WriteParam();
            }
            return null;
        }
    }
}
