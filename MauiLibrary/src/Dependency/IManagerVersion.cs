/*
 * Platform contract exposing the app version as a string.
 */
namespace MauiLibrary.Dependency
{
    public interface IManagerVersion
    {
        string Version { get; }
    }
}
