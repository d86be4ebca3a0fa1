// Stand-in for Microsoft.Maui.Controls.Compatibility (package): only the UseMauiCompatibility() hosting call.
namespace Microsoft.Maui.Controls.Compatibility.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>Switches on MAUI's compatibility check, so that the legacy layouts (RelativeLayout) can be created.</summary>
        public static MauiAppBuilder UseMauiCompatibility(this MauiAppBuilder builder)
        {
            Microsoft.Maui.Controls.Hosting.CompatibilityCheck.UseCompatibility();
            return builder;
        }
    }
}
