// Stand-in for CommunityToolkit.Maui (package): host registration; the stand-in needs no services.
namespace CommunityToolkit.Maui
{
    public class Options
    {
    }

    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder, Action<Options>? options = null)
        {
            options?.Invoke(new Options());
            return builder;
        }
    }
}
