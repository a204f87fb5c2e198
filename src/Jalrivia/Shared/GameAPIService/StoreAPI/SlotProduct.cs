/*
 * Product subtype that adds nothing and keeps the base defaults until initialized.
 */
namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    public class SlotProduct : Product
    {
        public SlotProduct() : base()
        {

        }
    }
}
