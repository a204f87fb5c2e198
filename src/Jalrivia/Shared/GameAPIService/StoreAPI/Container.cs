/*
 * Bundle subtype with no members of its own. Its constructors pass their arguments straight to
 * Bundle, which leaves Contents null.
 */
using System.Collections.Generic;

namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    public class Container : Bundle
    {
        public Container() : base()
        {

        }

        public Container(string productId, string productClass, string displayName, List<string> tags, string customData) : base(productId, productClass, displayName, tags, customData)
        {
        }
    }
}
