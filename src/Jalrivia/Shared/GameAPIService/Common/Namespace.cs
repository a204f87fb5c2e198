// The namespace Jalrivia.Shared.GameAPIService.Common, imported by SocialService.
namespace Jalrivia.Shared.GameAPIService.Common
{
}
