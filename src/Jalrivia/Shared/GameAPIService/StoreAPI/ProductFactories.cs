/*
 * Factories for the product kinds that need no contents. Each Create returns a new instance of its
 * product type, and each Initialize passes the catalog item's id, class, display name, tags and
 * custom data to that instance. Because Product.Initialize is virtual, the call reaches the
 * subtype's override. For example, the product from TimedPowerupFactory reads "_duration" in
 * TimedPowerupProduct.Initialize after PowerupProduct.Initialize has read "_id". No cast is done
 * here, so Initialize works on whatever Product it is given.
 */
namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    using PlayFab.ClientModels;

    public class FighterFactory : ProductFactory
    {
        public override Product Create()
        {
            return new FighterProduct();
        }

        public override void Initialize(Product input, CatalogItem item)
        {
            // Runs the subtype's own Initialize override where the subtype defines one.
            input.Initialize(item.ItemId, item.ItemClass, item.DisplayName, item.Tags, item.CustomData);
        }
    }

    public class PowerupFactory : ProductFactory
    {
        public override Product Create()
        {
            return new PowerupProduct();
        }

        public override void Initialize(Product input, CatalogItem item)
        {
            input.Initialize(item.ItemId, item.ItemClass, item.DisplayName, item.Tags, item.CustomData);
        }
    }

    public class TimedPowerupFactory : ProductFactory
    {
        public override Product Create()
        {
            return new TimedPowerupProduct();
        }

        public override void Initialize(Product input, CatalogItem item)
        {
            input.Initialize(item.ItemId, item.ItemClass, item.DisplayName, item.Tags, item.CustomData);
        }
    }

    public class CardFactory : ProductFactory
    {
        public override Product Create()
        {
            return new CardProduct();
        }

        public override void Initialize(Product input, CatalogItem item)
        {
            input.Initialize(item.ItemId, item.ItemClass, item.DisplayName, item.Tags, item.CustomData);
        }
    }

    public class FragmentFactory : ProductFactory
    {
        public override Product Create()
        {
            return new FragmentProduct();
        }

        public override void Initialize(Product input, CatalogItem item)
        {
            input.Initialize(item.ItemId, item.ItemClass, item.DisplayName, item.Tags, item.CustomData);
        }
    }

    public class SlotFactory : ProductFactory
    {
        public override Product Create()
        {
            return new SlotProduct();
        }

        public override void Initialize(Product input, CatalogItem item)
        {
            input.Initialize(item.ItemId, item.ItemClass, item.DisplayName, item.Tags, item.CustomData);
        }
    }
}
