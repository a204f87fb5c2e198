using Jalrivia.Shared.GameAPIService.StoreAPI;

namespace Jalrivia.Shared.GameAPIService.InventoryAPI
{
    public class StackableInventoryItem : InventoryItem
    {
        /// <summary>
        /// Settable so ConsumeInventoryItem can write the server's remaining uses after a consume.
        /// </summary>
        public uint Count { get; set; }

        public StackableInventoryItem()
        {
        }

        /// <summary>
        /// count is the item's remaining uses as reported by the backend.
        /// </summary>
        public virtual void Initialize(string instanceId, uint count, Data data, Product product)
        {
            base.Initialize(instanceId, data, product);
            Count = count;
        }
    }
}
