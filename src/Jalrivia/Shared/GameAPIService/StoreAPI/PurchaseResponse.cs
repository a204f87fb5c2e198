/*
 * Carries one purchased item instance as returned by a purchase, and expands a list of them into
 * grant responses, one per unit.
 */
namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    using System.Collections.Generic;
    using Jalrivia.Shared.GameAPIService.InventoryAPI;

    public class PurchaseResponse
    {
        public PurchaseResponse(string instanceId, string itemId, string itemClass, int? quantity)
        {
            ProductId = itemId;
            InstanceId = instanceId;
            ProductClass = itemClass;
            Quantity = quantity;
        }

        public string ProductId { get; private set; }

        public string InstanceId { get; private set; }

        public string ProductClass { get; private set; }

        public int? Quantity { get; private set; }

        /// <summary>
        /// Builds one GrantResponse per unit. An entry with Quantity 3 adds three identical grants
        /// sharing its InstanceId, an entry with a null Quantity adds one, and a Quantity of 0 or
        /// less adds none. The grants keep the input order.
        /// </summary>
        public static List<GrantResponse> ExtractGrantResponse(List<PurchaseResponse> result)
        {
            List<GrantResponse> returnValue = new List<GrantResponse>();
            for (int resultIndex = 0; resultIndex < result.Count; ++resultIndex)
            {
                PurchaseResponse purchaseResult = result[resultIndex];
                if (purchaseResult.Quantity.HasValue)
                {
                    for (int count = 0; count < purchaseResult.Quantity; count++)
                    {
                        returnValue.Add(new GrantResponse(
                            purchaseResult.InstanceId,
                            purchaseResult.ProductId,
                            purchaseResult.ProductClass));
                    }
                }
                else
                {
                    returnValue.Add(new GrantResponse(
                        purchaseResult.InstanceId,
                        purchaseResult.ProductId,
                        purchaseResult.ProductClass));
                }
            }

            return returnValue;
        }
    }
}
