#if ANDROID
using JalroLioPages.Platforms.Android;
#endif

namespace JalroLioPages;

public static class ExtensionPrineraPages
{
    /// <summary>
    /// Registers ExtendedEntryRenderer for ExtendedEntry; without this call an ExtendedEntry gets
    /// no custom handler. Off Android (net10.0) the renderer is not built and ExtendedEntry keeps Entry's handler.
    /// </summary>
    public static MauiAppBuilder UseExtendedEntry(this MauiAppBuilder builder)
    {
        return builder.ConfigureMauiHandlers(handlers =>
        {
#if ANDROID
            handlers.AddHandler(typeof(ExtendedEntry), typeof(ExtendedEntryRenderer));
#endif
        });
    }
}
