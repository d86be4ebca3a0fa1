/*
 * Two modes, RF_DISABLE at 0 and RF_SLEEP at 1.
 */
namespace MauiLibraryNfc.St25Sdk;

internal enum RfManagementMode
{
    RF_DISABLE = 0,
    RF_SLEEP = 1
}
