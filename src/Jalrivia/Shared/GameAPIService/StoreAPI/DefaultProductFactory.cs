/*
 * Fallback factory that makes a plain Product and sets only the common fields from a catalog item.
 * PlayfabProductFactory passes its type to FactoryUtility as the default.
 */
using PlayFab.ClientModels;

namespace Jalrivia.Shared.GameAPIService.StoreAPI
{

    public class DefaultProductFactory : ProductFactory
    {
        public override Product Create()
        {
            return new Product();
        }

        public override void Initialize(Product input, CatalogItem item)
        {
            input.Initialize(item.ItemId, item.ItemClass, item.DisplayName, item.Tags, item.CustomData);
        }

    }
}
