/*
 * A single-method interface that hands out an INfcHandler through GetNfcHandler.
 */
namespace MauiLibraryNfc.Dependency
{
    interface IPrineraNfc
    {
        INfcHandler GetNfcHandler();

    }
}
