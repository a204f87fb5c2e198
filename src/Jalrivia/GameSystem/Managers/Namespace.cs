// The namespace Jalrivia.GameSystem.Managers, imported by BootView.
namespace Jalrivia.GameSystem.Managers
{
}
