// Stand-in for the game's backend service: the live events' cloud-script functions (the player's progress, event fights and rewards).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab.Internal
{
    /// <summary>
    /// A player's record of each live event: the results of the fights won in the current run and
    /// the number of runs completed (numberPlays). The title data's LiveEventRules (by metadata
    /// id) say how many wins complete a run and its rewards, one per tier of
    /// LiveEventRewardDistribution (the first tier whose bound holds the runs already completed).
    /// </summary>
    public static partial class CloudScript
    {
        private static JObject LiveEventRecord(Account me, string liveEventId)
        {
            var events = Section(me, "liveEvents", "{}");
            if (!(events[liveEventId] is JObject)) events[liveEventId] = JObject.Parse("{\"numberPlays\":0,\"results\":[]}");
            return (JObject)events[liveEventId];
        }

        /// <summary>The title's live events, with the one the player has a run in progress in as activeLiveEvent.</summary>
        private static JToken GetLiveEvents(Account me, JToken p)
        {
            var answer = (JObject)(PlayFabServer.TitleData["LiveEvents"] ?? JObject.Parse("{\"liveEvents\":[]}")).DeepClone();
            string active = (string)me.Script["activeLiveEvent"];
            answer["activeLiveEvent"] = active == null ? null : new JObject(new JProperty("liveEventId", active), LiveEventRecord(me, active).Properties().Select(r => new JProperty(r.Name, r.Value.DeepClone())));
            return answer;
        }

        /// <summary>
        /// A live event fight ({liveEvent: {liveEventMetaId, liveEventId}}): a win adds its result
        /// to the run; the run's last win completes it, grants the reward of the player's tier and
        /// starts the next run.
        /// </summary>
        private static void LiveEventRound(Account me, JToken info, JObject response)
        {
            var fight = info["liveEvent"] as JObject;
            if (fight == null) return;
            string id = (string)fight["liveEventId"];
            var rules = PlayFabServer.TitleData.SelectToken("LiveEventRules." + (int)fight["liveEventMetaId"]);
            if (rules == null) throw new ServerException(PlayFabErrorCode.InvalidParams, "No live event " + fight["liveEventMetaId"]);
            var record = LiveEventRecord(me, id);
            var results = (JArray)record["results"];
            if ((int)info["matchResult"] == 0) results.Add(0);
            bool completed = results.Count >= (int)rules["numberWins"];
            response["liveEvent"] = new JObject { ["results"] = results.DeepClone() };
            response["completed"] = completed;
            me.Script["activeLiveEvent"] = id;
            if (!completed) return;

            int plays = (int)record["numberPlays"];
            var bounds = PlayFabServer.TitleData["LiveEventRewardDistribution"].Select(b => (int)b).ToList();
            int tier = bounds.FindIndex(b => plays <= b);
            var rewards = Ids(rules["rewards"]);
            string reward = rewards[Math.Min(tier < 0 ? bounds.Count - 1 : tier, rewards.Count - 1)];
            response["granted"] = Grants(PlayFabServer.Grant(me, me.Inventory, reward));
            record["numberPlays"] = plays + 1;
            record["results"] = new JArray();
            me.Script.Remove("activeLiveEvent");
        }
    }
}
