// The namespace Jalrivia.Shared.JsonExtensions, imported by AugmentedResponseService.
namespace Jalrivia.Shared.JsonExtensions
{
}
