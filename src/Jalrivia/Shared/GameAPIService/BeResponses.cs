/*
 * These are models that Newtonsoft.Json fills from backend response JSON. Each property is bound
 * to a snake_case key by JsonProperty, which also lets the serializer use the private setter.
 * BeAchievementClaimResponse keeps its grants as an untyped object and later turns it back into
 * text so that GrantResponse can parse it into entries.
 */
using System.Collections.Generic;
using Jalrivia.GameSystem.Achievement;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Newtonsoft.Json;

namespace Jalrivia.Shared.GameAPIService
{
    /// <summary>
    /// The "response" contents of the custom backend (BeService) paths.
    /// </summary>
    public class LoginResponse
    {
        [JsonProperty("session_key")]
        public string SessionKey { get; private set; }
    }

    public class BeAchievementsResponse
    {
        public class BeAchievementResponse
        {
            [JsonProperty("metadata_id")]
            public string MetadataId { get; private set; }
            [JsonProperty("progress")]
            public int Progress { get; private set; }
            [JsonProperty("status")]
            public AchievementStatus Status { get; private set; }
        }

        [JsonProperty("achievements")]
        public List<BeAchievementResponse> Achievements { get; private set; }
    }

    public class BeAchievementClaimResponse
    {
        /// <summary>
        /// The grants of the claim, a JSON list of GrantResponse.
        /// </summary>
        [JsonProperty("post_purchase_result")]
        public object PostPurchaseResult { get; private set; }

        public static List<GrantResponse> ExtractGrantResponse(object postPurchaseResult)
        {
            // A claim without post_purchase_result leaves the property null, and calling ToString
            // on that null throws a NullReferenceException.
            return GrantResponse.ExtractGrantResponse(postPurchaseResult.ToString());
        }
    }
}
