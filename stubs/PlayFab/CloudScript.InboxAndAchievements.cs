// Stand-in for the game's backend service: the inbox's functions, and what a fight result tells the game's own backend (achievements, statistics).
using System;
using System.Collections.Generic;
using System.Linq;
using GameBackend;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab.Internal
{
    public static partial class CloudScript
    {
        /// <summary>A new player's inbox: the title data's NewPlayerInbox messages ({metadataId, payload}).</summary>
        private static string NewInbox()
        {
            var inbox = new JObject();
            foreach (var message in PlayFabServer.TitleData["NewPlayerInbox"] ?? new JArray()) AddMessage(inbox, message);
            return inbox.ToString();
        }

        /// <summary>A message as the game reads it (InboxMessageData), unread, under its instance id.</summary>
        private static void AddMessage(JObject inbox, JToken message)
        {
            string id = PlayFabServer.NewId();
            inbox[id] = new JObject
            {
                ["instanceId"] = id, ["metadataId"] = message["metadataId"], ["creationDate"] = (long)PlayFabServer.NowMs(), ["isRead"] = false,
                ["payload"] = message["payload"] == null ? null : message["payload"].DeepClone(),
            };
        }

        /// <summary>
        /// {InstanceId}: an unread message's reward (payload {productId, amount}) goes into the
        /// player's inventory and the message is read from then on; answers the grants.
        /// </summary>
        private static JToken ClaimInboxReward(Account me, JToken p)
        {
            var message = Inbox(me)[(string)p["InstanceId"] ?? ""];
            if (message == null) throw new ServerException(PlayFabErrorCode.InvalidParams, "No inbox message " + p["InstanceId"]);
            var payload = message["payload"];
            if ((bool)message["isRead"] || payload == null || payload.Type != JTokenType.Object) throw new ServerException(PlayFabErrorCode.InvalidParams, "No reward left in inbox message " + p["InstanceId"]);
            var granted = new List<ItemInstance>();
            for (int i = 0; i < ((int?)payload["amount"] ?? 1); i++) granted.AddRange(PlayFabServer.Grant(me, me.Inventory, (string)payload["productId"]));
            message["isRead"] = true;
            return Grants(granted);
        }

        private static JArray levels;

        /// <summary>The player's level: the thresholds (xpMin) of the game's Levels table its XP (XC) has reached.</summary>
        private static int Level(Account me)
        {
            string path = System.IO.Path.Combine(UnityEngine.EngineHost.ResourcesRoot, "Data", "Levels.json");
            if (levels == null) levels = System.IO.File.Exists(path) ? JArray.Parse(System.IO.File.ReadAllText(path)) : new JArray();
            int xp;
            me.Currency.TryGetValue("XC", out xp);
            return levels.Count(l => (int)l["xpMin"] <= xp);
        }

        /// <summary>
        /// A fight's arbitration, then what its result counts for: each level its XP reaches brings
        /// the title data's LevelUpInbox message; at the game's own backend a win counts for the
        /// fighter (its wins, WinWithChar achievements), a completed chapter for CompleteChapter
        /// achievements, a dojo challenge for the attacker's DojoAttackingVictories when won and the
        /// defender's DojoDefendingVictories when lost.
        /// </summary>
        private static JToken RecordFight(Account me, JToken p, Func<Account, JToken, JToken> arbitrate)
        {
            int level = Level(me);
            var result = arbitrate(me, p);
            for (int reached = Level(me); reached > level && PlayFabServer.TitleData["LevelUpInbox"] != null; reached--) AddMessage(Inbox(me), PlayFabServer.TitleData["LevelUpInbox"]);
            var info = p["arbitrateInfo"];
            int matchResult = (int)info["matchResult"];
            var fighter = me.Characters.FirstOrDefault(c => c.CharacterId == (string)info["fighterInstanceId"]);
            if (matchResult == 0 && fighter != null) GameBackendServer.Count(me.PlayFabId, null, fighter.CharacterType);
            if (matchResult == 0 && info["health"] is JObject) GameBackendServer.Advance(me.PlayFabId, "WinWithChar", (int)info["health"]["playerFighterId"], 1);
            if (info["story"] is JObject && result is JObject && (bool?)result["completed"] == true) GameBackendServer.Advance(me.PlayFabId, "CompleteChapter", (int)info["story"]["chapterId"], 1);
            var challenge = info["challenge"] as JObject;
            if (challenge != null && matchResult == 0) GameBackendServer.Count(me.PlayFabId, "DojoAttackingVictories");
            if (challenge != null && matchResult == 1) GameBackendServer.Count((string)challenge["challengeId"], "DojoDefendingVictories");
            return result;
        }

        /// <summary>What inboxMsgUpdate and achievementsUpdate compare: the player's inbox, and its achievement records at the game's own backend.</summary>
        private static KeyValuePair<JObject, JObject> Progress(Account me)
        {
            return new KeyValuePair<JObject, JObject>((JObject)Inbox(me).DeepClone(), GameBackendServer.AchievementRecords(me.PlayFabId));
        }

        /// <summary>inboxMsgUpdate: the messages that arrived (by instance id); achievementsUpdate: the records that changed.</summary>
        private static void AddProgress(JObject auxiliar, KeyValuePair<JObject, JObject> before, KeyValuePair<JObject, JObject> after)
        {
            var messages = new JObject(after.Key.Properties().Where(m => before.Key[m.Name] == null));
            var achievements = new JArray(after.Value.Properties().Where(a => !JToken.DeepEquals(before.Value[a.Name], a.Value)).Select(a => a.Value));
            if (messages.Count > 0) auxiliar["inboxMsgUpdate"] = messages;
            if (achievements.Count > 0) auxiliar["achievementsUpdate"] = achievements;
        }
    }
}
