using MauiLibrary.Dependency;

namespace MauiLibrary.Platforms.Android.Dependency
{
    public partial class DroidNetworkParameters : INetworkParameters
    {
        /// <summary>
        /// Static, so the most recent InitDependency call decides which activity every instance
        /// uses.
        /// </summary>
        static global::Android.App.Activity _activity;
        public static void InitDependency(global::Android.App.Activity activity)
        {
            _activity = activity;
            Microsoft.Maui.Controls.DependencyService.Register<INetworkParameters, DroidNetworkParameters>();
        }
    }
}
