/*
 * Holds an offer's price for each currency code and answers price lookups, returning 0 for a
 * currency with no price.
 */
namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    using System.Collections.Generic;

    public class Pricepoints
    {
        private Dictionary<string, uint> pricepoints;

        private List<string> currencyCodes;

        public Pricepoints(Dictionary<string, uint> virtualPrices)
        {
            // The dictionary is held by reference, and CurrencyCodes is a snapshot of its keys
            // taken here. Later additions to the dictionary therefore change lookups but not that
            // list.
            pricepoints = virtualPrices;
            currencyCodes = new List<string>(pricepoints.Keys);
        }

        public List<string> CurrencyCodes
        {
            get
            {
                return currencyCodes;
            }
        }

        public uint this[string currencyCode]
        {
            get
            {
                if (pricepoints.ContainsKey(currencyCode))
                {
                    return pricepoints[currencyCode];
                }

                return 0;
            }
        }
    }
}
