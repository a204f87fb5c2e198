// Stand-in for the RTLTMPro right-to-left text plug-in: src only imports its namespace and calls none of its members (a marker type makes the namespace exist).
namespace RTLTMPro
{
	// A namespace exists in a referenced assembly only with a type in it.
	internal static class NamespaceMarker { }
}
