/*
 * Product whose MetadataId is read from the "_id" key of its custom data after the base fields are
 * set; ToString appends that id.
 */
namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    using System.Collections.Generic;

    using PlayFab.ClientModels;

    public class PowerupProduct : Product
    {
        public string MetadataId { get; private set; }

        public override void Initialize(string productId, string productClass, string displayName, List<string> tags, string customData)
        {
            base.Initialize(productId, productClass, displayName, tags, customData);
            // Must follow base.Initialize, because GetCustomDataMetadataId reads the CustomData
            // and ProductId that the base call stores.
            MetadataId = GetCustomDataMetadataId();
        }

        public override string ToString()
        {
            return string.Format("{0} MetadataId: {1}", base.ToString(), MetadataId);
        }
    }
}
