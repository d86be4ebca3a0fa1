/*
 * Android implementation that builds password and multi-entry dialogs on the current activity and
 * hands out a style number kept in a static field.
 */
using MauiLibrary.Dependency;
using Microsoft.Maui.ApplicationModel;
using Application = Microsoft.Maui.Controls.Application;

namespace MauiLibrary.Platforms.Android.Dependency
{
    public class DroidManagerUserDialogs : IManagerUserDialogs
    {
        /// <summary>
        /// Null unless the app assigns it; the instance method just returns this shared value.
        /// </summary>
        public static int? AndroidStyle = null;
        public int? AndroidStyleUserDialog()
        {
            return AndroidStyle;
        }

        public DialogPasswordBase DialogPassword(DialogPasswordParam param, Action<bool, string> onOk, Action onForgot, Action<bool> changeShowPassword)
        {
            // Platform.CurrentActivity is read at call time, so the dialog attaches to whichever
            // activity is current then.
            return new DialogPasswordDroid(Platform.CurrentActivity, param, onOk, onForgot, changeShowPassword);
        }

        public DialogPasswordBase DialogMultiplyEntry(DialogMultiplyEntryParam param, Action<DialogMultiplyEntryResult> onOk)
        {
            return new DialogMultiplyEntryDroid(Platform.CurrentActivity, param, onOk);
        }
    }
}
