/*
 * Prepares the loading screen and fades it away when loading ends. SetParameters sets the
 * background, tooltip and fighter widgets. When both fighters are given, it animates their
 * portraits, keeps the callback for the view to call when the fade finishes, and starts
 * View.Fade(true). Otherwise it sets the canvas fully opaque and calls the callback at once.
 * LoadComplete then calls View.Fade(false).
 */
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.Extensions;

using Jalrivia.GameSystem.Model;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.SoundSystem;
using System;
using UnityEngine.UI;
using UnityEngine;
using Jalrivia.Shared.EventSystem;

namespace Jalrivia.GameSystem.UI
{
    public class LoadingScreenController : BaseController
    {
        public LoadingScreenView View { get; private set; }

        public LoadingScreenModel Model { get; private set; }

        void Awake()
        {
            Model = new LoadingScreenModel();

            View = GetComponent<LoadingScreenView>();
        }

        public override void Initialize()
        {
            base.Initialize();
            View.Initialize(Model);
        }
        public void SetParameters(FighterInfo fighter1 = null, FighterInfo fighter2 = null, bool displayToolTip = false, Action onFadeOutComplete = null)
        {
            Messenger.Broadcast("ShowBGTypeMsg", EffectCanvas.eBackgroundType.Loading);

            View.ActivateToolTip(displayToolTip);

            View.Fighter1Widget.FighterInfo = fighter1;
            View.Fighter2Widget.FighterInfo = fighter2;

            // Portraits need both fighters; with one fighter or none, the screen goes straight to
            // full opacity.
            bool showPortraits = (fighter1 != null && fighter2 != null);
            View.ShowPortraits(showPortraits);
            if (showPortraits)
                View.AnimatePortraits(View.Fighter1Widget.LargePortrait, View.Fighter2Widget.LargePortrait);

            View.GetReadySequence();

            if(!showPortraits)
            {
                View.FadeCanvas.alpha = 1f;
                // Called synchronously before SetParameters returns, so callers cannot rely on it
                // running later.
                if (onFadeOutComplete != null)
                    onFadeOutComplete();
            }
            else
            {
                View.FadeCompleteCallback = onFadeOutComplete;
                View.Fade(true);
            }
        }

        public void LoadComplete()
        {
            View.Fade(false);
        }
    }
}
