/*
 * Data shapes for a leaderboard reply, read by Newtonsoft.Json. The response holds the ranked
 * entries and the next reset time, and each entry carries an id, a stat value, a position, a
 * display name and a best fighter. The JsonProperty attributes let the deserializer fill the
 * protected setters.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Jalrivia.GameSystem.Arbitration
{
    /// <summary>
    /// A single ranked entry returned by the leaderboard request.
    /// </summary>
    [Serializable]
    public class LeaderboardPlayer
    {
        [JsonProperty("PlayFabId")]
        public string PlayFabIdValue { get; protected set; }

        [JsonProperty("StatValue")]
        public int StatValue { get; protected set; }

        /// <summary>
        /// The views treat this as zero-based and display it plus one.
        /// </summary>
        [JsonProperty("Position")]
        public int PositionValue { get; protected set; }

        [JsonProperty("DisplayName")]
        public string DisplayNameValue { get; protected set; }

        [JsonProperty("BestFighter")]
        public string BestFighterValue { get; protected set; }
    }

    /// <summary>
    /// The content of a leaderboard request.
    /// </summary>
    [Serializable]
    public class LeaderboardResponse
    {
        [JsonProperty("Leaderboard")]
        public List<LeaderboardPlayer> LeaderboardValue { get; protected set; }

        [JsonProperty("NextReset")]
        public DateTime NextReset { get; protected set; }
    }
}
