/*
 * Product subtype with no members of its own; only its type sets it apart.
 */
using PlayFab.ClientModels;

namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    public class FragmentProduct : Product
    {
        public FragmentProduct() : base()
        {

        }
    }
}
