/*
 * RF_DISABLE 0 and RF_SLEEP 1 match RfManagementMode's values, and RFU takes 2.
 */
namespace MauiLibraryNfc.St25Sdk;

internal enum ST25DVRegisterRFMngtControl
{
    RF_DISABLE = 0x00,
    RF_SLEEP = 0x01,
    RFU = 0x02
}
