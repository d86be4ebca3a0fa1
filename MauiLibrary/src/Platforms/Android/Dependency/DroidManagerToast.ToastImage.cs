using Android.Widget;
using Google.Android.Material.Snackbar;
using System;
using System.IO;

namespace MauiLibrary.Platforms.Android.Dependency
{
    public partial class DroidManagerToast
    {
        /// <summary>
        /// Shows the message on a snackbar over the element's Android view; when the element has
        /// no Android view yet, a long toast shows it. The image stream is not drawn.
        /// </summary>
        public IDisposable ToastImage(VisualElement element, Stream stream, string message)
        {
            if (element?.Handler?.PlatformView is global::Android.Views.View view)
            {
                var snackbar = Snackbar.Make(view, message, Snackbar.LengthLong);
                snackbar.Show();
                return new DroidToastParam(null, snackbar);
            }

            var toast = Toast.MakeText(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, message, ToastLength.Long);
            toast?.Show();
            return new DroidToastParam(toast, null);
        }
    }
}
