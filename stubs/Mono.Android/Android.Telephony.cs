// Stand-in for Mono.Android's Android.Telephony: the phone's mobile network as a host sets it (no SIM by default).
namespace Android.Telephony;

public enum NetworkType
{
    Unknown = 0,
    Gprs = 1,
    Edge = 2,
    Umts = 3,
    Cdma = 4,
    Evdo0 = 5,
    EvdoA = 6,
    OneXrtt = 7,
    Hsdpa = 8,
    Hsupa = 9,
    Hspa = 10,
    Iden = 11,
    EvdoB = 12,
    Lte = 13,
    Ehrpd = 14,
    Hspap = 15,
    Gsm = 16,
    TdScdma = 17,
    Iwlan = 18,
    Nr = 20,
}

public class SignalStrength : Java.Lang.Object
{
    public SignalStrength(int level) => Level = level;

    /// <summary>0 (none) to 4 (great).</summary>
    public int Level { get; }
}

public class TelephonyManager : Java.Lang.Object
{
    public string? NetworkOperatorName { get; set; } = string.Empty;

    public NetworkType DataNetworkType { get; set; } = NetworkType.Unknown;

    public SignalStrength? SignalStrength { get; set; }
}
