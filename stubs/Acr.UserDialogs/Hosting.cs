// Stand-in for Acr.UserDialogs (package): host registration; the headless dialogs need none.
namespace Acr.UserDialogs
{
    public static class MauiAppBuilderExtensions
    {
        public static MauiAppBuilder UseUserDialogs(this MauiAppBuilder builder) => builder;
    }
}
