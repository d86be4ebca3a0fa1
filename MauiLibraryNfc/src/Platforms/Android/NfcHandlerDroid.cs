/*
 * Android side of the NFC handler: it owns one ReaderNfcDevice, forwards activity lifecycle events
 * and start and stop requests to it, and wraps each discovered tag in an NfcDeviceDroid that is
 * reported through the base class. While listening, it shows a dialog with the caller's message
 * and a cancel button that stops the same reader. When listening ends, the dialog is dismissed.
 * The capability checks query the default NFC adapter on every call instead of caching it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Nfc;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Util;
using MauiLibrary.Platforms.Android;
using Microsoft.Maui.ApplicationModel;

using static Android.Provider.Settings;

namespace MauiLibraryNfc.Platforms.Android
{
    internal class NfcHandlerDroid : NfcHandlerBase, INfcHandler
    {
        ReaderNfcDevice _readerNfcDevice;
        AlertDialog _adScaningNfc;
        string _alertMessage;


        #region Properties
        public bool IsSupported
        {
            get
            {
                return NfcAdapter.GetDefaultAdapter(global::Android.App.Application.Context) != null;
            }
        }

        public bool IsAvailable
        {
            get
            {
                // Returns false if the app lacks the NFC permission, before it asks for an
                // adapter; otherwise the result matches IsSupported.
                if (global::Android.App.Application.Context.CheckCallingOrSelfPermission(global::Android.Manifest.Permission.Nfc) != global::Android.Content.PM.Permission.Granted)
                    return false;

                return NfcAdapter.GetDefaultAdapter(global::Android.App.Application.Context) != null;
            }
        }

        public bool IsEnabled
        {
            get
            {
                var defaultAdapter = NfcAdapter.GetDefaultAdapter(global::Android.App.Application.Context);
                // A null adapter means there is no NFC hardware, so this short-circuits to false
                // before IsEnabled is read.
                return defaultAdapter != null && defaultAdapter.IsEnabled;
            }
        }

        #endregion

        internal NfcHandlerDroid() : base()
        {
            // The reader gets this handler as its owner, and each lifecycle, start, stop and
            // logging call below goes through this one instance.
            _readerNfcDevice = new ReaderNfcDevice(this);
        }

        internal void OnNewIntent(Intent intent)
        {
            _readerNfcDevice?.OnNewIntent(intent);
        }

        internal void OnResume()
        {
            _readerNfcDevice?.OnResume();
        }

        internal void OnPause()
        {
            _readerNfcDevice?.OnPause();
        }

        public override void CallListeningStatusChanged(bool isListening)
        {
            // The base notification runs first; then the dialog is shown or removed to match the
            // new state.
            base.CallListeningStatusChanged(isListening);
            if (isListening)
            {
                // Only one dialog exists at a time, so repeated true calls do nothing while it is
                // open, and no dialog is shown when there is no current activity.
                if (_adScaningNfc == null)
                {
                    var context = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                    if (context != null)
                    {
                        var view = LayoutInflater.From(context)?.Inflate(Resource.Layout.imageLayout, null);
                        if (view?.FindViewById(Resource.Id.dialog_textview) is TextView textView)
                        {
                            textView.Text = _alertMessage;
                        }
                        // SetCancelable(false) blocks dismissal by the back button or an outside
                        // touch, which leaves the negative button, the one that stops the reader,
                        // as the way to close it.
                        _adScaningNfc = new AlertDialog.Builder(context)?
                            .SetCancelable(false)?.SetView(view)
                            ?.SetNegativeButton(Resource.String.mtrl_picker_cancel, new NfcDialogCancel(_readerNfcDevice))
                            ?.Create();
                        _adScaningNfc?.Show();

                        _adScaningNfc?.SetColorsAlertDialog(context);
                    }
                }
            }
            else
            {
                if (_adScaningNfc != null)
                {
                    _adScaningNfc.Dismiss();
                    // Clearing the field lets the next start of listening build a new dialog.
                    _adScaningNfc = null;
                }
            }
        }

        internal void Destroy()
        {
            _readerNfcDevice?.StopListening();
        }

        internal void TagDiscovered(Tag tag)
        {
            if (tag != null)
            {
                var nfcDevice = new NfcDeviceDroid(tag);
                // The continuation runs once InitDeviceAsync finishes, whatever its outcome, and
                // the listener is then notified on the main thread; null tags are ignored.
                nfcDevice.InitDeviceAsync()
                  .ContinueWith(r =>
                  {
                      Microsoft.Maui.Controls.Device.BeginInvokeOnMainThread(() =>
                      {
                          CallOnTagDiscovered(nfcDevice);
                      });
                    
                  });
            }
        }


#region INfcHandler

        public void Start(string alertMessage)
        {
            // The message is stored before listening starts, because the dialog reads this field
            // when it is built.
            _alertMessage = alertMessage;
            // The reader is given a 60-second span and told not to retry after a lost connection.
            _readerNfcDevice?.StartListening(TimeSpan.FromSeconds(60), retryWhenConnectionLost: false);
        }

        public void Stop()
        {
            _readerNfcDevice?.StopListening();
        }

        public void Stop(string message)
        {
            Stop();
            // After stopping, the message is shown as a long toast on the current activity.
            global::Android.Widget.Toast.MakeText(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity, message, global::Android.Widget.ToastLength.Long)?.Show();
        }

        public void EnableNfc()
        {
            try
            {
                // Waits for an activity, then opens the NFC settings screen on Jelly Bean and
                // later, or the wireless settings on older versions. The empty catch covers only
                // exceptions thrown while setting up the task, such as having no current
                // synchronization context; anything thrown inside the continuation is not caught
                // here.
                Microsoft.Maui.ApplicationModel.Platform.WaitForActivityAsync(CancellationToken.None)
                    .ContinueWith(r =>
                    {
                        var activity = r.Result;
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
                        {
                            activity.StartActivity(new Intent(ActionNfcSettings));
                        }
                        else
                        {
                            activity.StartActivity(new Intent(ActionWirelessSettings));
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());

            }
            catch { }   
        }

        public void SetLogs(Action<string> logInfo)
        {
            // The log action is attached only if the reader exists; otherwise it is dropped.
            if(_readerNfcDevice != null)
            {
                _readerNfcDevice.LogInfo = logInfo;
            }
        }

#endregion

    }
}
