/*
 * A resource dictionary whose constructor calls InitializeComponent to fill it with the resources
 * declared in its XAML.
 */
namespace RALTALORLogApp.Resources.Styles {
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class StylesDictionary : global::Microsoft.Maui.Controls.ResourceDictionary {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        public StylesDictionary() {
            // Without this call the dictionary would stay empty.
            this.InitializeComponent();
        }
    }
}
