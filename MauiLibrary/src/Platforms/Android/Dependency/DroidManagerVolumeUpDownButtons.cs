/*
 * Routes Android volume key events to subscribed handlers through one static delegate shared by
 * every instance. Subscribe and unsubscribe add or remove handlers. The static OnKeyDown and
 * OnKeyUp raise the event with a pressed flag and the button side. They return true only when a
 * handler exists and the key is volume up or down, so the platform treats that key as handled;
 * otherwise false leaves it to the system.
 */
using Android.Content;
using Android.Views;
using MauiLibrary.Dependency;

namespace MauiLibrary.Platforms.Android.Dependency
{
    public class DroidManagerVolumeUpDownButtons : IManagerVolumeUpDownButtons
    {
        public static void InitDependency()
        {
            Microsoft.Maui.Controls.DependencyService.Register<IManagerVolumeUpDownButtons, DroidManagerVolumeUpDownButtons>();
        }

        public void SubscribeVolumeUpDownButtons(EventHandler<VolumeUpDownEventArgs> handler)
        {
            globalVolumeUpDownButtonsHandler += handler;
        }

        public void UnsubscribeVolumeUpDownButtons(EventHandler<VolumeUpDownEventArgs> handler)
        {
            // Removing a handler that was never added leaves the delegate unchanged.
            if (globalVolumeUpDownButtonsHandler is not null)
            {
                globalVolumeUpDownButtonsHandler -= handler;
            }
        }

        /// <summary>
        /// Static, so a handler added through any instance is raised by the static key methods.
        /// </summary>
        static EventHandler<VolumeUpDownEventArgs> globalVolumeUpDownButtonsHandler;

        public static bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (globalVolumeUpDownButtonsHandler is not null)
            {
                if (keyCode == Keycode.VolumeDown)
                {
                    // Sender is null; the args carry true for a press and the button side.
                    globalVolumeUpDownButtonsHandler(null, new(true, TypeVolumeButton.Down));
                    return true;
                }
                if (keyCode == Keycode.VolumeUp)
                {
                    globalVolumeUpDownButtonsHandler(null, new(true, TypeVolumeButton.Up));
                    return true;
                }
            }
            return false;
        }

        public static bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            if (globalVolumeUpDownButtonsHandler is not null)
            {
                if (keyCode == Keycode.VolumeDown)
                {
                    // Key release reports false with the same button side.
                    globalVolumeUpDownButtonsHandler(null, new(false, TypeVolumeButton.Down));
                    return true;
                }
                if (keyCode == Keycode.VolumeUp)
                {
                    globalVolumeUpDownButtonsHandler(null, new(false, TypeVolumeButton.Up));
                    return true;
                }
            }
            return false;
        }
    }
}
