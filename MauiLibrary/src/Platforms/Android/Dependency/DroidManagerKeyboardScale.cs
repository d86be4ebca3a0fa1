/*
 * Switches how the app window reacts to the soft keyboard. InitDependency stores the activity in a
 * static field and registers the class with DependencyService; it must run first, because until
 * then _activity is null and both switches do nothing.
 */
using Android.App;
using MauiLibrary.Dependency;
using Microsoft.Maui.Controls;

namespace MauiLibrary.Platforms.Android.Dependency
{
    public class DroidManagerKeyboardScale : IManagerKeyboardScale
    {
        static Activity _activity;

        public static void InitDependency(Activity activity)
        {
            _activity = activity;
            DependencyService.Register<IManagerKeyboardScale, DroidManagerKeyboardScale>();
        }
        public void KeyboardScaleOff()
        {
            // AdjustPan moves the window so the focused field stays visible without resizing the
            // layout, while AdjustResize in KeyboardScaleOn shrinks the layout instead.
            KeyboardScale(global::Android.Views.SoftInput.IsForwardNavigation | global::Android.Views.SoftInput.AdjustPan);
        }

        public void KeyboardScaleOn()
        {
            KeyboardScale(global::Android.Views.SoftInput.AdjustResize);
        }

        private void KeyboardScale(global::Android.Views.SoftInput _softInput)
        {
            if (_activity != null)
            {
                try
                {
                    _activity.Window.SetSoftInputMode(_softInput);
                }
                catch { }
            }
        }
    }
}
