namespace PrineraConsts;

/// <summary>
/// Stored as a byte; values after DstOff count up, so DstWork is 4.
/// </summary>
public enum StatusWirelessSensor : byte
{
    DstDeactivate = 0,  // пустой статус
    DstOff = 1,         // простое (выключен)
    DstConfigure,       // простой, с активёнными    конфигурациями 
    DstTare,            // тарировка
    DstWork,			// активен
}
