#pragma warning disable 1591

namespace MauiLibrary {
	
	
	/// <summary>
	///  Automatically generated class containing application resource identifiers.
	/// </summary>
	public partial class Resource : global::_Microsoft.Android.Resource.Designer.Resource {
		
		public Resource() {
		}
	}
}
#pragma warning restore 1591
