/*
 * Exposes the platform NFC handler through a static Adapter backed by one shared PlatformBaseNfc.
 */
using MauiLibraryNfc.Dependency;
using MauiLibraryNfc.Platforms;

namespace MauiLibraryNfc
{
    public class NfcService
    {
        static private IPrineraNfc _prineraNfc = new PlatformBaseNfc();

        public static INfcHandler Adapter
        {
            get { return _prineraNfc.GetNfcHandler(); }
        }
    }
}
