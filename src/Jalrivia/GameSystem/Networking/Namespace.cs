// The namespace Jalrivia.GameSystem.Networking, imported by MainMenuController.
namespace Jalrivia.GameSystem.Networking
{
}
