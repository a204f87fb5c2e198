/*
 * Builds Bundle products from PlayFab catalog items. Create makes an empty Bundle, and Initialize
 * copies the item's basic fields, then fills contents from the item's Bundle section via
 * ContentHelper.
 */
namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    using Jalrivia.Shared.GameAPIService.Utility;
    using PlayFab.ClientModels;

    public class BundleFactory : ProductFactory
    {
        public override Product Create()
        {
            return new Bundle();
        }

        public override void Initialize(Product input, CatalogItem item)
        {
            Bundle bundle = input as Bundle;
            bundle.Initialize(item.ItemId, item.ItemClass, item.DisplayName, item.Tags, item.CustomData);
            ContentHelper.FillContent(item.Bundle.BundledVirtualCurrencies, item.Bundle.BundledItems, item.Bundle.BundledResultTables, bundle);
        }
    }
}
