namespace MauiLibraryNfc {
    public class Resource : global::_Microsoft.Android.Resource.Designer.Resource {
        public class Layout {
            public static int imageLayout = GetId("layout", "imageLayout");
        }
        public class Id {
            public static int dialog_textview = GetId("id", "dialog_textview");
        }
        public class String {
            public static int mtrl_picker_cancel = GetId("string", "mtrl_picker_cancel");
        }
    }
}
