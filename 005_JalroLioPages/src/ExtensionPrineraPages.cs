using JalroLioPages.Platforms.Android;

namespace JalroLioPages;

public static class ExtensionPrineraPages
{
    /// <summary>
    /// Registers ExtendedEntryRenderer for ExtendedEntry; without this call an ExtendedEntry gets
    /// no custom handler.
    /// </summary>
    public static MauiAppBuilder UseExtendedEntry(this MauiAppBuilder builder)
    {
        return builder.ConfigureMauiHandlers(handlers =>
        {
            handlers.AddHandler(typeof(ExtendedEntry), typeof(ExtendedEntryRenderer));
        });
    }
}
