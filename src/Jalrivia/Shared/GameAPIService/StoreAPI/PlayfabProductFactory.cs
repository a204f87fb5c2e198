/*
 * Turns a PlayFab CatalogItem into a Product. It picks a factory by the item's ItemClass through
 * FactoryUtility, with DefaultProductFactory as the default type, then creates the product and
 * initializes it from the item.
 */
using Jalrivia.Shared.Base;
using PlayFab.ClientModels;

namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    public class PlayfabProductFactory : IProductFactory
    {
        public Product Create(CatalogItem item)
        {
            var factoryName = FactoryUtility.CreateFactoryTypeNameFromItem(this, item.ItemClass);

            var factory = FactoryUtility.GetFactoryInstance<ProductFactory>(factoryName, typeof(DefaultProductFactory));

            var product = factory.Create();

            factory.Initialize(product, item);

            return product;
        }
    }
}
