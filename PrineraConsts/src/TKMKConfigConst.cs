/*
 * Parameter IDs paired with OFFSET_ values of 2, 3 or 9. The IDs are chained from
 * PARAM_TURN_ACCELEROMETER = 0x3A, each one more than the one before. This gives GROUP 0x3B
 * through LNG 0x42.
 */
namespace PrineraConsts;
public class TKMKConfigConst
{
    public const byte PARAM_GROUP = PARAM_TURN_ACCELEROMETER + sizeof(byte);
    public const byte OFFSET_PARAM_GROUP = sizeof(ushort);

    public const byte PARAM_POWER = PARAM_GROUP + sizeof(byte);
    public const byte OFFSET_PARAM_POWER = sizeof(ushort);

    public const byte PARAM_ADV_FORMAT = PARAM_POWER + sizeof(byte);
    public const byte OFFSET_PARAM_ADV_FORMAT = sizeof(ushort);

    public const byte PARAM_LEGACY_COMPATIBILITY_MODE = PARAM_ADV_FORMAT + sizeof(byte);
    public const byte OFFSET_PARAM_LEGACY_COMPATIBILITY_MODE = sizeof(ushort);

    public const byte PARAM_TURN_ACCELEROMETER = 0x3A;
    public const byte OFFSET_PARAM_TURN_ACCELEROMETER = sizeof(ushort);

    /// <summary>
    /// A const may use one declared later, so the chain follows the references rather than source
    /// order: LEGACY 0x3E gives MOVE 0x3F.
    /// </summary>
    public const byte PARAM_SEND_INTERVAL_MOVE = PARAM_LEGACY_COMPATIBILITY_MODE + sizeof(byte);
    public const byte OFFSET_PARAM_SEND_INTERVAL_MOVE = 0x3;

    public const byte PARAM_SEND_INTERVAL_OUT_RANGE = PARAM_SEND_INTERVAL_MOVE + sizeof(byte);
    public const byte OFFSET_PARAM_SEND_INTERVAL_OUT_RANGE = OFFSET_PARAM_SEND_INTERVAL_MOVE;

    public const byte PARAM_LAT = PARAM_SEND_INTERVAL_OUT_RANGE + sizeof(byte);
    public const byte OFFSET_PARAM_LAT = 0x9;

    public const byte PARAM_LNG = PARAM_LAT + sizeof(byte);
    public const byte OFFSET_PARAM_LNG = OFFSET_PARAM_LAT;
}
