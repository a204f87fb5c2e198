/*
 * Drives the inventory window: it creates the model, finds the view on the same object, and
 * connects the container grid, player data and message events. Initialize must run before
 * Activate, because Activate reads the PlayerInfo that Initialize copies from FightingService.
 * Activate records whether player data is loaded, refreshes the grids and then opens the container
 * tab. Per-frame grid updates run only when that recorded flag is true. Selecting a container
 * requests an unlock and, on success, rebuilds the active grid from the same PlayerInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.Extensions;
using Jalrivia.GameSystem.Model;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.SoundSystem;
using RTLTMPro;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Views.Components;
using Jalrivia.Shared.EventSystem;
using Jalrivia.GameSystem.Services;

namespace Jalrivia.GameSystem.UI
{
    public class InventoryController : BaseController
    {
        public InventoryView View { get; private set; }

        public InventoryModel Model { get; private set; }

        public ViewManager ViewManager { get; private set; }

        void Awake()
        {
            Model = new InventoryModel();
            View = GetComponent<InventoryView>();

            ViewManager = Singleton<ViewManager>.Instance;

            // Subscribed in Awake and removed in OnDestroy, so container rewards are handled even
            // while the window is disabled.
            Messenger.AddListener<RewardInfo>("ModeRewardsPublishedMsg", RewardsPublished);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // The back-press listener lives only while the component is enabled, so a hidden
            // window does not react to back.
            Messenger.AddListener("BackPressedMsg", OnBackPressed);
        }
        protected override void OnDisable()
        {
            base.OnDisable();

            Messenger.RemoveListener("BackPressedMsg", OnBackPressed);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Messenger.RemoveListener<RewardInfo>("ModeRewardsPublishedMsg", RewardsPublished);

            // Get returns null when no container grid exists, hence the check before
            // unsubscribing.
            InventoryGrid containerGrid = View.Get(InventoryModel.InventoryType.Container);
            if (containerGrid != null)
                containerGrid.ItemSelected -= ContainerSelected;
        }

        public override void Initialize()
        {
            base.Initialize();

            View.Initialize(Model);
            // Wired once here; OnDestroy removes the same handler.
            View.Get(InventoryModel.InventoryType.Container).ItemSelected += ContainerSelected;

            FightingService fightingService = ServiceLocator.Get<FightingService>();
            Model.PlayerInfo = fightingService.PlayerInfo;
        }

        public override void UpdateController()
        {
            base.UpdateController();

            if (!Model.PlayerInfoLoaded)
                return;

            View.UpdateGrids();
        }

        public void ViewContainers()
        {
            View.ActivateGrid(InventoryModel.InventoryType.Container);
        }

        public void RepopulateActiveGrid()
        {
            InventoryGrid activeGrid = View.Get(View.ActiveGridType);
            // Uses the type last passed to ActivateGrid; before any call, that is the enum's
            // default value, Container.
            activeGrid.Refresh(Model.PlayerInfo, () => {});
        }

        public override void Activate(bool wasInActive)
        {
            base.Activate(wasInActive);

            Singleton<ViewManager>.Instance.ShowPanel("pNavigation");
            Singleton<ViewManager>.Instance.ShowPanel("pAccountInfo");
            // Read once per activation, and nothing else in this class sets the flag, so data that
            // finishes loading later is only picked up on the next Activate.
            Model.PlayerInfoLoaded = Model.PlayerInfo.PlayerDataInitializationComplete.Value;
            View.RefreshGrids(Model.PlayerInfo, () => {
                // Start with the inventory tab
                ViewContainers();
            });
        }

        private void RewardsPublished(RewardInfo rewardInfo)
        {
            // Only rewards that came from a container open the pack-opening screen; rewards from
            // any other origin are ignored here.
            if(rewardInfo.Origin != RewardInfo.RewardOrigin.Container)
            {
                return;
            }
           
            
            PackOpeningController.ShowPackOpening(rewardInfo, () => { });     
        }

        private void OnBackPressed()
        {
            Singleton<ViewManager>.Instance.ShowPanel("pMainMenu", true);
        }

        void ContainerSelected(FillableGridItem obj)
        {
            ContainerView container = obj as ContainerView;

            // A successful unlock lists what is left. A failure shows a try-again-later dialog.
            FightingService.Instance.UnlockTimedChest(container.Container.ContainerInventoryItem,
                RepopulateActiveGrid,
                (error) => { DialogModel.ShowTryAgainLaterDialog(error); });
            
        }
    }
}
