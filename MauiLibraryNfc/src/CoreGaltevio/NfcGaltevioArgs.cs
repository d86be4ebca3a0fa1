using PrineraConsts;

namespace MauiLibraryNfc.CoreGaltevio;

/// <summary>
/// Outcome of a write or password check: the operation, the parameters it used, and the error
/// text when it failed.
/// </summary>
public class NfcGaltevioArgs : EventArgs
{
    public NfcGaltevioArgs(bool isSuccess, NfcTkwIlteration typeCommnad, DeviceBaseParam nfcDeviceParam, string messageError)
    {
        IsSuccess = isSuccess;
        TypeCommnad = typeCommnad;
        NfcDeviceParam = nfcDeviceParam;
        MessageError = messageError;
    }

    public bool IsSuccess { get; }
    public NfcTkwIlteration TypeCommnad { get; }
    public DeviceBaseParam NfcDeviceParam { get; }
    public string MessageError { get; }
}
