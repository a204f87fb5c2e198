// Stand-in for the Rewired input plug-in: src only imports its UI namespace and calls none of its members (a marker type makes the namespace exist).
namespace Rewired.Integration.UnityUI
{
	// A namespace exists in a referenced assembly only with a type in it.
	internal static class NamespaceMarker { }
}
