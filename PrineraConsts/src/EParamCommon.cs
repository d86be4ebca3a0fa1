namespace PrineraConsts;

/// <summary>
/// Codes of the writable fields every device has (code byte + value). They must differ from the
/// read-only codes below and from every family's field codes, since the base fields are parsed first.
/// </summary>
public enum EParamCommonWrite : byte
{
    GetSetPass = 18,            // 8 bytes, new password
    BluetoothPassword = 18,     // the password field as echoed in a reply
    GetSetAirMode = 43,         // 1 byte, StatusWirelessSensor
    GetSetBtId = 44,            // 7 ASCII bytes
    GetSetPin = 47,             // 4 ASCII bytes
    OptionPRINERAMonitor = 48,  // 1 byte: bit0 PIN enabled, bit1 old advertising
}

/// <summary>
/// Codes of the read-only fields of a parameter reply.
/// </summary>
public enum EParamCommonRespons : byte
{
    BluetoothPassword = 18,     // 8 bytes, sent only when the password was accepted
    ProcId = 19,                // u32
    GetSerial = 20,             // u32
    Status = 21,                // u32
    VersoinFW = 22,             // 16 ASCII bytes, zero-padded, e.g. "LSWL-3.12"
    DevFlags = 28,              // u32
    Temperature = 42,           // s8
}

/// <summary>
/// Angle sensor level-zero fields.
/// </summary>
public enum ETypeGosPassword : byte
{
    LEVEL_ZERO = TKAMConfigConst.PARAM_SET_ZERO,
    // A password change is the common password field.
    CHANGE_PASSWORD_LEVEL_ZERO = EParamCommonWrite.GetSetPass,
}

public enum ELevelZero : byte
{
    WARNING_POWER_UP = 1,
}

/// <summary>
/// Bits of the devFlags field (bits 2..4 hold the tube length).
/// </summary>
[Flags]
public enum DeviceFlags : uint
{
    DeviceDisableSensors = 0x01,
}

public interface IDataStruct
{
}

public enum ChartId
{
    None,
}
