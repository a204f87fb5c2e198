// The namespace Jalrivia.GameSystem.AssetCache, imported by RewardSummaryItem.
namespace Jalrivia.GameSystem.AssetCache
{
}
