/*
 * Indexes 0 to 4 for MB control items, MB_EN through RF_MISS_MSG.
 */
namespace MauiLibraryNfc.St25Sdk;

internal enum ST25DVMBControl
{
    MB_EN = 0x00,
    HOST_PUT_MSG = 0x01,
    RF_PUT_MSG = 0x02,
    HOST_MISS_MSG = 0x03,
    RF_MISS_MSG = 0x04
}
