// The namespace Jalrivia.GameSystem.Effects, imported by the main menu and the live event carousel.
namespace Jalrivia.GameSystem.Effects
{
}
