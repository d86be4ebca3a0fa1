// Stand-in for Mono.Android's Java namespaces that the code names in usings only (no type of them is called).
namespace Java.Util { static class NamespaceMarker { } }

namespace Java.Util.Zip { static class NamespaceMarker { } }

namespace Java.Util.Streams { static class NamespaceMarker { } }

namespace Java.Net { static class NamespaceMarker { } }

namespace Android.Media { static class NamespaceMarker { } }
