/*
 * Lists three GPO commands, INTERRUPT, SET and RESET, valued 0 to 2.
 */
namespace MauiLibraryNfc.St25Sdk;

internal enum GpoCommand
{
    INTERRUPT,
    SET,
    RESET
}
