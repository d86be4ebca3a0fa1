/*
 * Tints the positive and negative buttons of an AlertDialog with the app's colorAccent; a button
 * that is missing or not a TextView is skipped, so the call has effect only after the dialog is
 * shown.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using AndroidX.Core.Content;

namespace MauiLibrary.Platforms.Android
{
    public static class DroidExtensions
    {
        public static void SetColorsAlertDialog(this global::Android.App.AlertDialog alertDialog, Context context)
        {
            var color = new global::Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.colorAccent));
            (alertDialog.GetButton((int)DialogButtonType.Positive) as TextView)?.SetTextColor(color);
            (alertDialog.GetButton((int)DialogButtonType.Negative) as TextView)?.SetTextColor(color);
        }
    }
}
