// Stand-in for the game's backend service: the story's cloud-script logic (a story fight's outcome, a chapter's end), answered from the player's state and the title data.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PlayFab.Internal
{
    public static partial class CloudScript
    {
        /// <summary>
        /// A story round of arbitrateRoundNoPost ({arbitrateInfo: {matchResult, story: {chapterId,
        /// nodeId}}}) on the answer ArbitrateRound built. The chapter becomes the active one and
        /// counts a play. A win (matchResult 0, or a draw, 2, which the game counts as one) grants
        /// the node's fight currency (the title data's StoryFightCurrency: XP and coins) as the
        /// fight's grant and its rewards (the story metadata's map node "rewards", but
        /// "no_rewards") as the granted list, and adds the node to the chapter's nodes and the
        /// current path. The chapter's last node (none of its "nextNodes" in the chapter: the
        /// boss) completes the chapter: its run ends and the first of its "nextChapters" becomes
        /// the active one; a node the metadata doesn't hold is only recorded. A loss leaves the
        /// node open.
        /// </summary>
        private static void ArbitrateStory(Account me, JToken info, JObject answer)
        {
            var story = info["story"];
            int chapterId = (int)story["chapterId"], nodeId = (int)story["nodeId"];
            var record = Story(me);
            var chapters = (JObject)record["chapters"];
            if (!(chapters[chapterId.ToString()] is JObject)) chapters[chapterId.ToString()] = JObject.Parse("{\"numberPlays\":0,\"nodes\":[]}");
            var chapter = (JObject)chapters[chapterId.ToString()];
            chapter["numberPlays"] = (int)chapter["numberPlays"] + 1;
            if ((int)record["activeChapter"] != chapterId) record["currentPath"] = new JArray();
            record["activeChapter"] = chapterId;
            var nextChapters = new JArray();
            int result = (int)info["matchResult"];
            if (result == 0 || result == 2)
            {
                var nodes = Metadata("MapNodes").Where(n => (int)n["chapterId"] == chapterId).ToList();
                var node = nodes.FirstOrDefault(n => (int)n["_id"] == nodeId);
                var fight = PlayFabServer.TitleData["StoryFightCurrency"]?[nodeId.ToString()];
                var currency = fight != null ? fight.ToObject<Dictionary<string, uint>>() : new Dictionary<string, uint>();
                PlayFabServer.AddCurrency(me, currency);
                answer["fightCurrencyGranted"] = JObject.FromObject(currency);
                var granted = Ids(node?["rewards"]).Where(id => id != "no_rewards").SelectMany(id => PlayFabServer.Grant(me, me.Inventory, id)).ToList();
                answer["granted"] = Grants(granted);
                if (!chapter["nodes"].Any(n => (int)n == nodeId)) ((JArray)chapter["nodes"]).Add(nodeId);
                ((JArray)record["currentPath"]).Add(nodeId);
                if (node != null && !node["nextNodes"].Any(next => nodes.Any(n => (int)n["_id"] == (int)next)))
                {
                    answer["completed"] = true;
                    nextChapters = (JArray)Metadata("Chapters").First(ch => (int)ch["_id"] == chapterId)["nextChapters"].DeepClone();
                    record["currentPath"] = new JArray();
                    if (nextChapters.Count > 0) record["activeChapter"] = nextChapters[0];
                }
            }
            answer["story"] = new JObject { ["nextChapters"] = nextChapters, ["currentPath"] = record["currentPath"].DeepClone() };
        }

        /// <summary>
        /// The holdings before a call, counting as held already the currencies its answer reports
        /// itself as granted (an arbitration's fightCurrencyGranted and currencyGranted): the side
        /// data leaves them out, since the game reads them from the answer (the fight's XP before
        /// the grant, for the results' bar) and reads the wallet again afterwards.
        /// </summary>
        private static KeyValuePair<Dictionary<string, int>, Dictionary<string, JArray>> Reported(KeyValuePair<Dictionary<string, int>, Dictionary<string, JArray>> before, JToken response)
        {
            var wallet = new Dictionary<string, int>(before.Key);
            foreach (var key in new[] { "fightCurrencyGranted", "currencyGranted" })
                foreach (var grant in (response as JObject)?[key] as JObject ?? new JObject())
                {
                    int held;
                    wallet.TryGetValue(grant.Key, out held);
                    wallet[grant.Key] = held + (int)grant.Value;
                }
            return new KeyValuePair<Dictionary<string, int>, Dictionary<string, JArray>>(wallet, before.Value);
        }

        /// <summary>A table of the title's metadata, the one the game loads (its map nodes, chapters...).</summary>
        private static JArray Metadata(string table)
        {
            return JArray.Parse(UnityEngine.Resources.Load<UnityEngine.TextAsset>("Data/" + table).text);
        }

        /// <summary>
        /// Every locked team's copy of the player's character, or of the friend's fighter it
        /// borrowed (what getAttackers answers), takes the character's sheet whenever its health
        /// changes (a fight, a heal), so that health survives a restart.
        /// </summary>
        private static void LockedCopiesInStep(Account me, Character c)
        {
            foreach (var team in Modes(me).Properties().SelectMany(m => new[] { m.Value["playerTeam"], m.Value["friendTeam"] }).OfType<JObject>())
                foreach (var attacker in team["attackers"].Where(a => (string)a["instanceid"] == c.CharacterId))
                    attacker["characterInfo"] = c.Info.DeepClone();
        }
    }
}
