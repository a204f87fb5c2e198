/*
 * Holds one achievement's server state as read from JSON, with the raw integer status exposed as
 * an AchievementStatus through a plain cast.
 */
using System;
using Newtonsoft.Json;

namespace Jalrivia.GameSystem.Achievement
{
    [Serializable]
    public class AchievementResponse
    {
        [JsonProperty("metadata_id")]
        public string MetadataId { get; protected set; }

        [JsonProperty("progress")]
        public int Progress { get; protected set; }

        [JsonProperty("status")]
        public int StatusValue { get; protected set; }

        public AchievementStatus Status
        {
            get
            {
                // The cast is unchecked, so an integer outside the enum's members passes through
                // unchanged.
                return (AchievementStatus)StatusValue;
            }
        }
    }
}
