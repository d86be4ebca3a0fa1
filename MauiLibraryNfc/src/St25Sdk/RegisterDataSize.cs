/*
 * Codes for a register's value width, from 8 to 32 bits.
 */
namespace MauiLibraryNfc.St25Sdk;

internal enum RegisterDataSize
{
    REGISTER_DATA_ON_8_BITS = 0x00,
    REGISTER_DATA_ON_16_BITS = 0x01,
    REGISTER_DATA_ON_24_BITS = 0x02,
    REGISTER_DATA_ON_32_BITS = 0x03
}
