/*
 * Variant of the perform-action tutorial that completes on character flags instead of motions. A
 * step counts on the frame the first player's RequiredFlag turns on, and, when RequireOpponentFlag
 * is set, only while the opponent also has RequiredOpponentFlag. With an empty RequiredActions it
 * skips the base setup, including input masking and the dialog, forces the opponent's AI itself
 * and waits for a single rise of the flag. Otherwise it runs the base flow, with each required
 * action judged by this flag test.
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
    public class PerformActionFlagsTask : PerformActionTask
    {
        public PlayerCharacterFlag RequiredFlag = PlayerCharacterFlag.FLAG_OFFENCE_BUFF_PRIMARY;
        public bool RequireOpponentFlag = false;
        public PlayerCharacterFlag RequiredOpponentFlag = PlayerCharacterFlag.FLAG_OFFENCE_BUFF_PRIMARY;

        private bool flagsActive;

        protected override void OnExecute()
        {
            if(RequiredActions.Length == 0)
            {
                FindContext();
                if (context == null || context.Fighters == null || context.Fighters[0] == null)
                {
                    return;
                }

                var opponentContext = context.Fighters[(int)PlayerType.Player2];
                opponentContext.ForceAIBehaviour(AIManagementId, AIActionId);
                // One pending step, which CheckRequiredActions counts down to zero so that the
                // inherited OnUpdate ends the task.
                actionsCompleted = 1;
            }
            else
            {
                base.OnExecute();
            }
        }

        protected override void CheckRequiredActions()
        {
            //This avoids the requirement that RequiredActions cannot be empty
            if (RequiredActions.Length == 0)
            {
                if (actionsCompleted > 0)
                {
                    // This class's CheckActionComplete reads only the flag arrays, so the action
                    // and input passed here do not affect the result.
                    if (CheckActionComplete(FighterActionEnum.eAction.BasicAttack, (ZalviDor.BattleCore.CharacterInput.KeyValueEnum)8388592 ,null))
                    {
                        actionsCompleted -= 1;
                    }
                }
            }
            else
            {
                base.CheckRequiredActions();
            }
        }

        protected override bool CheckActionComplete(ZalviDor.Common.FighterActionEnum.eAction requiredAction, KeyValueEnum activeInput, ZalviDor.Common.FighterActionNotification actionNotification)
        {
            bool[] playerFlags = context.Fighters[(int)PlayerType.Player1].BattleCoreInterface.getFlagArray();
            bool[] opponentFlags = context.Fighters[(int)PlayerType.Player2].BattleCoreInterface.getFlagArray();

            if(RequireOpponentFlag && !opponentFlags[(int)RequiredOpponentFlag])
            {
                return false;
            }

            // flagsActive records that the flag was already on, so a flag that stays on counts
            // once. When the opponent check fails first, flagsActive keeps its value.
            if(flagsActive && playerFlags[(int)RequiredFlag])
            {
                return false;
            }

            flagsActive = false;

            if(playerFlags[(int)RequiredFlag])
            {
                flagsActive = true;
                return true;
            }

            return false;
        }
    }
}
