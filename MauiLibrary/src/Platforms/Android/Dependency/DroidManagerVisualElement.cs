/*
 * Android coordinates service; InitDependency registers this type with the dependency service, so
 * later resolves of the interface return it.
 */
using Microsoft.Maui.Controls.Platform;
using MauiLibrary.Dependency;
using Microsoft.Maui.Controls;
using Android.Views;

namespace MauiLibrary.Platforms.Android.Dependency
{
    public partial class DroidManagerVisualElement : IManagerVisualElement
    {
        public static void InitDependency()
        {
            Microsoft.Maui.Controls.DependencyService.Register<IManagerVisualElement, DroidManagerVisualElement>();
        }
    }
}
