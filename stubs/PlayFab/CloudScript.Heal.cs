// Stand-in for the game's backend service: what a healing power-up does to the fighter it is used on.
using System;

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
            SetHealth(target, Math.Min(max, (int)target.Info["health"]["hp"] + int.Parse(heal) * count));
        }
    }
}
