/*
 * Shapes that Newtonsoft.Json fills from an arbitration reply. They cover item grants and per-key
 * currency amounts, both for the fight and overall, a completion flag, and separate story,
 * challenge and live-event sections, each in its own class below. Every property has a private
 * setter, so values arrive through deserialization by the JsonProperty key rather than from game
 * code.
 */
using ZalviDor.Common;
using static ZalviDor.Common.BattleContext;
using static Jalrivia.GameSystem.Services.FightingService;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.LeaderboardAPI;
using Newtonsoft.Json;
using System.Collections.Generic;
namespace Jalrivia.GameSystem.Arbitration
{
    [System.Serializable]
    public class ArbitrateResponse
    {
        [JsonProperty("fightGranted")]
        public List<GrantResponse> FightGranted { get; private set; }

        [JsonProperty("fightCurrencyGranted")]
        public Dictionary<string, int> FightCurrencyGranted { get; private set; }

        [JsonProperty("granted")]
        public List<GrantResponse> Granted { get; private set; }

        [JsonProperty("currencyGranted")]
        public Dictionary<string, int> CurrencyGranted { get; private set; }
        [JsonProperty("completed")]
		public bool Completed { get; private set; }

        /// <summary>
        /// The JSON key is "story" while the property carries the full type name; the challenge and
        /// live-event sections follow the same pattern.
        /// </summary>
        [JsonProperty("story")]
        public StoryArbitrateResponse StoryArbitrateResponse { get; private set; }

        [JsonProperty("challenge")]
        public ChallengeArbitrateResponse ChallengeArbitrateResponse { get; private set; }

        [JsonProperty("liveEvent")]
        public LiveEventArbitrateResponse LiveEventArbitrateResponse { get; private set; }
    }

    [System.Serializable]
    public class StoryArbitrateResponse
    {
        [JsonProperty("nextChapters")]
        public List<int> NextChapters { get; private set; }

        [JsonProperty("currentPath")]
        public List<int> CurrentPath { get; private set; }
    }

    [System.Serializable]
    public class ChallengeArbitrateResponse
    {
        [JsonProperty("challengeId")]
        public string ChallengeId { get; private set; }

        /// <summary>
        /// Read from the JSON key "results", not "matchResults".
        /// </summary>
        [JsonProperty("results")]
        public List<ResultAugmented> MatchResults { get; private set; }
    }

    [System.Serializable]
    public class LiveEventArbitrateResponse
    {
        [JsonProperty("results")]
        public List<int> Results { get; private set; }
    }

}
