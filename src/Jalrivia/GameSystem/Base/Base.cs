// Declared once: files import this namespace.
namespace Jalrivia.GameSystem.Base
{
}
