/*
 * Codes telling whether a register is read-only or read-write.
 */
namespace MauiLibraryNfc.St25Sdk;

internal enum RegisterAccessRights
{
    REGISTER_READ_ONLY = 0x00,
    REGISTER_READ_WRITE = 0x01
}
