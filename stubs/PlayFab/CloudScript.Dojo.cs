// Stand-in for the game's backend service: the dojo's cloud-script functions (opponents, challenge fights, defense bar, attack stats).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab.Internal
{
    /// <summary>
    /// A player's dojo challenges: the opponents picked among the other accounts' full dojos, with
    /// one result per defender ({attackerId, result}, -1 until fought); the defense record of the
    /// player's own team (since when it defends, the damage its defenders dealt, its fights and
    /// wins), which fills the defense bar; the attack stats. Ratings, rewards and key bars come
    /// from the title data (FighterRatingRarityModifier, DojoRewards, DojoTeams).
    /// </summary>
    public static partial class CloudScript
    {
        private static JObject Opponents(Account me) { return Section(me, "opponents", "{}"); }
        private static JObject Defense(Account me) { return Section(me, "defense", "{\"since\":" + (long)PlayFabServer.NowMs() + ",\"damagePoints\":0,\"wins\":0,\"fights\":0,\"damages\":0}"); }
        private static JObject AttackStats(Account me) { return Section(me, "attackStats", "{\"attacking_victories\":0,\"attacking_fights\":0,\"attacking_damages\":0}"); }

        private static JArray DojoFighters(Account a)
        {
            return a.Script["dojo"] == null ? new JArray() : (JArray)a.Script["dojo"]["fighters"];
        }

        /// <summary>A team's power rating: per fighter ((rarity + 1) x the title's modifier + level) squared, the rarity being the catalog item's "_rarity".</summary>
        private static int Rating(JArray fighters)
        {
            int modifier = (int?)PlayFabServer.TitleData["FighterRatingRarityModifier"] ?? 100;
            return fighters.Sum(f =>
            {
                int sum = (CustomInt(PlayFabServer.Item((string)f["productid"]), "_rarity", 0) + 1) * modifier + ((int?)f.SelectToken("characterInfo.progression.level") ?? 1);
                return sum * sum;
            });
        }

        /// <summary>The title data's row of a table whose band (start, end exclusive) holds the rating; the last row when none does.</summary>
        private static JToken Band(string table, string start, string end, int rating)
        {
            var rows = (JArray)PlayFabServer.TitleData[table];
            return rows.FirstOrDefault(r => (int)r[start] < rating && (int)r[end] > rating) ?? rows.Last;
        }

        /// <summary>{refresh}: picks the opponents anew (when asked or none are held): the first other accounts whose dojo is full, up to DojoOpponents.</summary>
        private static JToken GetOpponents(Account me, JToken p)
        {
            var opponents = Opponents(me);
            if ((bool?)p["refresh"] == true || opponents.Count == 0)
            {
                int size = (int?)PlayFabServer.TitleData["DojoSize"] ?? 3;
                opponents.RemoveAll();
                foreach (var a in PlayFabServer.State.Accounts.Values.Where(a => a != me && DojoFighters(a).Count == size).Take((int?)PlayFabServer.TitleData["DojoOpponents"] ?? 3))
                    opponents[a.PlayFabId] = new JArray(Enumerable.Range(0, size).Select(i => new JObject { ["attackerId"] = null, ["result"] = -1 }));
            }
            return new JObject { ["opponents"] = new JArray(opponents.Properties().Select(o => o.Name)) };
        }

        /// <summary>The held opponents as candidates: their dojo, rating, defense record, this player's results and the dojo's rewards.</summary>
        private static JToken GetOpponentDojos(Account me, JToken p)
        {
            var candidates = new JArray();
            foreach (var opponent in Opponents(me).Properties())
            {
                Account a;
                if (!PlayFabServer.State.Accounts.TryGetValue(opponent.Name, out a) || a.Script["dojo"] == null) continue;
                var dojo = a.Script["dojo"].DeepClone();
                dojo["name"] = a.DisplayName ?? a.PlayFabId;
                int rating = Rating((JArray)dojo["fighters"]);
                var reward = Band("DojoRewards", "levelStart", "levelEnd", rating);
                var defense = Defense(a);
                candidates.Add(new JObject
                {
                    ["playerid"] = a.PlayFabId, ["dojorating"] = rating, ["defendingWins"] = defense["wins"],
                    ["currentTeamDefendingDamages"] = defense["damages"], ["currentTeamDefendingFights"] = defense["fights"],
                    ["resultsAugmented"] = opponent.Value.DeepClone(), ["dojo"] = dojo,
                    ["reward_win"] = reward["rewardWin"], ["reward_loss"] = reward["rewardLoss"], ["reward_type"] = reward["type"],
                });
            }
            return candidates;
        }

        /// <summary>
        /// A fight against an opponent's dojo ({challenge: {challengeId}}): its result goes to the
        /// first defender not yet fought, the attack stats and the defender's defense record take
        /// it, and once every defender is fought the challenge ends with the dojo's reward (win
        /// when the attackers won more fights) and a new pick of opponents next time. A dojo the
        /// player holds no challenge against records nothing here.
        /// </summary>
        private static void DojoRound(Account me, JToken info, JObject response)
        {
            var challenge = info["challenge"] as JObject;
            if (challenge == null) return;
            string id = (string)challenge["challengeId"];
            var results = Opponents(me)[id] as JArray;
            var next = results == null ? null : results.FirstOrDefault(r => (int)r["result"] < 0);
            if (next == null) return;
            int result = (int)info["matchResult"];
            var health = info["health"];
            int dealt = (int)health["opponentInitialHp"] - (int)health["opponentCurrentHp"], taken = (int)health["playerInitialHP"] - (int)health["playerCurrentHp"];
            next["attackerId"] = info["fighterInstanceId"];
            next["result"] = result;

            var stats = AttackStats(me);
            stats["attacking_fights"] = (int)stats["attacking_fights"] + 1;
            stats["attacking_victories"] = (int)stats["attacking_victories"] + (result == 0 ? 1 : 0);
            stats["attacking_damages"] = (int)stats["attacking_damages"] + dealt;
            var defender = PlayFabServer.State.Accounts[id];
            var defense = Defense(defender);
            defense["fights"] = (int)defense["fights"] + 1;
            defense["wins"] = (int)defense["wins"] + (result == 1 ? 1 : 0);
            defense["damages"] = (int)defense["damages"] + taken;
            defense["damagePoints"] = (int)defense["damagePoints"] + taken;

            bool completed = results.All(r => (int)r["result"] >= 0);
            response["challenge"] = new JObject { ["challengeId"] = id, ["results"] = results.DeepClone() };
            response["completed"] = completed;
            if (!completed) return;
            var row = Band("DojoRewards", "levelStart", "levelEnd", Rating(DojoFighters(defender)));
            string reward = (string)row[results.Count(r => (int)r["result"] == 0) > results.Count(r => (int)r["result"] == 1) ? "rewardWin" : "rewardLoss"];
            if (PlayFabServer.Catalog.Any(i => i.ItemId == reward)) response["granted"] = Grants(PlayFabServer.Grant(me, me.Inventory, reward));
            me.Script.Remove("opponents");
        }

        /// <summary>
        /// The defense bar of the player's team: a point a minute since the team was set, plus the
        /// damage its defenders dealt, out of the requiredPoints of the team's DojoTeams band.
        /// </summary>
        private static JObject DefenseBar(Account me)
        {
            var defense = Defense(me);
            var team = Band("DojoTeams", "ratingStart", "ratingEnd", Rating(DojoFighters(me)));
            int max = (int)team["requiredPoints"], damage = (int)defense["damagePoints"];
            int time = (int)Math.Min(max, (PlayFabServer.NowMs() - (long)defense["since"]) / 60000);
            return new JObject
            {
                ["dojoKey"] = team["dojoKey"], ["accumulatedPoints"] = time, ["damagePoints"] = damage, ["expectedTime"] = Math.Max(0, max - time - damage),
                ["maxPoint"] = max, ["isMax"] = time + damage >= max, ["defendingWins"] = defense["wins"],
            };
        }

        /// <summary>A full bar grants its key and starts again.</summary>
        private static JToken ClaimDefenseBarKey(Account me, JToken p)
        {
            var bar = DefenseBar(me);
            if (!(bool)bar["isMax"]) throw new ServerException(PlayFabErrorCode.InvalidParams, "The defense bar is not full");
            var defense = Defense(me);
            defense["since"] = (long)PlayFabServer.NowMs();
            defense["damagePoints"] = 0;
            return new JObject { ["granted"] = Grants(PlayFabServer.Grant(me, me.Inventory, (string)bar["dojoKey"])) };
        }

        /// <summary>
        /// {mode}: unlocks the mode's team; leaving the dojo challenge drops its opponents and
        /// results; leaving the story (mode 0) ends the chapter's run, its current path with it.
        /// </summary>
        private static JToken ClearAttackers(Account me, JToken p)
        {
            Modes(me).Remove((string)p["mode"]);
            if ((int)p["mode"] == 1) me.Script.Remove("opponents");
            if ((int)p["mode"] == 0) Story(me)["currentPath"] = new JArray();
            return new JObject();
        }
    }
}
