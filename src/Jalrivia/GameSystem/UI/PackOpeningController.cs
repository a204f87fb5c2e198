/*
 * Runs the reward panel from start to finish. ShowPackOpening opens the panel through ViewManager,
 * hides and remembers the other active panels, and calls PublishResults. PublishResults fades the
 * background in, clears the previous opening, waits for fighter previews to be destroyed, and then
 * starts the director, with ShowSummaryPanel as its completion callback and the Collect All button
 * wired to skip. CompleteOpening reverses all of this: it restores the hidden panels, hides the
 * panel, broadcasts the dismissal and invokes the caller's accept callback. Initialize must have
 * run before ShowPackOpening, because it creates the scene and director that ShowPackOpening
 * switches on.
 */
using System.Collections.Generic;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using System;
using ZalviDor.Common;
using ZalviDor.ElbeTo;
using System.Linq;

namespace Jalrivia.GameSystem.UI
{
    public class PackOpeningController : BaseController
    {
        public PackOpeningView View { get; private set; }

        public PackOpeningModel Model { get; private set; }

        /// <summary>
        /// Set on each ShowPackOpening call and invoked as the last step of CompleteOpening.
        /// </summary>
        private Action rewardAccepted { get; set; }

        /// <summary>
        /// Model and View exist from Awake on, so Initialize and the static entry point can use
        /// them.
        /// </summary>
        private void Awake()
        {
            Model = new PackOpeningModel();
            View = GetComponent<PackOpeningView>();
        }

        public override void Initialize()
        {
            base.Initialize();
            View.Initialize(Model);

            // The scene and director are created once for each controller and kept inactive. Every
            // later opening reactivates these same instances instead of creating new ones.
            Model.PackOpeningScene = Instantiate(View.PackOpeningScenePrefab);
            Model.Director = Instantiate(View.PackOpeningDirectorPrefab);
            
            Model.PackOpeningScene.SetActiveSafe(false);
            Model.Director.gameObject.SetActiveSafe(false);
        }

        public override void Activate(bool wasInActive)
        {
            base.Activate(wasInActive);
            View.HideSubViews();
            View.Background.gameObject.SetActiveSafe(true);
            // Alpha starts at zero so the fade in PublishResults begins from fully transparent.
            View.Background.alpha = 0f;
        }

        public override void Deactivate(bool wasActive)
        {
            base.Deactivate(wasActive);
            // Menu music comes back on leaving the panel, except in Proto3 mode. The director
            // switches to "shop" music when a pack starts.
            if (BattleCoreMain.instance.GetGameMode() != ZalviDor.BattleCore.GameMode.Proto3)
            {
                AudioService.Instance.PlayMusic("menu");
            }
        }

        public static void ShowPackOpening(RewardInfo rewardInfo, Action onAccepted)
        {
            // The callback receives the shown panel's object and does all the setup for this
            // opening there.
            Singleton<ViewManager>.Instance.ShowPanel("pRewardInfoPanel", false, (packPanel) =>
            {
                var packOpeningController = packPanel.GetComponent<PackOpeningController>();
                if (packOpeningController == null)
                {
                    D.Error("Unable to find pack opening controller");
                    return;
                }
                packOpeningController.Model.PackOpeningScene.SetActiveSafe(true);
                packOpeningController.Model.Director.gameObject.SetActiveSafe(true);
                packOpeningController.rewardAccepted = onAccepted;
                // The snapshot includes the pack panel itself. The loop skips it so it stays
                // visible, and CompleteOpening later reactivates every entry, this panel included,
                // before hiding it.
                packOpeningController.Model.PreviouslyOpenPanels = Singleton<ViewManager>.Instance.model.activePanels.ToList<PanelInfo>();
                for (int index = 0; index < packOpeningController.Model.PreviouslyOpenPanels.Count; index++)
                {
                    var panelInfo = packOpeningController.Model.PreviouslyOpenPanels[index];
                    if (panelInfo.gameObject != packPanel)
                    {
                        panelInfo.gameObject.SetActiveSafe(false);
                    }
                }
                packOpeningController.PublishResults(rewardInfo);
            });
        }

        /// <summary>
        /// Stores the reward and, when it has rewards, runs the whole start sequence from inside
        /// the fade-in's completion callback.
        /// </summary>
        public void PublishResults(RewardInfo aRewardInfo)
        {
            Model.RewardInfo = aRewardInfo;
            var hasRewards = Model.RewardInfo.HasRewards();
            // With no rewards there is no fade and the director never starts, so nothing here
            // leads on to CompleteOpening.
            if (hasRewards)
            {
                View.FadeBackground(true,
                    () => {
                        // Clears the previous pack's children and summary grid before the next
                        // director run starts.
                        DestroyReward();
                        CreateRewardDirector(() =>
                        {
                            // ShowSummaryPanel is the director's completion callback. FinishFlow
                            // calls it with the preprocessed reward list.
                            Model.Director.Initialize(this, ShowSummaryPanel, Model.RewardInfo);
                            Model.Director.StartOpenFlow();
                            UICanvas.Instance.ShowBackground(false);

                            var camera = CameraService.Instance.GetCamera(CameraService.eCameraType.Reward);
                            Model.Director.SetPosition();

                            // A listener is added on every opening. CompleteOpening removes all of
                            // them, so they do not pile up across openings.
                            View.CollectAllButton.onClick.AddListener(Model.Director.SkipFlow);
                        });
                    }
                );
            }
        }

        /// <summary>
        /// Called when the player leaves the pack opening. It tears down the director's contents
        /// first, then restores the UI, and invokes the caller's callback last, once the panel is
        /// hidden.
        /// </summary>
        public void CompleteOpening()
        {
            DestroyReward();

            for (int index = 0; index < Model.PreviouslyOpenPanels.Count; index++)
            {
                var panelInfo = Model.PreviouslyOpenPanels[index];
                panelInfo.gameObject.SetActiveSafe(true);
            }

            View.CollectAllButton.onClick.RemoveAllListeners();
            Singleton<ViewManager>.Instance.HidePanel("pRewardInfoPanel");
            Messenger.Broadcast("RewardPanelDismissed");

            UICanvas.Instance.ShowBackground(true);
            Model.PackOpeningScene.SetActiveSafe(false);
            Model.Director.gameObject.SetActiveSafe(false);
            if (rewardAccepted != null)
            {
                rewardAccepted();
            }
        }

        public void ShowItemInfoSubpanel(IRewardDisplay item, bool isDuplicate, bool shouldHideInfo)
        {
            View.ItemInfoSubPanel.RewardCount.gameObject.SetActiveSafe(true);
            // Counts against the deduplicated origin list, not the raw rewards. For example, 5
            // initial items with 3 left gives numberShown 2 and the text "ITEMS\n 2/5".
            var numberShown = Model.Director.PackProcesser.InitialItems.Count - Model.Director.RewardDisplayController.ItemsLeft;
            View.ItemInfoSubPanel.RewardCount.text = string.Format("ITEMS\n {0}/{1}", numberShown, Model.Director.PackProcesser.InitialItems.Count);
            View.ItemInfoSubPanel.gameObject.SetActiveSafe(true);
            View.ItemInfoSubPanel.ShowInfo(item, isDuplicate, shouldHideInfo);
        }

        /// <summary>
        /// Director is checked for null because it is created in Initialize, and this can run
        /// before the director exists.
        /// </summary>
        private void DestroyReward()
        {
            if (Model.Director != null)
            {
                Model.Director.Shutdown();
            }
            View.RewardSummarySubpanel.ClearGrid();
        }

        /// <summary>
        /// Directors are wired only after every fighter preview has been destroyed. The director's
        /// 3D camera is then registered as the Reward camera, which the director's FinishFlow
        /// unregisters. onSuccess runs only from inside that completion callback.
        /// </summary>
        private void CreateRewardDirector(Action onSuccess)
        {
            var ui = ThirdDimensionUIService.Instance;
            FighterPreviewService.Instance.DestroyAllPreviews(() =>
            {
                Model.Director.StateChanged = RewardStateChanged;
                CameraService.Instance.RegisterCamera(CameraService.eCameraType.Reward, Model.Director.ThreeDCamera);
                
                onSuccess();
                
            });
        }

        private void ShowSummaryPanel(List<IRewardSummary> items)
        {
            View.HideSubViews();
            View.RewardSummarySubpanel.gameObject.SetActiveSafe(true);
            View.RewardSummarySubpanel.Initialize(items);
        }

        /// <summary>
        /// Only Active acts here: it fades the background out. The director raises Active once
        /// reward preprocessing has finished.
        /// </summary>
        private void RewardStateChanged(PackOpeningDirector.DirectorState directorState)
        {
            switch(directorState)
            {
                case PackOpeningDirector.DirectorState.LoadingPack:
                    break;
                case PackOpeningDirector.DirectorState.Active:
                    View.FadeBackground(false, 
                        ()=> 
                        {
                            
                        }
                    ); 
                    break;
                case PackOpeningDirector.DirectorState.Complete:
                    break;
            }
        }
    }
}
