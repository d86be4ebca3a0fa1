/*
 * Eight values, 0 to 7, each named by its three-bit binary pattern.
 */
namespace MauiLibraryNfc.St25Sdk;

internal enum ST25DVITTimeControl
{
    ITIME_000 = 0x00,
    ITIME_001 = 0x01,
    ITIME_010 = 0x02,
    ITIME_011 = 0x03,
    ITIME_100 = 0x04,
    ITIME_101 = 0x05,
    ITIME_110 = 0x06,
    ITIME_111 = 0x07
}
