namespace PrineraConsts;

/// <summary>
/// Prefixes run from 0 to 5 (IUnknown aside). PRINERA is 0, so it is the default value.
/// </summary>
public enum TypePrefixFw
{
    PRINERA = 0,
    LSWL = 1 , // LeakSystemWirelessLora
    AGLS = 2 , // AgroMonitoring
    AMWL = 3 , // AccelerationMonWirelessLora
    MKWL = 4 , // MoveKitWirelessLora
    RDWL = 5 , // RangeDepthWL
    IUnknown = 0xFF, // not known yet: no version read from the device
}
