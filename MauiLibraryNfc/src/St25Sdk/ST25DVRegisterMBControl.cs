/*
 * Two indexes for this register: MB_MODE at 0, RFU at 1.
 */
namespace MauiLibraryNfc.St25Sdk;

internal enum ST25DVRegisterMBControl
{
    MB_MODE = 0x00,
    RFU = 0x01
}
