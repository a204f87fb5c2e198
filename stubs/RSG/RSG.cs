// Stand-in for the RSG promises library: src only imports its namespace and calls none of its members (a marker type makes the namespace exist).
namespace RSG
{
	// A namespace exists in a referenced assembly only with a type in it.
	internal static class NamespaceMarker { }
}
