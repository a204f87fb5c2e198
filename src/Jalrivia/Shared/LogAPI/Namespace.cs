// The namespace Jalrivia.Shared.LogAPI, imported by AttackService.
namespace Jalrivia.Shared.LogAPI
{
}
