/*
 * Builds Container products from PlayFab catalog items, filling contents from the item's Container
 * section instead of its Bundle section.
 */
using Jalrivia.Shared.GameAPIService.Utility;
using PlayFab.ClientModels;

namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    public class ContainerFactory : ProductFactory
    {
        public override Product Create()
        {
            return new Container();
        }

        public override void Initialize(Product input, CatalogItem item)
        {
            // Expects the Container made by Create; with any other type the cast yields null.
            Container container = input as Container;
            container.Initialize(item.ItemId, item.ItemClass, item.DisplayName, item.Tags, item.CustomData);
            ContentHelper.FillContent(item.Container.VirtualCurrencyContents, item.Container.ItemContents, item.Container.ResultTableContents, container);
        }
    }
}
