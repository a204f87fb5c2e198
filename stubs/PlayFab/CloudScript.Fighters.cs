// Stand-in for the game's backend service: the cloud-script functions of a fighter's progress (level costs, fragments), answered from the service's state.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PlayFab.Internal
{
    public static partial class CloudScript
    {
        /// <summary>
        /// What a level up costs a character, from the title data's FighterLevels rows ({level,
        /// cost to reach the next level, maxHpBonus per rarity tier}): its level's cost in its
        /// fighter's "_elementCurrency", refused at the last level. Its max HP becomes the catalog's
        /// "_maxHp" times the next level's bonus for its "_rarity".
        /// </summary>
        private static void PayLevel(Account me, Character c)
        {
            var item = PlayFabServer.Item(c.CharacterType);
            int level = (int)c.Info["progression"]["level"];
            var rows = PlayFabServer.TitleData["FighterLevels"] ?? new JArray();
            JToken current = rows.FirstOrDefault(r => (int)r["level"] == level), next = rows.FirstOrDefault(r => (int)r["level"] == level + 1);
            if (current == null || next == null) throw new ServerException(PlayFabErrorCode.InvalidParams, "The fighter is at its last level");
            PlayFabServer.Spend(me, PlayFabServer.CustomValue(item, "_elementCurrency"), (int)current["cost"]);
            int maxHp = (int)Math.Round(CustomInt(item, "_maxHp", 1000) * (float)next["maxHpBonus"][CustomInt(item, "_rarity", 0)]);
            c.Info["cachedInfo"]["maxHp"] = maxHp;
        }

        /// <summary>
        /// {productId}: a fragment item's "_count" uses make its "_fighter" a character of the
        /// player's (NewCharacter gives it its starter items and deck); answers the grant list.
        /// </summary>
        private static JToken FragmentsProcessing(Account me, JToken p)
        {
            var item = PlayFabServer.Item((string)p["productId"]);
            string fighterId = PlayFabServer.CustomValue(item, "_fighter");
            int count = CustomInt(item, "_count", 1);
            var held = me.Inventory.FirstOrDefault(i => i.ItemId == item.ItemId);
            if (fighterId == null) throw new ServerException(PlayFabErrorCode.InvalidParams, item.ItemId + " unlocks no fighter");
            if (held == null || (held.RemainingUses ?? 1) < count) throw new ServerException(PlayFabErrorCode.InsufficientFunds, "Not enough fragments: " + count + " needed");
            if (me.Characters.Any(c => c.CharacterType == fighterId)) throw new ServerException(PlayFabErrorCode.InvalidParams, "The fighter is already unlocked");
            PlayFabServer.Consume(me.Inventory, held, count);
            return Process(me, Grants(PlayFabServer.Grant(me, me.Inventory, fighterId)));
        }
    }
}
