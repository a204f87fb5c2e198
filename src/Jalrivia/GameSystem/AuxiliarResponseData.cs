/*
 * Newtonsoft.Json models for side updates that come back with a reply: inbox messages by key,
 * wallet amounts by key, inventory entries as string pairs and a list of achievement states, plus
 * the shape of one inbox message.
 */
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.CoreAPI;
using Newtonsoft.Json;
using System.Collections.Generic;
using static ZalviDor.Common.BattleContext;
using System;
namespace Jalrivia.GameSystem
{
    [System.Serializable]
    public class AuxiliarResponseData
    {
        [JsonProperty("inboxMsgUpdate")]
        public Dictionary<string, InboxMessageData> InboxMessageUpdate { get; private set; }

        [JsonProperty("walletUpdate")]
        public Dictionary<string, int> WalletUpdate { get; private set; }

        [JsonProperty("inventoryUpdate")]
        public Dictionary<string, string> InventoryUpdate { get; private set; }

        [JsonProperty("achievementsUpdate")]
        public List<BeAchievementsResponse.BeAchievementResponse> AchievementsUpdate { get; private set; }
    }

    [System.Serializable]
    public class InboxMessageData
    {
        [JsonProperty("instanceId")]
        public string InstanceId { get; private set; }

        [JsonProperty("metadataId")]
        public string MetadataId { get; private set; }

        [JsonProperty("creationDate")]
        public long CreationDate { get; private set; }

        [JsonProperty("isRead")]
        public bool IsRead { get; private set; }

        /// <summary>
        /// Typed as object, so Newtonsoft.Json yields a JObject, JArray or primitive value here and
        /// callers must convert it themselves.
        /// </summary>
        [JsonProperty("payload")]
        public object Payload { get; private set; }
    }
}
