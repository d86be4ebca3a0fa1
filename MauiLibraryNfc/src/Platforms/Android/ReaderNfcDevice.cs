using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Nfc;

namespace MauiLibraryNfc.Platforms.Android
{
    /// <summary>
    /// Listens for tags through Android's foreground dispatch: while listening, the current
    /// activity gets each tag as a new intent, which the app forwards to OnNewIntent. Listening
    /// ends on StopListening or when the timeout passes.
    /// </summary>
    internal class ReaderNfcDevice
    {
        private readonly NfcHandlerDroid _handler;
        private CancellationTokenSource? _timeout;
        private Activity? _dispatchActivity;
        private bool _isListening;
        private Action<string>? _logInfo;

        internal ReaderNfcDevice(NfcHandlerDroid handler)
        {
            _handler = handler;
        }

        public Action<string> LogInfo
        {
            set => _logInfo = value;
        }

        /// <summary>
        /// Each tag seen while listening is handed on; after a lost connection the handler decides
        /// whether to start again, so retryWhenConnectionLost needs nothing here.
        /// </summary>
        internal void StartListening(TimeSpan timeout, bool retryWhenConnectionLost)
        {
            _timeout?.Cancel();
            _timeout = new CancellationTokenSource();
            CancellationToken token = _timeout.Token;
            _isListening = true;
            EnableForegroundDispatch();
            Task.Delay(timeout, token).ContinueWith(t =>
            {
                if (!t.IsCanceled)
                {
                    Microsoft.Maui.Controls.Device.BeginInvokeOnMainThread(() =>
                    {
                        if (!token.IsCancellationRequested)
                        {
                            _logInfo?.Invoke("NFC: listening timed out");
                            StopListening();
                        }
                    });
                }
            });
            _logInfo?.Invoke("NFC: listening started");
            _handler.CallListeningStatusChanged(true);
        }

        internal void StopListening()
        {
            _timeout?.Cancel();
            _timeout = null;
            if (_isListening)
            {
                _isListening = false;
                DisableForegroundDispatch();
                _logInfo?.Invoke("NFC: listening stopped");
                _handler.CallListeningStatusChanged(false);
            }
        }

        /// <summary>
        /// Takes the tag from an NFC intent (NfcAdapter.ExtraTag); other intents, and tags seen
        /// while not listening, are ignored.
        /// </summary>
        internal void OnNewIntent(Intent intent)
        {
            if (!_isListening || intent == null)
            {
                return;
            }
            if ((object)intent.GetParcelableExtra(NfcAdapter.ExtraTag) is Tag tag)
            {
                _logInfo?.Invoke("NFC: tag discovered");
                _handler.TagDiscovered(tag);
            }
        }

        /// <summary>
        /// Foreground dispatch holds only while the activity is in front, so it is set again on
        /// resume and dropped on pause.
        /// </summary>
        internal void OnResume()
        {
            if (_isListening)
            {
                EnableForegroundDispatch();
            }
        }

        internal void OnPause()
        {
            DisableForegroundDispatch();
        }

        private void EnableForegroundDispatch()
        {
            Activity? activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            NfcAdapter? adapter = activity == null ? null : NfcAdapter.GetDefaultAdapter(activity);
            if (adapter == null || _dispatchActivity == activity)
            {
                return;
            }
            DisableForegroundDispatch();
            Intent intent = new Intent()
                .SetComponent(new ComponentName(activity!.PackageName, activity.GetType().FullName))
                .AddFlags(ActivityFlags.SingleTop);
            PendingIntent? pendingIntent = PendingIntent.GetActivity(activity, 0, intent, PendingIntentFlags.Mutable);
            adapter.EnableForegroundDispatch(activity, pendingIntent, null, null);
            _dispatchActivity = activity;
        }

        private void DisableForegroundDispatch()
        {
            if (_dispatchActivity != null)
            {
                NfcAdapter.GetDefaultAdapter(_dispatchActivity)?.DisableForegroundDispatch(_dispatchActivity);
                _dispatchActivity = null;
            }
        }
    }
}
