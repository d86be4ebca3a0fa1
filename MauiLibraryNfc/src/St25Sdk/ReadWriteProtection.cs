/*
 * Numeric codes for combinations of read and write protection, some requiring a password.
 */
namespace MauiLibraryNfc.St25Sdk;

internal enum ReadWriteProtection
{
    READABLE_AND_WRITABLE = 0x00,
    READABLE_AND_WRITE_PROTECTED_BY_PWD = 0x01,
    READ_AND_WRITE_PROTECTED_BY_PWD = 0x02,
    READ_PROTECTED_BY_PWD_AND_WRITE_IMPOSSIBLE = 0x03,
    READABLE_AND_WRITE_IMPOSSIBLE = 0x04,
    WRITEABLE_AND_READ_PROTECTED_BY_PWD = 0x05
}
