// Stand-in for the Android build's generated resource designer base classes.
namespace _Microsoft.Android.Resource.Designer;

/// <summary>
/// Base of a project's Resource class. Its nested classes (Layout, Id, Drawable, Color, String)
/// get their ids with GetId(type, name); one name has one id in the whole app.
/// </summary>
public class Resource
{
    public Resource() { }

    protected static int GetId(string type, string name) => global::Android.Content.Res.Resources.GetId(type, name);
}

public class ResourceConstant : Resource
{
    public ResourceConstant() { }
}
