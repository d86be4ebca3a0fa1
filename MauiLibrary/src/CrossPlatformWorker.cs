/*
 * Hands out the platform services as interfaces, always backed by the Android implementations.
 * Every accessor, whether a property or the method, constructs a new instance on each call.
 * Callers that rely on instance state should keep the returned object rather than reading the
 * accessor again.
 */
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;
using MauiLibrary.Dependency;
using MauiLibrary.Platforms.Android.Dependency;

namespace MauiLibrary
{
    public static class CrossPlatformWorker
    {
        /// <summary>
        /// The tag is passed straight to the Android screen-brightness manager's constructor.
        /// </summary>
        public static IManagerScreenBright CurrentManagerScreenBright(string tag)
        {
            return new DroidManagerScreenBright(tag);
        }

        public static ICallingExternalApp CurrentCallingExternalApp { get { return new DroidCallingExternalApp(); } }

        public static IManagerVersion CurrentManagerVersion { get { return new DroidManagerVersion(); } }

        public static IManagerToast CurrentManagerToast { get { return new DroidManagerToast(); } }

        public static IManagerUserDialogs CurrentManagerUserDialogs { get { return new DroidManagerUserDialogs(); } }

        public static IManagerFileSystem CurrentManagerFileSystem { get { return new DroidManagerFileSystem(); } }

        public static ICheckMainThread CurrentCheckMainThread { get { return new DroidCheckMainThread(); } }

        public static Dependency.IDeviceInfo CurrentDeviceInfo { get { return new DroidDeviceInfo(); } }

        public static IManagerKeyboardService CurrentManagerKeyboardService { get { return new DroidManagerKeyboardService(); } }
    }
}
