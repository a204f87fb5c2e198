// The namespace Jalrivia.Common, imported by InventoryItemFactory.cs and WazaBundleInboxRewardView.
namespace Jalrivia.Common
{
}
