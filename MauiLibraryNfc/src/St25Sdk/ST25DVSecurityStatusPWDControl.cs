/*
 * Values 0 to 3: no password selected, or protection by password 1, 2 or 3.
 */
namespace MauiLibraryNfc.St25Sdk
{
    enum ST25DVSecurityStatusPWDControl : int
    {
        NO_PWD_SELECTED = 0x0,
        PROTECTED_BY_PWD1 = 0x1,
        PROTECTED_BY_PWD2 = 0x2,
        PROTECTED_BY_PWD3 = 0x3
    }
}
