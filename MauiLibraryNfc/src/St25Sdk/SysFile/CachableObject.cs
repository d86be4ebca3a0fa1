namespace MauiLibraryNfc.St25Sdk.SysFile;

/// <summary>
/// Cache flags kept by TagCache for an object that does not manage its own cache.
/// </summary>
internal class CachableObject
{
    public object mObj;
    public string mSrc;
    public bool mCacheInvalidated = true;
    public bool mCacheActivated = true;

    public CachableObject(object obj, string src)
    {
        mObj = obj;
        mSrc = src;
    }
}
