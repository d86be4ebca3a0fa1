/*
 * Three tag addressing modes with the explicit values 0, 1 and 2.
 */
namespace MauiLibraryNfc.St25Sdk
{
    enum TagAddressingMode
    {
        NON_ADDRESSED = 0x0,
        ADDRESSED = 0x1,
        SELECT = 0x2
    }
}
