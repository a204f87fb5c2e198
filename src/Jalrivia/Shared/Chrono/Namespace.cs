// The namespace Jalrivia.Shared.Chrono, imported by TreasureInfo.
namespace Jalrivia.Shared.Chrono
{
}
