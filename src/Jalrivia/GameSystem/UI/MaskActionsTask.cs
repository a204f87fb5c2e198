/*
 * Tutorial step that limits the first player's input. With TurnMaskOff set, it disables the mask
 * and clears it. Otherwise it ORs the key for each entry in AllowedActions into one mask, enables
 * masking and applies the mask. It ends in the same call either way.
 */
using NodeCanvas.Framework;

using UnityEngine;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Views.Overlays;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.GameSystem.Services;
using HutongGames.PlayMaker;
using ZalviDor.Common;
using Jalrivia.Shared.Utilities;
using Jalrivia.Shared.Views.Widgets;
using ZalviDor.BattleCore;
using Jalrivia.Shared.Views.Components;
using Jalrivia.Shared.Extensions;
using ZalviDor.BattleCore.CharacterInput;

using AudioService = ZalviDor.Common.AudioService;

namespace Jalrivia.GameSystem.UI
{
    public class MaskActionsTask : TutorialBaseTask
    {
        public ZalviDor.Common.FighterActionEnum.eAction[] AllowedActions;
        /// <summary>
        /// Takes priority over AllowedActions, which is then ignored.
        /// </summary>
        public bool TurnMaskOff;

        protected override void OnExecute()
        {
            FighterContext playerContext = ZalviDor.Common.BindingService.Instance.Context.Fighters[(int)PlayerType.Player1];
            if (TurnMaskOff)
            {
                playerContext.UseInputMask = false;
                playerContext.ActiveInputMask = KeyValueEnum.NONE;

                EndAction();
                return;
            }

            // Because the mask starts from NONE, an empty AllowedActions leaves it at NONE while
            // masking is still switched on.
            KeyValueEnum mask = KeyValueEnum.NONE;
            for(int i = 0; i < AllowedActions.Length; ++i)
            {
                mask |= ZalviDor.Common.FighterActionEnum.KeyFromAction(AllowedActions[i]);
            }

            playerContext.UseInputMask = true;
            playerContext.ActiveInputMask = mask;

            EndAction();
        }
    }
}
