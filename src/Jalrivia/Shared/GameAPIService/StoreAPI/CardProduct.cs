/*
 * Catalog product that also keeps a metadata id, obtained through GetCustomDataMetadataId once the
 * common Product fields are set, and appends it in ToString.
 */
using Jalrivia.Shared.GameAPIService.Utility;
using PlayFab.ClientModels;
using System.Collections.Generic;

namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    public class CardProduct : Product
    {
        public string MetadataId { get; private set; }

        public CardProduct() : base() { }

        public override void Initialize(string productId, string productClass, string displayName, List<string> tags, string customData)
        {
            base.Initialize(productId, productClass, displayName, tags, customData);
            // Runs after base.Initialize so the base fields are in place first.
            this.MetadataId = GetCustomDataMetadataId();
        }


        public override string ToString()
        {
            return string.Format("{0} MetadataId: {1}", base.ToString(), MetadataId);
        }
    }
}
