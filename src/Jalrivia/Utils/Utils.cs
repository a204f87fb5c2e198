// Declared once: files import this namespace.
namespace Jalrivia.Utils
{
}
