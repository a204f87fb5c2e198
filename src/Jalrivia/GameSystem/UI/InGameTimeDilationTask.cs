/*
 * Tutorial step that writes TimeScale to the bound battle context's InGameTimeScale and ends at
 * once. The inspector range limits the value to between 0 and 1, with 1 as the default, and the
 * value is passed through unchanged.
 */
using System;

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

using AudioService = ZalviDor.Common.AudioService;
using ZalviDor.BattleCore.Constants;

namespace Jalrivia.GameSystem.UI
{
    public class InGameTimeDilationTask : TutorialBaseTask
    {
        [Range(0.0f, 1.0f)]
        public float TimeScale = 1.0f;

        protected override void OnExecute()
        {
            base.OnExecute();

            BindingService.Instance.Context.InGameTimeScale = TimeScale;
            EndAction();
        }
    }
}
