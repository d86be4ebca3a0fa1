/*
 * A one-method callback interface; RegisterChange takes no arguments and returns nothing.
 */
namespace MauiLibraryNfc.St25Sdk.SysFile;

internal interface RegisterListener
{
    void RegisterChange();
}
