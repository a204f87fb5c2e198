/*
 * Container product that reads a size, tier, lock duration and list of unlock entries from its
 * JSON custom data after the base fields are set, and exposes them read-only.
 */
namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    using PlayFab.ClientModels;

    public class TimeLockedContainer : Container
    {
        public TimeLockedContainer()
        {
            // EMPTY
        }

        /// <summary>
        /// One unlock entry, mapped from the JSON keys "_duration" and "_product".
        /// </summary>
        [Serializable]
        public class UnlockInfo
        {
            public UnlockInfo()
            {
                // EMPTY.
            }

            [JsonProperty(PropertyName = "_duration")]
            public int Duration { get; set; }

            [JsonProperty(PropertyName = "_product")]
            public string ProductId { get; set; }
        }

        private int size;

        private int tier;

        private int lockDuration;

        private UnlockInfo[] unlockList;

        public int Size
        {
            get
            {
                return size;
            }
        }

        public int Tier
        {
            get
            {
                return tier;
            }
        }

        public int Duration
        {
            get
            {
                return lockDuration;
            }
        }

        public UnlockInfo[] UnlockList
        {
            get
            {
                return unlockList;
            }
        }

        public override void Initialize(string productId, string productClass, string displayName, List<string> tags, string customData)
        {
            base.Initialize(productId, productClass, displayName, tags, customData);

            // The anonymous object only fixes the key names and field types; its values are not
            // used as defaults. A missing key therefore yields 0 for the numbers and null for
            // "_unlocks".
            var booster = JsonConvert.DeserializeAnonymousType(
                customData,
                new { _size = 1, _tier = 1, _lockDuration = 0, _unlocks = new UnlockInfo[] { } });

            size = booster._size;
            tier = booster._tier;
            lockDuration = booster._lockDuration;
            unlockList = booster._unlocks;
        }
    }
}
