/*
 * Builds an NfcDeviceBase for an Android NFC tag through AndroidReaderInterface.NewInstance.
 */
using Android.Nfc;
using MauiLibraryNfc.St25Sdk.Reader;
using MauiLibraryNfc.Platforms.Android.St25Sdk.Reader;

namespace MauiLibraryNfc.Platforms.Android
{
    class NfcDeviceDroid : NfcDeviceBase
    {
        internal NfcDeviceDroid(Tag tag) : base(AndroidReaderInterface.NewInstance(tag)) { }
    }
}
