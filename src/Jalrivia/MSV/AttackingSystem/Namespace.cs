// The namespace Jalrivia.MSV.AttackingSystem, imported by SocialService and StoryService.
namespace Jalrivia.MSV.AttackingSystem
{
}
