// Stand-in for the PlayMaker visual scripting plug-in: src only imports its namespaces and calls none of its members (a marker type makes each namespace exist).
namespace HutongGames.PlayMaker
{
	// A namespace exists in a referenced assembly only with a type in it.
	internal static class NamespaceMarker { }
}

namespace PlayMaker
{
	// A namespace exists in a referenced assembly only with a type in it.
	internal static class NamespaceMarker { }
}
