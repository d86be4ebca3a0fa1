/*
 * Indexes 0 to 7 for dynamic GPO settings; index 1 is RF_BUSY_EN instead of RF_ACTIVITY_EN.
 */
namespace MauiLibraryNfc.St25Sdk;

internal enum ST25DVGPODynControl
{
    RF_USER_EN = 0x00,
    RF_BUSY_EN = 0x01,
    RF_INTERRUPT_EN = 0x02,
    FIELD_CHANGE_EN = 0x03,
    RF_PUTMSG_EN = 0x04,
    RF_GETMSG_EN = 0x05,
    RF_WRITE_EN = 0x06,
    GPO_EN = 0x07
}
