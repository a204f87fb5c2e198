/*
 * Empty item type passed to the purchase handler's market callbacks.
 */
namespace Jalrivia.GameSystem.Store
{
    public class PurchasableVirtualItem 
    {
        public PurchasableVirtualItem() { }
    }
}
