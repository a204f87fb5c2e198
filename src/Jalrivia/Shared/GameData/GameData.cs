// Declared once: files import this namespace.
namespace Jalrivia.Shared.GameData
{
}
