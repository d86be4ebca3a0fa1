/*
 * Raises KeyboardIsShown and KeyboardIsHidden when the soft keyboard appears or disappears, by
 * watching layout passes of the current activity's window. The constructor subscribes to the
 * GlobalLayout event of whatever activity is current at that moment, so an instance created while
 * no activity exists never receives events. Each layout pass compares the visible frame with the
 * root view height, and the wasShown flag makes each event fire once per change rather than on
 * every pass.
 */
using Android.Graphics;
using Android.Views.InputMethods;
using MauiLibrary.Dependency;
using System;

namespace MauiLibrary.Platforms.Android.Dependency
{
    class DroidManagerKeyboardService : IManagerKeyboardService
    {
        InputMethodManager inputMethodManager;
        bool wasShown;

        internal DroidManagerKeyboardService()
        {
            GetInputMethodManager();
            SubscribeEvents();
        }

        // Events
        public event EventHandler KeyboardIsShown;
        public event EventHandler KeyboardIsHidden;

        void OnGlobalLayout(object sender, EventArgs args)
        {
            GetInputMethodManager();
            if (!wasShown && IsCurrentlyShown())
            {
                KeyboardIsShown?.Invoke(this, EventArgs.Empty);
                wasShown = true;
                return;
            }

            if (wasShown && !IsCurrentlyShown())
            {
                KeyboardIsHidden?.Invoke(this, EventArgs.Empty);
                wasShown = false;
            }
        }

        bool IsCurrentlyShown()
        {
            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            if (activity != null)
            {
                global::Android.Graphics.Rect r = new global::Android.Graphics.Rect();
                var view = activity.Window.DecorView;
                view.GetWindowVisibleDisplayFrame(r);

                // The keyboard counts as open when more than 200 pixels of the root view lie below
                // the visible frame: a 2000-pixel root with a visible bottom of 1200 gives 800,
                // shown, while a bottom of 1900 gives 100, hidden.
                var heightDiff = view.RootView.Height - r.Bottom;
                if (heightDiff > 200)
                    return true;

                return false;
            }
            return false;
        }

        void GetInputMethodManager()
        {
            if (inputMethodManager is null || inputMethodManager.Handle == IntPtr.Zero)
            {
                var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                inputMethodManager = (activity?.GetSystemService(global::Android.App.Activity.InputMethodService)) as InputMethodManager;
            }
        }

        void SubscribeEvents()
        {
            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            if (activity != null)
                activity.Window.DecorView.ViewTreeObserver.GlobalLayout += OnGlobalLayout;
        }
    }
}
