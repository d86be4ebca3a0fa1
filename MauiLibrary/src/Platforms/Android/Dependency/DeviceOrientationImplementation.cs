/*
 * Reports whether the Android device is in portrait or landscape, both on demand and as push
 * messages. InitDependency registers the class with DependencyService so shared code can resolve
 * it as IDeviceOrientation. NotifyOrientationChange broadcasts a DeviceOrientationChangeMessage on
 * the default WeakReferenceMessenger under DeviceOrientationChangeMessage.MessageId when handed a
 * new Configuration. GetOrientation reads the current display rotation.
 */
#nullable disable
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Microsoft.Maui.Controls;
using CommunityToolkit.Mvvm.Messaging;
using MauiLibrary.DeviceOrientation;

namespace MauiLibrary.Platforms.Android.Dependency
{
    public class DeviceOrientationImplementation : IDeviceOrientation
    {
        public static void InitDependency()
        {
            DependencyService.Register<IDeviceOrientation, DeviceOrientationImplementation>();
        }

        public static void NotifyOrientationChange(Configuration newConfig)
        {
            // Any value other than Landscape, including Undefined or Square, is reported as
            // Portrait.
            bool newIsLandscape = newConfig.Orientation == Orientation.Landscape;

            WeakReferenceMessenger.Default.Send(new DeviceOrientationChangeMessage
            {
                Orientation = newIsLandscape ? DeviceOrientations.Landscape : DeviceOrientations.Portrait
            }, DeviceOrientationChangeMessage.MessageId);
        }

        public DeviceOrientations GetOrientation()
        {
            var orientation = global::Android.App.Application.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.Rotation;
            bool isLandscape = orientation == SurfaceOrientation.Rotation90 || orientation == SurfaceOrientation.Rotation270;
            return isLandscape ? DeviceOrientations.Landscape : DeviceOrientations.Portrait;
        }
    }
}
