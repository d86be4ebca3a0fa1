// Stand-in for Mono.Android's Java.IO.File: Android paths live in one real folder (Android.App.AndroidHost.FileSystemRoot).
namespace Java.IO;

public class File : Java.Lang.Object
{
    /// <param name="pathname">An Android path ("/data/data/…") or a path already inside the stand-in's folder.</param>
    public File(string pathname) => AbsolutePath = Map(pathname);

    public File(File? parent, string child) => AbsolutePath = Path.Combine(parent?.AbsolutePath ?? Map("/"), child);

    /// <summary>The real path of this file on this machine.</summary>
    public string AbsolutePath { get; }


    public string Name => System.IO.Path.GetFileName(AbsolutePath.TrimEnd('/'));

    public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);

    public bool IsDirectory => Directory.Exists(AbsolutePath);

    public bool Mkdirs()
    {
        if (Directory.Exists(AbsolutePath))
            return false;
        Directory.CreateDirectory(AbsolutePath);
        return true;
    }

    public long Length() => System.IO.File.Exists(AbsolutePath) ? new FileInfo(AbsolutePath).Length : 0;

    /// <summary>The folder's entries, or null when this is not a folder (as on Android).</summary>
    public File[]? ListFiles() =>
        Directory.Exists(AbsolutePath)
            ? Directory.GetFileSystemEntries(AbsolutePath).Order(StringComparer.Ordinal).Select(p => new File(p)).ToArray()
            : null;

    public override string ToString() => AbsolutePath;

    /// <summary>Maps an Android path into the stand-in's folder; a path already inside it stays as it is.</summary>
    public static string Map(string pathname)
    {
        var root = Android.App.AndroidHost.FileSystemRoot;
        var full = System.IO.Path.GetFullPath(pathname);
        if (full == root || full.StartsWith(root + System.IO.Path.DirectorySeparatorChar, StringComparison.Ordinal))
            return full;
        if (!pathname.StartsWith('/'))
            return System.IO.Path.GetFullPath(System.IO.Path.Combine(root, pathname));
        return System.IO.Path.GetFullPath(System.IO.Path.Combine(root, pathname.TrimStart('/')));
    }
}
