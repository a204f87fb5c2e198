// The namespace Jalrivia.Shared.Tools, imported by AchievementService.
namespace Jalrivia.Shared.Tools
{
}
