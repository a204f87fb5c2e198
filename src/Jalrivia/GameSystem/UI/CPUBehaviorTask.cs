/*
 * Tutorial step that forces the Player2 fighter onto a given AI management and action pair through
 * the battle context, then ends in the same call. If no valid context exists, it ends without
 * changing any fighter.
 */
using UnityEngine;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Views.Overlays;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.GameSystem.Services;
using PlayMaker;
using ZalviDor.Common;
using Jalrivia.Shared.Utilities;

using AudioService = ZalviDor.Common.AudioService;

namespace Jalrivia.GameSystem.UI
{
    public class CPUBehaviorTask : TutorialBaseTask
    {
        public int AIActionId = 4;
        public int AIManagementId = 4;

        protected override void OnExecute()
        {
            var context = ZalviDor.Common.BindingService.Instance.Context;
            if (context == null || context.Fighters == null || context.Fighters[0] == null)
            {
                D.Error("Task couldn't find valid battle context");
                EndAction();
                return;
            }

            var fighterContext = context.Fighters[(int)PlayerType.Player2];
            // The management id is passed first and the action id second, the reverse of the field
            // order; both default to 4.
            fighterContext.ForceAIBehaviour(AIManagementId, AIActionId);

            EndAction();
        }
    }
}
