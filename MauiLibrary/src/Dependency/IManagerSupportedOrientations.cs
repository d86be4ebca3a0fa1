/*
 * Platform contract to lock or release screen orientation with one flag.
 */
namespace MauiLibrary.Dependency
{
    public interface IManagerSupportedOrientations
    {
        void DisableAllOrientation(bool disable);
    }
}
