// Stand-in for the game's backend service: what a healing power-up does to the fighter it is used on, and
// the health a fighter regains with time.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PlayFab.Internal
{
    public static partial class CloudScript
    {
        /// <summary>
        /// A power-up with "_heal" in its catalog custom data adds that much health per use to the
        /// target's sheet, up to its max HP; a knocked-out fighter so healed is up again.
        /// </summary>
        private static void Heal(Character target, string itemId, int count)
        {
            var heal = PlayFabServer.CustomValue(PlayFabServer.Item(itemId), "_heal");
            if (heal == null) return;
            int max = (int)target.Info["cachedInfo"]["maxHp"];
            Regenerate(PlayFabServer.Me, target);
            SetHealth(target, Math.Min(max, (int)target.Info["health"]["hp"] + int.Parse(heal) * count));
        }

        /// <summary>
        /// The sheet's health brought up to now by the rules the game counts by on the device
        /// (FighterInfo): a knock-out lasts the fighter's rarity's knockedOutTime (FighterRarity),
        /// then each whole minute since the time stamp adds the sheet's regen rate, up to its max
        /// HP and at least 1. The locked teams' copies follow.
        /// </summary>
        private static void Regenerate(Account owner, Character c)
        {
            var health = (JObject)c.Info["health"];
            double now = PlayFabServer.NowMs(), stamp = (double)health["timeStamp"];
            if ((bool)health["isKnockedOut"])
            {
                int rarity = CustomInt(PlayFabServer.Item(c.CharacterType), "_rarity", 0);
                double knockOut = (int)Metadata("FighterRarity").First(r => (int)r["_id"] == rarity)["knockedOutTime"] * 1000.0;
                if (now - stamp < knockOut) return;
                stamp += knockOut;
                health["isKnockedOut"] = false;
                health["timeStamp"] = stamp;
            }
            int hp = (int)health["hp"], max = (int)c.Info["cachedInfo"]["maxHp"];
            if (hp < max)
            {
                int add = Math.Max(0, (int)Math.Floor((now - stamp) / 60000.0) * (int)c.Info["cachedInfo"]["regenRate"]);
                health["hp"] = Math.Max(1, Math.Min(hp + add, max));
                if (add > 0) health["timeStamp"] = now;
            }
            LockedCopiesInStep(owner, c);
        }
    }
}
