/*
 * Bundle subtype with no members of its own; both constructors defer to Bundle, and
 * RefillBundleFactory fills its contents.
 */
namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    using System.Collections.Generic;

    public class RefillBundle : Bundle
    {
        public RefillBundle()
        {
            // EMPTY
        }

        public RefillBundle(string productId, string productClass, string displayName, List<string> tags, string customData) :
            base(productId, productClass, displayName, tags, customData)
        {
            // EMPTY
        }
    }
}
