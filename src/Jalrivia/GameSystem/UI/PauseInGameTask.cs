/*
 * Tutorial step that pauses the fight for PauseDuration seconds of real time. OnUpdate counts the
 * timer down and keeps PauseInGame set until the timer drops below zero, then clears the flag and
 * ends. OnStop clears the flag again in case the task is stopped early.
 */
using System;
using ZalviDor.Common;

using UnityEngine;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Views.Overlays;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.GameSystem.Services;
using HutongGames.PlayMaker;
using ZalviDor.BattleCore;
using Jalrivia.Shared.Utilities;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;

using AudioService = ZalviDor.Common.AudioService;

namespace Jalrivia.GameSystem.UI
{
    public class PauseInGameTask : TutorialBaseTask
    {
        [Range(0.0f, 5.0f)]
        public float PauseDuration = 3.0f;

        private float currentTimer;

        protected ZalviDor.Common.BattleContext context;

        protected override void OnExecute()
        {
            base.OnExecute();

            currentTimer = PauseDuration;

            context = ZalviDor.Common.BindingService.Instance.Context;
            if (context == null)
            {
                D.Error("Task couldn't find valid battle context");
                EndAction();
                return;
            }               
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // Unscaled time keeps the countdown running even when the game's time scale is lowered
            // or zero; for example, the default 3.0 ends after about three real seconds.
            currentTimer -= Time.unscaledDeltaTime;

            context.PauseInGame = true;

            if (currentTimer < 0.0f)
            {
                context.PauseInGame = false;
                currentTimer = -1.0f;
                EndAction();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();

            context.PauseInGame = false;
        }
    }
}
