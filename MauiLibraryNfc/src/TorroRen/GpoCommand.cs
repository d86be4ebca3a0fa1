namespace MauiLibraryNfc.TorroRen;

/// <summary>
/// Selects which GPO action is sent.
/// </summary>
internal enum GpoCommand
{
    INTERRUPT,
    SET,
    RESET
}
