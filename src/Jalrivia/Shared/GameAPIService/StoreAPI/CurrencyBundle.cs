/*
 * Product that stands for an amount of one virtual currency. Its extra Initialize overload sets
 * the common fields through Product's Initialize, then stores the currency code and quantity,
 * which ToString appends.
 */
using System.Collections.Generic;

namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    public class CurrencyBundle : Product
    {
        public string CurrencyCode { get; private set; }
        public uint Quantity { get; private set; }

        public CurrencyBundle() : base()
        {

        }

        public void Initialize(string productId, string productClass, string displayName, List<string> tags, string customData, string currencyCode, uint quantity)
        {
            base.Initialize(productId, productClass, displayName, tags, customData);
            this.CurrencyCode = currencyCode;
            this.Quantity = quantity;
        }

        public override string ToString()
        {
            return string.Format("{0} CurrencyCode: {1} Quantity {2}", base.ToString(), CurrencyCode, Quantity);
        }
    }
}
