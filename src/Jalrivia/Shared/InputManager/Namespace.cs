// The namespace Jalrivia.Shared.InputManager, imported by LeaderboardItem.
namespace Jalrivia.Shared.InputManager
{
}
