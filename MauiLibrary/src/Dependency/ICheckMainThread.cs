/*
 * Platform contract reporting whether the caller runs on the UI thread.
 */
namespace MauiLibrary.Dependency
{
    public interface ICheckMainThread
    {
        bool IsUIThread();
    }
}
