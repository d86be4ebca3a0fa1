namespace MauiLibraryNfc {
    public class Resource : global::_Microsoft.Android.Resource.Designer.Resource {
    }
}
