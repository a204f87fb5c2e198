// Declared once: files import this namespace.
namespace Jalrivia.Shared.Definitions
{
}
