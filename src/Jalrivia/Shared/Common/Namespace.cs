// The namespace Jalrivia.Shared.Common, imported by SocialService.
namespace Jalrivia.Shared.Common
{
}
