// The namespace Jalrivia.Shared.RequestHandlers, imported by MainMenuController.
namespace Jalrivia.Shared.RequestHandlers
{
}
