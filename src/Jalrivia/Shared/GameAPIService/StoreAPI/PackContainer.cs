/*
 * Container subtype whose Initialize override only forwards to the base, so it initializes exactly
 * as Container does.
 */
using System.Collections.Generic;

namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    public class PackContainer : Container
    {
        public PackContainer() : base()
        {

        }

        public override void Initialize(string productId, string productClass, string displayName, List<string> tags, string customData)
        {
            base.Initialize(productId, productClass, displayName, tags, customData);
        }
    }
}
