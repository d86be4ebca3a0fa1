/*
 * Android toast support whose nested handle owns a toast and a snackbar, either of which may be
 * null, and dismisses both when disposed.
 */
using AndroidX.Core.Content;
using Google.Android.Material.Snackbar;
using MauiLibrary.Dependency;
using Microsoft.Maui.Controls.Platform;
using System;

namespace MauiLibrary.Platforms.Android.Dependency
{
    public partial class DroidManagerToast : IManagerToast
    {
        public DroidManagerToast()
        {

        }

        /// <summary>
        /// Dispose cancels the toast and dismisses the snackbar, then clears each field, so a
        /// second Dispose does nothing.
        /// </summary>
        private class DroidToastParam : IDisposable
        {
            global::Android.Widget.Toast _globalToastImage;
            Snackbar _globalSnackbarImage;
            internal DroidToastParam(global::Android.Widget.Toast globalToastImage, Snackbar globalSnackbarImage)
            {
                _globalToastImage = globalToastImage;
                _globalSnackbarImage = globalSnackbarImage;
            }
            public void Dispose()
            {
                // Each object is checked separately, so a handle holding only a toast or only a
                // snackbar works.
                if (_globalToastImage is not null)
                {
                    _globalToastImage.Cancel();
                    _globalToastImage = null;
                }
                if (_globalSnackbarImage is not null)
                {
                    _globalSnackbarImage.Dismiss();
                    _globalSnackbarImage = null;
                }
            }
        }
    }
}
