/*
 * Gives the system file's length, reads it as bytes, and selects it.
 */
namespace MauiLibraryNfc.St25Sdk.SysFile;

internal interface SysFileInterface
{
    int SysFileLength { get; }

    byte[] ReadSysFile();

    void SelectSysFile();
}
