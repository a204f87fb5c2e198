/*
 * Tutorial step that lets a fight run to its end. On start it turns on automatic health recovery
 * for player 1 only; after that, each update ends the task once the battle context reports that
 * the fight is no longer active.
 */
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

using AudioService = ZalviDor.Common.AudioService;

namespace Jalrivia.GameSystem.UI
{
    public class InGameCompleteFightTask : TutorialBaseTask
    {
        /// <summary>
        /// Kept from OnExecute so that every update polls the same context.
        /// </summary>
        ZalviDor.Common.BattleContext context;

        protected override void OnExecute()
        {
            base.OnExecute();

            context = ZalviDor.Common.BindingService.Instance.Context;
            // Returning here without ending leaves context null, so the first OnUpdate ends the
            // task instead.
            if (context == null)
            {
                D.Error("Failed to find binding service for complete fight tutorial task");
                return;
            }

            context.SetAutoRecoverHealthMode(true, false);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            if(context == null)
            {
                D.Error("Context became null for in game complete task");
                EndAction();
                return;
            }

            if(context.FightActive == false)
            {
                EndAction();
            }
        }
    }
}
