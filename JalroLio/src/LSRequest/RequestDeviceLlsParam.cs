using PrineraConsts;
using PrineraConsts.ClassesSender;

namespace JalroLio.LSRequest
{
    /// <summary>
    /// A pending parameter write. When the parameters ask for it, the first request sent is the
    /// password check (0xF5); the write itself (0xF4) goes once the reply has accepted the password.
    /// </summary>
    internal class RequestDeviceLlsParam : BaseSender
    {
        internal DeviceBaseParam DWriteParam { get; }
        internal bool IsCheckingPass;
        private bool _isPassChecked;

        internal RequestDeviceLlsParam(DeviceBaseParam dWriteParam)
        {
            DWriteParam = dWriteParam;
        }

        public override byte[] WriteParam()
        {
            if (!_isPassChecked && DWriteParam.NeedCheckPass)
            {
                _isPassChecked = true;
                IsCheckingPass = true;
                return DWriteParam.CheckPass();
            }
            return DWriteParam.WriteParam();
        }
    }
}
