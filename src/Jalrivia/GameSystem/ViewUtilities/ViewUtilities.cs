// Declared once: files import this namespace.
namespace Jalrivia.GameSystem.ViewUtilities
{
}
