/*
 * Container subtype with no members of its own; only its type sets it apart.
 */
namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    public class KeyContainer : Container
    {
        public KeyContainer() : base()
        {

        }
    }

}
