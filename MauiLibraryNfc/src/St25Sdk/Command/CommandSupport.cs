/*
 * A three-state answer on command support, including a state for not yet known.
 */
namespace MauiLibraryNfc.St25Sdk.Command;

internal enum CommandSupport
{
    INFORMATION_NOT_AVAILABLE_YET,
    COMMAND_SUPPORTED,
    COMMAND_NOT_SUPPORTED,
}
