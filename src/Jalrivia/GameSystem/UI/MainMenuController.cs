/*
 * Runs the main menu panel. Awake creates the model and finds the view; Initialize hands the model
 * to the view and finds the account info controller. Each Activate sets the arena background,
 * shows navigation and account panels, picks a random featured fighter for a 3D preview, and
 * installs a quit-confirmation handler; the first Activate also subscribes to live events and
 * starts syncing them and the featured store. Deactivate undoes the per-activation parts, and
 * OnDestroy drops the live events subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.RequestHandlers;
using Jalrivia.Shared.Services;
using Jalrivia.Shared.Views.Components;
using Jalrivia.GameSystem.Chrono;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Effects;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.Networking;
using ZalviDor.Common;
using ZalviDor.Common.BindingRequests;
using ZalviDor.Common.GameStates;

namespace Jalrivia.GameSystem.UI
{
    public class MainMenuController : BaseController
    {
        public MainMenuView View { get; private set; }
        public MainMenuModel Model { get; private set; }
        public ViewManager ViewManager { get; private set; }

        [HideInInspector]
        public AccountInfoController AccountInfoController = null;

        public float CameraDistFromFighterPreview = 3f;
        public float CameraAngleOffForward = 45f;

        private void Awake()
        {
            Model = new MainMenuModel();
            View = GetComponent<MainMenuView>();
            ViewManager = Singleton<ViewManager>.Instance;

            Model.IsTryingToQuit = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (LiveEventsService.Instance != null)
            {
                // Checked for null so teardown does not fail when the live events service is
                // already gone.
                LiveEventsService.Instance.LiveEvents.Disconnect(PopulateLiveEventCarousel);
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            View.Initialize(Model);

            AccountInfoController = Singleton<ViewManager>.Instance.GetPanel("pAccountInfo").GetComponent<AccountInfoController>();

            View.PanelInfo.ChoreographerCallback = ChoreographerCalled;
        }

        public override void Activate(bool wasInActive)
        {
            base.Activate(wasInActive);

            Messenger.Broadcast("ShowBGTypeMsg", EffectCanvas.eBackgroundType.Arena); 

            if (!Model.ActivatedOnce)
            {
                Model.ActivatedOnce = true;

                // Subscribing happens once per model because ActivatedOnce stays true; the
                // carousel is filled when the service reports events.
                LiveEventsService.Instance.LiveEvents.Connect(PopulateLiveEventCarousel);
                LiveEventsService.Instance.DelayedSyncLiveEvents();
                LiveEventsService.Instance.SyncFeaturedStore();

                D.Log("Event Fetch Complete");
            }

            // Added on each activation and removed in Deactivate, so the two calls stay paired.
            Messenger.AddListener("BackPressedMsg", OnBackPressed);

            if (Model.AccountInfo != null)
            {
                Model.AccountInfo.MainMenuStateChanged(true);
            }

            ViewManager.ShowPanel("pNavigation");
            ViewManager.ShowPanel("pAccountInfo");

            NextFighter();

            // Replaced on every activation and cleared in Deactivate, so the prompt appears only
            // while this menu is active.
            Singleton<ViewManager>.Instance.DidRequestApplicationQuit = () =>
            {
                // A second quit request while the dialog is open is ignored until the player
                // answers.
                if (!Model.IsTryingToQuit)
                {
                    Model.IsTryingToQuit = true;
                    DialogModel.ShowGenericYesNoDialog("QUIT", "Are you sure you want to quit this application?", "YES", "NO", (bool yes) =>
                    {
                        Model.IsTryingToQuit = false;
                        if (yes)
                        {
                            // When a binding service exists the fight scene is unloaded before
                            // quitting; otherwise the app quits at once.
                            if (BindingService.HasInstance)
                            {
                                BindingService.Instance.UnloadFightScene(false, false, () =>
                                {
                                    Application.Quit();
                                });
                            }
                            else
                            {
                                Application.Quit();
                            }
                        }
                    });
                }
            };

            ZalviDor.Common.AudioService.Instance.PlayMusic("menu");
        }

        public override void Deactivate(bool wasActive)
        {
            base.Deactivate(wasActive);

            Singleton<ViewManager>.Instance.DidRequestApplicationQuit = null;

            if (Model.AccountInfo != null)
            {
                Model.AccountInfo.MainMenuStateChanged(false);
            }

            // Previews are destroyed only when leaving an active state.
            if (wasActive)
            {
                FighterPreviewService.Instance.DestroyAllPreviews(() => { });
            }

            Messenger.RemoveListener("BackPressedMsg", OnBackPressed);
        }

        public override void UpdateController()
        {
            base.UpdateController();
            // Runs each controller update so carousel items can refresh, such as their countdowns.
            View.LiveEventCarousel.UpdateGrid();
        }

        public void GoToStore()
        {
            Singleton<ViewManager>.Instance.ShowPanel("pStorePanel", true);
        }

        public void GoToVault()
        {
            Singleton<ViewManager>.Instance.ShowPanel("pVaultPanel", true, (panelObject) =>
            {
                VaultController vault = panelObject.GetComponent<VaultController>();
                vault.Model.Caller = VaultModel.eCaller.MainMenu;
            });
        }

        public void NextFighter()
        {
            var gameData = GameDataStore.Instance;
            // Only fighters marked Unlockable can be featured; a new random one is chosen on every
            // activation.
            var validFighters = from f in GameDataStore.Instance.FighterMap.Values where f.Unlockable select f;
			var featuredFighter = RandomService.Instance.RandomValue(validFighters.ToList());
            
            Model.FeaturedFighter = new FighterInfo(featuredFighter, FighterInfo.AgentTypes.Display);
            View.FeaturedFighterInfo.FighterInfo = Model.FeaturedFighter;

            CreatePreview();
        }
        
        public void LoadFriends()
        {
            AccountInfoController.LoadFriends();
        }

        void PopulateLiveEventCarousel(List<LiveEventInfo> events)
        {
            // An empty event list leaves the carousel with its current items.
            if (events.Count > 0)
            {
                View.LiveEventCarousel.RefreshList(events, () => { });
            }
        }

        void CreatePreview()
        {
            FighterPreviewService.Instance.CreatePreview(Model.FeaturedFighter, View.ThreeDAnchorPoint, View.CameraDistFromFighterPreview, View.CameraAngleOffForward, View.CameraOffset, (preview) =>
            {
                // The preview is activated only after its in-game model is set, not when it is
                // first created.
                preview.InGameModelSet = (previewInstance) =>
                {
                    FighterPreviewService.Instance.ActivatePreview(previewInstance);
                };
            });
        }

        void OnBackPressed() { }

        void ChoreographerCalled()
        {
            // The carousel's animation flag follows whether this controller is active and enabled
            // when the choreographer calls.
            View.LiveEventCarousel.ScrollRect.isAnimateNotInProgress = isActiveAndEnabled;
        }
    }
}
