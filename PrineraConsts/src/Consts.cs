/*
 * Consts gives the byte that opens each field, and LengthCmd gives that field's total length under
 * the same member name. So the value after a code is the LengthCmd entry minus the code byte.
 * Every CMD_RD_WR_ code has a length entry. CMD_RD_AUTO_TARE_PARAM_IMP is the only read-only code
 * that has one; the other CMD_RD_ codes have none.
 */
namespace PrineraConsts;

/// <summary>
/// Field codes of the fuel level sensors (AGLS, LSWL, PRINERA). Each field is code + value;
/// LengthCmd gives the whole field length. The codes differ from the common fields' codes and from
/// 15 and 25 (skipped records).
/// </summary>
public static class Consts
{
    public const byte CMD_RD_WR_ADDR = 0x00;
    public const byte CMD_RD_WR_PROTOCOL = 0x01;
    public const byte CMD_RD_WR_SPEED_BYTE = 0x02;
    public const byte CMD_RD_WR_FULLTANK = 0x03;
    public const byte CMD_RD_WR_EMPTY = 0x04;
    public const byte CMD_RD_WR_AVERAGE_TIME = 0x05;
    public const byte CMD_RD_FREQ_AVARAGE = 0x06;
    public const byte CMD_RD_FREQ_NOT_COMP = 0x07;
    public const byte CMD_RD_WR_AS_SEND_INTERVAL = 0x08;
    public const byte CMD_RD_LEVEL_TANK = 0x09;
    public const byte CMD_RD_WR_AS_MEASUREMENT_INTERVAL = 0x0A;
    public const byte CMD_RD_WR_BM_ACTIVATE = 0x0B;
    public const byte CMD_RD_FREQ = 0x0D;
    public const byte CMD_RD_WR_TYPE_AVERAGING = 0x0E;
    public const byte CMD_RD_WR_FLOAT_FULLTANK = 0x10;
    public const byte CMD_RD_WR_FLOAT_EMPTY = 0x11;
    /// <summary>
    /// 0x17 and 0x18 are 23 and 24, just above the common codes 18 to 22.
    /// </summary>
    public const byte CMD_RD_STAT_POWER_BT = 0x17;
    public const byte CMD_RD_STAT_COMP = 0x18;
    public const byte CMD_RD_WR_OUT_FORMAT = 0x1A;
    /// <summary>
    /// From here most codes are written in decimal. 27 to 32 are 0x1B to 0x20, 36 to 38 are 0x24 to
    /// 0x26, 46 is 0x2E, and 56 and 57 are 0x38 and 0x39. Compare in one base when checking a new
    /// code for a clash.
    /// </summary>
    public const byte CMD_RD_WR_ERR = 27;
    public const byte CMD_RD_WR_PERFORMANCE_PULSE = 29;
    public const byte CMD_RD_ROLL = 30;
    public const byte CMD_RD_TANGAGE = 31;
    public const byte CMD_RD_OUT_FREQ = 32;
    public const byte CMD_RD_WR_OUT_FREQ_MODE = 0x22;
    public const byte CMD_RD_WR_RANGE_OUT = 0x23;
    public const byte CMD_RD_WR_AUTO_TARE_PARAMS = 36;
    public const byte CMD_RD_WR_AUTO_TARE_START = 37;
    public const byte CMD_RD_AUTO_TARE_PARAM_IMP = 38;
    public const byte CMD_RD_WR_AUTO_ISSUE = 0x29;
    public const byte CMD_RD_WR_RANGE_MA = 46;
    public const byte CMD_RD_VOLTAGE = 56;
    public const byte CMD_RD_ANGLE_VERT = 57;
}

/// <summary>
/// Field lengths (code byte + value) of the Consts codes.
/// </summary>
public static class LengthCmd
{
    /// <summary>
    /// The value length is the entry minus one. For example, 2 leaves one value byte, 3 leaves two
    /// and 5 leaves four, so CMD_RD_WR_FULLTANK carries four bytes after its code.
    /// </summary>
    public const byte CMD_RD_WR_ADDR = 2;
    public const byte CMD_RD_WR_PROTOCOL = 2;
    public const byte CMD_RD_WR_SPEED_BYTE = 5;
    public const byte CMD_RD_WR_FULLTANK = 5;
    public const byte CMD_RD_WR_EMPTY = 5;
    public const byte CMD_RD_WR_AVERAGE_TIME = 3;
    public const byte CMD_RD_WR_AS_SEND_INTERVAL = 3;
    public const byte CMD_RD_WR_AS_MEASUREMENT_INTERVAL = 3;
    public const byte CMD_RD_WR_BM_ACTIVATE = 2;
    public const byte CMD_RD_WR_TYPE_AVERAGING = 2;
    public const byte CMD_RD_WR_FLOAT_FULLTANK = 3;
    public const byte CMD_RD_WR_FLOAT_EMPTY = 3;
    public const byte CMD_RD_WR_OUT_FORMAT = 2;
    public const byte CMD_RD_WR_ERR = 5;
    public const byte CMD_RD_WR_PERFORMANCE_PULSE = 5;
    public const byte CMD_RD_WR_OUT_FREQ_MODE = 2;
    public const byte CMD_RD_WR_RANGE_OUT = 2;
    /// <summary>
    /// This is the longest field: the code byte and 33 value bytes.
    /// </summary>
    public const byte CMD_RD_WR_AUTO_TARE_PARAMS = 34;
    public const byte CMD_RD_WR_AUTO_TARE_START = 5;
    /// <summary>
    /// This is the only read-only code given a length.
    /// </summary>
    public const byte CMD_RD_AUTO_TARE_PARAM_IMP = 5;
    public const byte CMD_RD_WR_AUTO_ISSUE = 5;
    public const byte CMD_RD_WR_RANGE_MA = 5;
}
