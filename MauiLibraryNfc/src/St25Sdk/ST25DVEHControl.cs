/*
 * Indexes 0 to 3, one per control item, EH_EN through VCC_ON.
 */
namespace MauiLibraryNfc.St25Sdk;

internal enum ST25DVEHControl
{
    EH_EN = 0x00,
    EH_ON = 0x01,
    FIELD_ON = 0x02,
    VCC_ON = 0x03
}
