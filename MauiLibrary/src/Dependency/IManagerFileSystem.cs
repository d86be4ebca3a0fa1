/*
 * Platform contract exposing three storage directory paths and a NoMedia operation taking a
 * directory path.
 */
namespace MauiLibrary.Dependency
{
    public interface IManagerFileSystem
    {
        string LocalStoragePath { get; }
        string ExternalStoragePath { get; }
        string DirectoryDownloadsPath { get; }
        void NoMedia(string pathDir);
    }
}
