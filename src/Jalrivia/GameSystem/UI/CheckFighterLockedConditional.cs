/*
 * Condition that is true when the fighting service's player info lists at least one fighter whose
 * LockedAttacker is set. A missing player info or fighter list returns false instead of throwing,
 * and so does an empty list through Any.
 */
using UnityEngine;
using PlayMaker;
using Jalrivia.GameSystem.Services;
using System.Linq;

namespace Jalrivia.GameSystem.UI
{
    public class CheckFighterLockedConditional : NodeCanvas.Framework.ConditionTask
    {
        protected override bool OnCheck()
        {
            PlayerInfo player = Jalrivia.GameSystem.Services.FightingService.Instance.PlayerInfo;
            if(player == null)
            {
                return false;
            }

            var fighters = player.Fighters;
            if (fighters == null)
            {
                return false;
            }

            return fighters.Any((f) => {
                return f.LockedAttacker != null;
            });
        }
    }
}
