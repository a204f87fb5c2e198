// The namespace Jalrivia.Shared.Animations, imported by LeaderboardItem.
namespace Jalrivia.Shared.Animations
{
}
