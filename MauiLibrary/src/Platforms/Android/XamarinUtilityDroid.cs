/*
 * Wraps the AndroidX runtime-permission calls and adds an explanation dialog that leads into a
 * request. ShowExplanation shows a non-cancelable dialog whose only button closes it and then
 * requests the single permission with the given requestCode, so the answer arrives through the
 * activity's permission-result callback under that code.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidX.Core.App;
using AndroidX.Core.Content;

namespace MauiLibrary.Platforms.Android
{
    public class XamarinUtilityDroid
    {
        public static bool CheckSelfPermissionGranted(Context context, string permission) =>
            ContextCompat.CheckSelfPermission(context, permission) == Permission.Granted;

        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) =>
            ActivityCompat.ShouldShowRequestPermissionRationale(activity, permission);

        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            ActivityCompat.RequestPermissions(activity, permissions, requestCode);

        /// <summary>
        /// Overload that wraps one permission in a one-element array.
        /// </summary>
        public static void RequestPermissions(Activity activity, string permission, int requestCode) => 
            RequestPermissions(activity, new string[] { permission }, requestCode);

        public static void ShowExplanation(Activity activity, string title, string message
            , string permission, int requestCode)
        {
            var builder = new global::Android.App.AlertDialog.Builder(activity);
            var alert = builder.SetTitle(title)
                ?.SetMessage(message)
                ?.SetCancelable(false)
                ?.SetPositiveButton("OK", (sender, args) =>
                {
                    if (sender is AlertDialog dialog)
                        dialog.Cancel();
                    RequestPermissions(activity, permission, requestCode);
                })
                ?.Create();
            alert?.Show();
            // Button colours are set after Show, once the dialog's buttons exist.
            alert?.SetColorsAlertDialog(activity);
        }
    }
}
