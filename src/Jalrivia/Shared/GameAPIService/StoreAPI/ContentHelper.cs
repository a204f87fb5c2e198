/*
 * Turns the three content lists of a PlayFab catalog item into Bundle content entries. It appends
 * currencies first, then products, then drop tables. Any input may be null, in which case that
 * part adds nothing.
 */
using PlayFab.ClientModels;
using System.Collections.Generic;

namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    public class ContentHelper
    {
        public ContentHelper()
        {
        }

        public static void FillContent(Dictionary<string, uint> currencies, List<string> products, List<string> tables, Bundle bundle)
        {
            AddVirtualCurrencyContents(currencies, bundle);

            AddProductContents(products, bundle);

            AddDropTableContents(tables, bundle);
        }

        public static void AddVirtualCurrencyContents(Dictionary<string, uint> currencies, Bundle bundle)
        {
            if (currencies != null)
            {
                // Currency codes are dictionary keys, so each appears once, and its amount is
                // carried into ContentCurrency.
                foreach (var pair in currencies)
                {
                    var content = new Bundle.ContentCurrency(pair.Key, pair.Value);
                    bundle.AddToContents(content);
                }
            }
        }

        /// <summary>
        /// Unlike drop tables, product ids are not merged: a repeated id gives one entry per
        /// occurrence.
        /// </summary>
        public static void AddProductContents(List<string> products, Bundle bundle)
        {
            if (products != null)
            {
                foreach (var productId in products)
                {
                    var content = new Bundle.ContentProduct(productId);
                    bundle.AddToContents(content);
                }
            }
        }

        public static void AddDropTableContents(List<string> tables, Bundle bundle)
        {
            if (tables != null && tables.Count > 0)
            {
                // If there are duplicates then merge the entries together with the updated quantity.
                var dictionary = new Dictionary<string, int>();
                foreach (string tableId in tables)
                {
                    if (!dictionary.ContainsKey(tableId))
                    {
                        dictionary.Add(tableId, 0);
                    }

                    // Each occurrence adds one, so tables {A, B, A} end as A=2 and B=1 and yield
                    // two ContentDropTable entries.
                    dictionary[tableId]++;
                }

                foreach (var pair in dictionary)
                {
                    var content = new Bundle.ContentDropTable(pair.Key, pair.Value);
                    bundle.AddToContents(content);
                }
            }
        }
    }
}
