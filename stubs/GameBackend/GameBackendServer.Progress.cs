// Stand-in for the game's own backend: achievements and leaderboards, kept from the fight results the backend service hands on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab.Internal;

namespace GameBackend
{
    public static partial class GameBackendServer
    {
        private static JArray achievementDefinitions;

        /// <summary>The title's achievements: the game's Achievements table, as its data folder holds it.</summary>
        private static JArray Definitions
        {
            get
            {
                string path = Path.Combine(UnityEngine.EngineHost.ResourcesRoot, "Data", "Achievements.json");
                if (achievementDefinitions == null) achievementDefinitions = File.Exists(path) ? JArray.Parse(File.ReadAllText(path)) : new JArray();
                return achievementDefinitions;
            }
        }

        private static Player PlayerOf(string playerId)
        {
            Player player;
            if (!players.TryGetValue(playerId, out player)) players[playerId] = player = new Player { Id = playerId };
            return player;
        }

        /// <summary>A copy of the player's achievement records (metadata_id, progress, status) by metadata id.</summary>
        public static JObject AchievementRecords(string playerId)
        {
            lock (gate)
            {
                Player player;
                return players.TryGetValue(playerId, out player) ? JObject.FromObject(player.Achievements) : new JObject();
            }
        }

        /// <summary>
        /// An event of a fight result advances by amount each of the player's open achievements of
        /// that type (achievement_type) whose subject it is: WinWithChar's is its condition_y (the
        /// fighter), CompleteChapter's its condition_x (the chapter). At the requirement (1 for a
        /// chapter, else condition_x) it becomes claimable (status 1).
        /// </summary>
        public static void Advance(string playerId, string type, int subject, int amount)
        {
            lock (gate)
            {
                var me = PlayerOf(playerId);
                foreach (var definition in Definitions.Where(d => (string)d["achievement_type"] == type))
                {
                    if (type == "WinWithChar" && (int)definition["condition_y"] != subject || type == "CompleteChapter" && (int)definition["condition_x"] != subject) continue;
                    string id = (string)definition["GOOGLEFU_ID"];
                    int requirement = type == "CompleteChapter" ? 1 : (int)definition["condition_x"];
                    JObject record;
                    if (!me.Achievements.TryGetValue(id, out record)) me.Achievements[id] = record = new JObject { ["metadata_id"] = id, ["progress"] = 0, ["status"] = 0 };
                    if ((int)record["status"] != 0) continue;
                    record["progress"] = Math.Min((int)record["progress"] + amount, requirement);
                    if ((int)record["progress"] >= requirement) record["status"] = 1;
                }
                Save();
            }
        }

        /// <summary>Adds to a statistic of the player (a leaderboard's), or with a fighter item to that fighter's wins.</summary>
        public static void Count(string playerId, string statistic, string fighterItemId = null)
        {
            lock (gate)
            {
                var counts = fighterItemId == null ? PlayerOf(playerId).Statistics : PlayerOf(playerId).FighterWins;
                int value;
                counts.TryGetValue(fighterItemId ?? statistic, out value);
                counts[fighterItemId ?? statistic] = value + 1;
                Save();
            }
        }

        /// <summary>
        /// Only a completed, unclaimed achievement (status 1) can be claimed: its reward (reward_id,
        /// a catalog item) goes into the player's inventory at the backend service, and the answer
        /// lists the grants as the game reads them.
        /// </summary>
        private static JToken Claim(Player me, string metadataId)
        {
            JObject achievement;
            if (metadataId == null || !me.Achievements.TryGetValue(metadataId, out achievement) || (int)achievement["status"] != 1)
                throw new HttpError(400, "Achievement not claimable: " + metadataId);
            var account = PlayFabServer.State.Accounts[me.Id];
            var granted = PlayFabServer.Grant(account, account.Inventory, (string)Definitions.First(d => (string)d["GOOGLEFU_ID"] == metadataId)["reward_id"]);
            PlayFabServer.Save();
            achievement["status"] = 2;
            Save();
            return new JObject { ["post_purchase_result"] = new JArray(granted.Select(i => new JObject { ["ItemInstanceId"] = i.ItemInstanceId, ["ItemId"] = i.ItemId, ["ItemClass"] = i.ItemClass })) };
        }

        /// <summary>
        /// The backend service's accounts ranked by the statistic asked for (most first, equal
        /// values in the accounts' order), each with its name and best fighter (its fighter with
        /// the most wins): "global" from start_position, "around" centred on the caller, "friend"
        /// the caller and its friends.
        /// </summary>
        private static JToken Leaderboard(Player me, string scope, string statistic, int start, int count)
        {
            var accounts = PlayFabServer.State.Accounts.Values.ToList();
            if (scope == "friend")
            {
                var friends = (accounts.First(a => a.PlayFabId == me.Id).Script["friends"] as JArray ?? new JArray()).Select(f => (string)f).ToList();
                accounts = accounts.Where(a => a.PlayFabId == me.Id || friends.Contains(a.PlayFabId)).ToList();
            }
            else if (scope != "global" && scope != "around") throw new HttpError(404, "No leaderboard scope " + scope);
            Func<Account, int> value = a => { int v; Player p; return players.TryGetValue(a.PlayFabId, out p) && p.Statistics.TryGetValue(statistic ?? "", out v) ? v : 0; };
            var ranked = accounts.OrderByDescending(value).ToList();
            if (scope == "around") start = Math.Max(0, ranked.FindIndex(a => a.PlayFabId == me.Id) - count / 2);
            var entries = ranked.Select((a, i) => new JObject
            {
                ["PlayFabId"] = a.PlayFabId, ["StatValue"] = value(a), ["Position"] = i, ["DisplayName"] = a.DisplayName ?? a.PlayFabId, ["BestFighter"] = BestFighter(a),
            });
            return new JObject { ["Leaderboard"] = new JArray(entries.Skip(start).Take(count)), ["NextReset"] = DateTime.UtcNow.Date.AddDays(1) };
        }

        private static string BestFighter(Account account)
        {
            Player player;
            var wins = players.TryGetValue(account.PlayFabId, out player) ? player.FighterWins : new Dictionary<string, int>();
            return account.Characters.Select(c => c.CharacterType).OrderByDescending(t => wins.ContainsKey(t) ? wins[t] : 0).FirstOrDefault();
        }
    }
}
