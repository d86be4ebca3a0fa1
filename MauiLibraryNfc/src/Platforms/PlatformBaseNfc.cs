/*
 * Supplies the handler held by PlatformDroidNfc whenever an NFC handler is requested.
 */
using MauiLibraryNfc.Dependency;
using MauiLibraryNfc.Platforms.Android;

namespace MauiLibraryNfc.Platforms
{
    class PlatformBaseNfc : IPrineraNfc
    {
        public INfcHandler GetNfcHandler()
        {
            return PlatformDroidNfc.NfcHandler;
        }
    }
}
