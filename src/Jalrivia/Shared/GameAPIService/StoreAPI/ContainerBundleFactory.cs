/*
 * Builds container, bundle and currency-bundle store products from PlayFab catalog items, with one
 * factory class per product kind. Each factory pairs Create, which returns an empty product of its
 * own type, with Initialize, which fills that same object from a CatalogItem. Initialize casts its
 * input with as, so it expects the object its own Create returned and gets null for any other
 * type. The bundle kinds read their contents from item.Bundle and the container kinds from
 * item.Container, and both hand them to ContentHelper. The currency bundle keeps a single code and
 * amount instead.
 */
namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    using System.Collections.Generic;

    using PlayFab.ClientModels;

    public class ContainerBundleFactory : ProductFactory
    {
        public override Product Create()
        {
            return new ContainerBundle();
        }

        public override void Initialize(Product input, CatalogItem item)
        {
            ContainerBundle product = input as ContainerBundle;
            product.Initialize(item.ItemId, item.ItemClass, item.DisplayName, item.Tags, item.CustomData);
            // Bundle contents come in three groups: virtual currencies, items and result tables.
            // All three go to ContentHelper in that order, after the base fields are set.
            ContentHelper.FillContent(item.Bundle.BundledVirtualCurrencies, item.Bundle.BundledItems, item.Bundle.BundledResultTables, product);
        }
    }

    public class TimeLockedContainerFactory : ProductFactory
    {
        public override Product Create()
        {
            return new TimeLockedContainer();
        }

        public override void Initialize(Product input, CatalogItem item)
        {
            TimeLockedContainer product = input as TimeLockedContainer;
            product.Initialize(item.ItemId, item.ItemClass, item.DisplayName, item.Tags, item.CustomData);
            // Unlike the bundle factories, this one reads its contents from item.Container, so the
            // catalog item must carry container data rather than bundle data.
            ContentHelper.FillContent(item.Container.VirtualCurrencyContents, item.Container.ItemContents, item.Container.ResultTableContents, product);
        }
    }

    public class PackContainerFactory : ProductFactory
    {
        public override Product Create()
        {
            return new PackContainer();
        }

        public override void Initialize(Product input, CatalogItem item)
        {
            PackContainer product = input as PackContainer;
            product.Initialize(item.ItemId, item.ItemClass, item.DisplayName, item.Tags, item.CustomData);
            ContentHelper.FillContent(item.Container.VirtualCurrencyContents, item.Container.ItemContents, item.Container.ResultTableContents, product);
        }
    }

    public class KeyContainerFactory : ProductFactory
    {
        public override Product Create()
        {
            return new KeyContainer();
        }

        public override void Initialize(Product input, CatalogItem item)
        {
            KeyContainer product = input as KeyContainer;
            product.Initialize(item.ItemId, item.ItemClass, item.DisplayName, item.Tags, item.CustomData);
            // Only the container's item contents are added here; its currency and result-table
            // contents are not read.
            ContentHelper.AddProductContents(item.Container.ItemContents, product);
        }
    }

    public class CurrencyBundleFactory : ProductFactory
    {
        public override Product Create()
        {
            return new CurrencyBundle();
        }

        public override void Initialize(Product input, CatalogItem item)
        {
            CurrencyBundle product = input as CurrencyBundle;
            string currencyCode = string.Empty;
            uint currencyAmount = 0;
            // Each pass overwrites the pair, so only the last entry enumerated is kept. With no
            // bundled currencies, the code and amount keep their initial values.
            foreach (KeyValuePair<string, uint> kvp in item.Bundle.BundledVirtualCurrencies)
            {
                currencyCode = kvp.Key;
                currencyAmount = kvp.Value;
            }

            product.Initialize(item.ItemId, item.ItemClass, item.DisplayName, item.Tags, item.CustomData, currencyCode, currencyAmount);
        }
    }

    public class RefillBundleFactory : ProductFactory
    {
        public override Product Create()
        {
            return new RefillBundle();
        }

        public override void Initialize(Product input, CatalogItem item)
        {
            RefillBundle product = input as RefillBundle;
            product.Initialize(item.ItemId, item.ItemClass, item.DisplayName, item.Tags, item.CustomData);
            ContentHelper.FillContent(item.Bundle.BundledVirtualCurrencies, item.Bundle.BundledItems, item.Bundle.BundledResultTables, product);
        }
    }
}
