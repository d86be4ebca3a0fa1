/*
 * Holds Android resource ids as static readonly fields rather than compile-time constants, each
 * filled from a resource type and name when its nested class is first used; the nested classes
 * group the ids by resource type.
 */
namespace MauiLibrary
{
    /// <summary>
    /// The ids of the resources under Platforms/Android/Resources that the code reads.
    /// </summary>
    public partial class Resource
    {
        public partial class Layout
        {
            /// <summary>
            /// The type string matches the nested class: layout here, then id, drawable and color
            /// below.
            /// </summary>
            public static readonly int editTextLayout = GetId("layout", "editTextLayout");
            public static readonly int multiplyEntryDialog = GetId("layout", "multiplyEntryDialog");
        }

        public partial class Id
        {
            /// <summary>
            /// Each name must match an android:id in the layout XML; the lookup is by string, so a
            /// renamed view is not caught at build time.
            /// </summary>
            public static readonly int dialog_edittext = GetId("id", "dialog_edittext");
            public static readonly int show_pass_btn = GetId("id", "show_pass_btn");
            public static readonly int dialog_buttonforgotpassword = GetId("id", "dialog_buttonforgotpassword");
            public static readonly int dialog_edit_text_0 = GetId("id", "dialog_edit_text_0");
            public static readonly int dialog_edit_text_1 = GetId("id", "dialog_edit_text_1");
            public static readonly int dialog_message0_tv = GetId("id", "dialog_message0_tv");
            public static readonly int dialog_message1_tv = GetId("id", "dialog_message1_tv");
            public static readonly int dialog_divider_tv = GetId("id", "dialog_divider_tv");
        }

        public partial class Drawable
        {
            public static readonly int hide_pass = GetId("drawable", "hide_pass");
            public static readonly int view_pass = GetId("drawable", "view_pass");
        }

        public partial class Color
        {
            public static readonly int colorAccent = GetId("color", "colorAccent");
        }
    }
}
