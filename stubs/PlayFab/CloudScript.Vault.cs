// Stand-in for the game's backend service: which product opens a time-locked chest for the time left on it.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab.Internal
{
    public static partial class CloudScript
    {
        /// <summary>
        /// Of the chest item's "_unlocks" ({_duration in minutes, _product}), the product with the
        /// smallest duration not below the whole minutes left on the chest, else the longest; the
        /// lock ("_lockDuration" minutes) runs from the chest's purchase. Null without "_unlocks".
        /// </summary>
        public static string UnlockProduct(ItemInstance chest)
        {
            var data = JObject.Parse(PlayFabServer.Item(chest.ItemId).CustomData ?? "{}");
            var unlocks = (data["_unlocks"] as JArray ?? new JArray()).OrderBy(u => (int)u["_duration"]).ToList();
            if (unlocks.Count == 0) return null;
            int secondsLeft = ((int?)data["_lockDuration"] ?? 0) * 60 - (int)(DateTime.UtcNow - (chest.PurchaseDate ?? DateTime.UtcNow)).TotalSeconds;
            var unlock = unlocks.FirstOrDefault(u => secondsLeft / 60 <= (int)u["_duration"]) ?? unlocks.Last();
            return (string)unlock["_product"];
        }
    }
}
