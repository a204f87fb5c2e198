/*
 * Completion check for the perform-action tutorial that counts blocks. It reports completion when
 * the first player's block flag is set, but only on the first frame of each run of frames in which
 * the flag stays set.
 */
using UnityEngine;
using Jalrivia.GameSystem.Definitions;
using ZalviDor.Common;
using HutongGames.PlayMaker;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;
using ZalviDor.BattleCore.CharacterInput;
using ZalviDor.BattleCore.Constants;

namespace Jalrivia.GameSystem.UI
{
    public class PerformActionBlockTask : PerformActionTask
    {
        private bool blockedAttack;

        protected override bool CheckActionComplete(ZalviDor.Common.FighterActionEnum.eAction requiredAction, KeyValueEnum activeInput, ZalviDor.Common.FighterActionNotification actionNotification)
        {
            bool[] playerFlags = context.Fighters[(int)PlayerType.Player1].BattleCoreInterface.getFlagArray();

            // A flag held across frames counts once; the flag must clear, which resets
            // blockedAttack, before another block can count.
            if (blockedAttack && playerFlags[(int)PlayerCharacterFlag.FLAG_BLOCK_IS_WAZA_PERFORMED])
            {
                return false;
            }

            if (playerFlags[(int)PlayerCharacterFlag.FLAG_BLOCK_IS_WAZA_PERFORMED])
            {
                blockedAttack = true;
                return true;
            }

           blockedAttack = false;
           return false;
        }
    }
}
