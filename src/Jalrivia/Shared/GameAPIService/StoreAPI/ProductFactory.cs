/*
 * Base for the catalog-item factories. Create makes an empty product of the right type, Initialize
 * fills it from a CatalogItem, and GetFactoryType reports ProductFactory to FactoryUtility.
 */
using System;
using PlayFab.ClientModels;
using Jalrivia.Shared.GameAPIService.Utility;

namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    public abstract class ProductFactory : FactoryUtility.Factory
    {
        public abstract Product Create();

        public abstract void Initialize(Product input, CatalogItem item);

        public override Type GetFactoryType()
        {
            return typeof(ProductFactory);
        }
    }
}
