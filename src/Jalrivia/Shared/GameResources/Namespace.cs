// The namespace Jalrivia.Shared.GameResources, imported by AttackService.
namespace Jalrivia.Shared.GameResources
{
}
