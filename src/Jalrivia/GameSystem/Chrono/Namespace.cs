// The namespace Jalrivia.GameSystem.Chrono, imported by the main menu and the live event carousel.
namespace Jalrivia.GameSystem.Chrono
{
}
