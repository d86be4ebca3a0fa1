/*
 * Cancel-button listener for the scanning dialog: clicking it stops the NFC reader passed in at
 * construction, and does nothing when that reader is null.
 */
using Android.App;
using Android.Content;
using Android.Nfc;
using Android.Widget;
using Java.Lang;

namespace MauiLibraryNfc.Platforms.Android
{
    internal class NfcDialogCancel : Java.Lang.Object, IDialogInterfaceOnClickListener
    {
        ReaderNfcDevice _readerNfcDevice;
        internal NfcDialogCancel(ReaderNfcDevice readerNfcDevice)
        {
            _readerNfcDevice = readerNfcDevice;
        }

        public void OnClick(IDialogInterface dialog, int which)
        {
            _readerNfcDevice?.StopListening();
        }
    }
}
