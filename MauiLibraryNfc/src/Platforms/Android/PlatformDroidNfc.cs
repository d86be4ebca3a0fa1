/*
 * Static entry point for the host app's activity lifecycle: it forwards new intents, resume, pause
 * and destroy to one shared NfcHandlerDroid, which is created once during type initialization and
 * is also exposed internally through NfcHandler.
 */
using Android.Content;
using Android.Nfc;
using Microsoft.Maui.ApplicationModel;

namespace MauiLibraryNfc.Platforms.Android
{
    public class PlatformDroidNfc
    {
        static NfcHandlerDroid _nfcHandlerDroid = new NfcHandlerDroid();
        internal static NfcHandlerDroid NfcHandler => _nfcHandlerDroid;
        public static void OnNewIntent(Intent intent)
        {
            _nfcHandlerDroid!.OnNewIntent(intent);
        }

        public static void OnResume()
        {
            _nfcHandlerDroid!.OnResume();
        }

        public static void OnPause()
        {
            _nfcHandlerDroid!.OnPause();
        }

        public static void Destroy()
        {
            _nfcHandlerDroid!.Destroy();
        }
    }
}
