/*
 * Tutorial step that passes its two flags to the battle context's SetAutoRecoverHealthMode, which
 * sets for each of the two players whether health recovers automatically, and then ends at once.
 * If no context is bound, it ends without changing anything.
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
using Jalrivia.Shared.Views.Widgets;
using ZalviDor.BattleCore;
using Jalrivia.Shared.Views.Components;
using Jalrivia.Shared.Extensions;

using AudioService = ZalviDor.Common.AudioService;

namespace Jalrivia.GameSystem.UI
{
    public class AllowHealthRecoveryTask : TutorialBaseTask
    {
        /// <summary>
        /// Both flags default to true, so an unedited task turns automatic recovery on for both
        /// sides.
        /// </summary>
        public bool AllowRecoveryPlayer1 = true;
        public bool AllowRecoveryPlayer2 = true;

        protected override void OnExecute()
        {
            base.OnExecute();

            if(ZalviDor.Common.BindingService.Instance.Context == null)
            {
                D.Error("Failed to find binding service for health recovery tutorial task");
                EndAction();
                return;
            }

            ZalviDor.Common.BindingService.Instance.Context.SetAutoRecoverHealthMode(AllowRecoveryPlayer1, AllowRecoveryPlayer2);
            EndAction();
        }
    }
}
