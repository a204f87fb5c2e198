// Namespaces that PlayfabMetadata.cs and PlayerAPI/PlayfabPlayer.cs import from libraries not in
// this build; nothing is used from them.
namespace JsonFx.Json
{
}

namespace Mikan.BattleCore.Presentation.OffineGame
{
}
