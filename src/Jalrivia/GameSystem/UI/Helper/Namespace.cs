// The namespace Jalrivia.GameSystem.UI.Helper, imported by the vault items.
namespace Jalrivia.GameSystem.UI.Helper
{
}
