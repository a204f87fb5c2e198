// Stand-in for the native fighting engine's other wrapper namespaces, which some game files import
// but take nothing from (a namespace exists for another assembly only through a type in it).
namespace BattleCore { internal static class NamespaceMarker { } }
namespace BattleCore.BattleLog { internal static class NamespaceMarker { } }
namespace BattleCore.Math { internal static class NamespaceMarker { } }
namespace BattleCore.OriginalDictionary { internal static class NamespaceMarker { } }
