/*
 * Parameter IDs paired with OFFSET_ values. Some IDs are set directly (0x37, 0x38, 0x39, 0x41,
 * 0x4A). The rest are derived from another ID.
 */
namespace PrineraConsts;
public class TKRDConfigConst
{
    public const byte PARAM_LSWL_COUNT = 0x4A;
    public const byte OFFSET_PARAM_LSWL_COUNT = sizeof(ushort);

    /// <summary>
    /// The LSWL, AMWL and MKWL counts and current numbers run consecutively: 0x4A, 0x4B, 0x4C,
    /// 0x4D, 0x4E, 0x4F.
    /// </summary>
    public const byte PARAM_LSWL_CURRENT_NUM = PARAM_LSWL_COUNT + sizeof(byte);
    public const byte OFFSET_PARAM_LSWL_CURRENT_NUM = sizeof(ushort);

    public const byte PARAM_AMWL_COUNT = PARAM_LSWL_CURRENT_NUM + sizeof(byte);
    public const byte OFFSET_PARAM_AMWL_COUNT = sizeof(ushort);

    public const byte PARAM_AMWL_CURRENT_NUM = PARAM_AMWL_COUNT + sizeof(byte);
    public const byte OFFSET_PARAM_AMWL_CURRENT_NUM = sizeof(ushort);

    public const byte PARAM_MKWL_COUNT = PARAM_AMWL_CURRENT_NUM + sizeof(byte);
    public const byte OFFSET_PARAM_MKWL_COUNT = 0x3;

    public const byte PARAM_MKWL_CURRENT_NUM = PARAM_MKWL_COUNT + sizeof(byte);
    public const byte OFFSET_PARAM_MKWL_CURRENT_NUM = OFFSET_PARAM_MKWL_COUNT;

    public const byte PARAM_BOOL_PARAM = 0x37;
    public const byte OFFSET_PARAM_BOOL_PARAM = 2;

    public const byte PARAM_NET_ADDR_MKWL = 0x41;
    public const byte OFFSET_PARAM_NET_ADDR_MKWL = sizeof(ushort);

    public const byte PARAM_LOGIC_IN_SETTING = PARAM_NET_ADDR_MKWL + sizeof(byte);
    public const byte OFFSET_PARAM_LOGIC_IN_SETTING = 0x2;

    public const byte PARAM_LED_SETTINGS = 0x38;
    public const byte OFFSET_PARAM_LED_SETTINGS = 2;

    /// <summary>
    /// This one steps by the offset, not by one: 0x42 + 2 = 0x44, so 0x43 is skipped.
    /// </summary>
    public const byte PARAM_LOGIC_OUT_SETTING = PARAM_LOGIC_IN_SETTING + OFFSET_PARAM_LOGIC_IN_SETTING;
    public const byte OFFSET_PARAM_LOGIC_OUT_SETTING = 0x2;

    public const byte PARAM_MKWL_SETTINGS = 0x39;
    public const byte OFFSET_PARAM_MKWL_SETTINGS = sizeof(ushort);

    /// <summary>
    /// Continues the chain after MKWL_CURRENT_NUM 0x4F, giving 0x50.
    /// </summary>
    public const byte PARAM_LOGIC_OUT_MKWL_DEF_FIX_DELAY = PARAM_MKWL_CURRENT_NUM + sizeof(byte);
    public const byte OFFSET_PARAM_LOGIC_OUT_MKWL_DEF_FIX_DELAY = 0x3;

}
