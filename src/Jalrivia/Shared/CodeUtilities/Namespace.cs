// The namespace Jalrivia.Shared.CodeUtilities, imported by SocialService and StoryService.
namespace Jalrivia.Shared.CodeUtilities
{
}
