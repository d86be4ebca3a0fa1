using PrineraConsts;

namespace BelleVan.Classes
{
    /// <summary>
    /// Result of a configuration's Write(): the parameters to send, or the message that says why
    /// they cannot be sent.
    /// </summary>
    public class DeviceBaseParamForWrite
    {
        public bool IsOk { get; private set; }
        public DeviceBaseParam DeviceBaseParam { get; private set; }
        public string ErrorMessage { get; private set; } = string.Empty;

        public DeviceBaseParamForWrite(string errorMessage)
        {
            IsOk = false;
            ErrorMessage = errorMessage;
        }

        public DeviceBaseParamForWrite(DeviceBaseParam deviceBaseParam)
        {
            IsOk = true;
            DeviceBaseParam = deviceBaseParam;
        }
    }
}
