/*
 * Condition that is true once no fight is running. It returns true when the binding service has no
 * instance or no battle context; otherwise it returns true only when the context's FightActive
 * flag is false.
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

namespace Jalrivia.GameSystem.UI
{
    public class InGameCompleteTask : NodeCanvas.Framework.ConditionTask
    {
        protected override bool OnCheck()
        {
            // HasInstance is checked first, so Instance is never read when no binding service
            // exists.
            if(ZalviDor.Common.BindingService.HasInstance == false)
            {
                return true;
            }

            ZalviDor.Common.BattleContext context = ZalviDor.Common.BindingService.Instance.Context;
            if (context == null)
            {
                return true;
            }

            return (context.FightActive == false);
        }
    }
}
