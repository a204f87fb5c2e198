/*
 * Controls the map screen, where the player picks a fight mode (story, dojo challenge, live event)
 * and the matching sub-view takes over. Initialize creates the view panels, binds them to the
 * MapModel made in Awake, subscribes to reward and match-result messages and copies the player
 * from FightingService; the first Activate after that sets up the mode views with that player.
 * Mode changes go through AttemptSelectMode into Model.Mode, and back presses are offered first to
 * the current mode's view before falling back to mode select or the main menu.
 */
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.MVC.Controllers;
using ZalviDor.Common;
using System;

namespace Jalrivia.GameSystem.UI
{
    public class MapController : BaseController
    {
        public MapView View { get; private set; }
        public MapModel Model { get; private set; }
        public ViewManager ViewManager { get; private set; }

        void Awake()
        {
            Model = new MapModel();
            View = GetComponent<MapView>();
            ViewManager = Singleton<ViewManager>.Instance;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // The back-button listener exists only while the controller is enabled; OnDisable
            // removes it.
            Messenger.AddListener("BackPressedMsg", OnBackPressed);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            Messenger.RemoveListener("BackPressedMsg", OnBackPressed);

        }

        /// <summary>
        /// Reward and result listeners added in Initialize are removed only here, so they keep
        /// firing while the object is disabled.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            Messenger.RemoveListener("BackPressedMsg", OnBackPressed);
            Messenger.RemoveListener<RewardInfo>("ModeRewardsPublishedMsg", RewardsPublished);
            Messenger.RemoveListener<BattleContext, BattleResults>("MatchResultsPublishedMsg", ResultsPublished);
        }

        public override void Activate(bool wasInActive)
        {
            base.Activate(wasInActive);
            Messenger.Broadcast<EffectCanvas.eBackgroundType>("ShowBGTypeMsg", EffectCanvas.eBackgroundType.GreyTones);
            // Initialize resets ModesInitialized, so the sub-views are set up once per Initialize,
            // on the first activation, after PlayerInfo has been read.
            if (!Model.ModesInitialized)
            {
                InitializeNodes();
                Model.ModesInitialized = true;
            }
            Singleton<ViewManager>.Instance.ShowPanel("pAccountInfo");
            ZalviDor.Common.AudioService.Instance.PlayMusic("charasele");
        }

        public override void Initialize()
        {
            base.Initialize();
            View.CreatePanels();
            View.Initialize(Model);
            Messenger.AddListener<RewardInfo>("ModeRewardsPublishedMsg", RewardsPublished);
            Messenger.AddListener<BattleContext, BattleResults>("MatchResultsPublishedMsg", ResultsPublished);
            FightingService fightingService = ServiceLocator.Get<FightingService>();
            Model.PlayerInfo = fightingService.PlayerInfo;
            Model.ModesInitialized = false;
        }

        public override void UpdateController()
        {
            base.UpdateController();

            Model.UpdateFilters();
        }

        public void SetStoryMode()
        {
            AttemptSelectMode(BattleContext.FightOrigin.Story);
        }

        public void SetBluetoothMode()
        {
            Singleton<ViewManager>.Instance.ShowPanel("pBluetoothPanel", true);
        }

        public void SetDojoChallengeMode()
        {
            AttemptSelectMode(BattleContext.FightOrigin.DojoChallenge);
        }

        public void SetLiveEventMode()
        {
            AttemptSelectMode(BattleContext.FightOrigin.LiveEvent);

            // Marks the live event view as opened from mode select, so a back press it doesn't
            // consume returns to mode select rather than the main menu. This is set even when
            // AttemptSelectMode refused the mode.
            View.LiveEventView.Caller = LiveEventView.eCaller.FightScreen;
        }

        public void ShowModeSelect()
        {
            View.ViewFilterSubPanelActivated(false);
        }

        void InitializeNodes()
        {
            View.DojoChallengeView.Initialize(Model.PlayerInfo);
            View.LiveEventView.Initialize(Model.PlayerInfo);
            View.StoryView.OnPlayerInfoLoaded(Model.PlayerInfo);
        }

        void RewardsPublished(RewardInfo rewardInfo)
        {
            // Only rewards from a match result reach the active filter; rewards of any other
            // origin are ignored.
            if (rewardInfo.Origin != RewardInfo.RewardOrigin.MatchResult)
            {
                return;
            }

            Model.PublishReward(rewardInfo);
        }

        private void AttemptSelectMode(BattleContext.FightOrigin mode)
        {
            // The fighter check runs only when the view asks for it; otherwise the mode is set at
            // once.
            if (View.ModeSelectPromptNotEnoughFighters)
            {
                System.Collections.Generic.List<FighterInfo> lockedAttackers = null;
                // Live event mode keeps this default minimum of one fighter.
                int minimumNeeded = 1;
                switch (mode)
                {
                    case BattleContext.FightOrigin.Story:
                    {
                            lockedAttackers = StoryService.Instance.GetAttackers();
                            minimumNeeded = StoryInfo.NumAttackersForChapter;
                            break;
                    }
                    case BattleContext.FightOrigin.DojoChallenge:
                    {
                            lockedAttackers = DojoService.Instance.GetAttackers();
                            minimumNeeded = DojoInfo.NumFightersForDojo;
                            break;
                    }

                    case BattleContext.FightOrigin.LiveEvent:
                    {
                            lockedAttackers = LiveEventsService.Instance.GetAttackers();
                            break;
                    }
                }

                // A non-null locked list means a team is already locked for the mode, so
                // availability isn't checked. Otherwise, with a minimum of 3 and 2 available
                // fighters, the dialog shows and Model.Mode stays unchanged.
                if (lockedAttackers == null)
                {
                    System.Collections.Generic.List<FighterInfo> playerFighters = Model.PlayerInfo.GetAvailableFighters();
                    if (playerFighters.Count < minimumNeeded)
                    {
                        DialogModel.ShowGenericOkDialog("Not Enough Fighters", "You don't have enough non-locked fighters", "OK");
                        return;
                    }
                }
            }
            // Setting Mode switches MapModel's active filter and raises ModeSet.
            Model.Mode = mode;
        }

        void PlayerInfoLoaded(bool connected)
        {
        }

        private void OnBackPressed()
        {
            bool consumeBack = false;
            // First pass: the current mode's view may consume the press by leaving a sub-panel;
            // with no mode selected, back goes to the main menu.
            switch (Model.Mode)
            {
                case BattleContext.FightOrigin.DojoChallenge:
                {
                    if (View.DojoChallengeView.ProcessBackPressed())
                    {
                        consumeBack = true;
                        DebugFramework.D.Log("Story view consumed back button");
                    }
                    break;
                }

                case BattleContext.FightOrigin.LiveEvent:
                {
                    if (View.LiveEventView.ProcessBackPressed())
                    {
                        consumeBack = true;
                        DebugFramework.D.Log("Live event view consumed back button");
                    }

                    break;
                }

                case BattleContext.FightOrigin.Story:
                {
                    if (View.StoryView.ProcessBackPressed())
                    {
                        consumeBack = true;
                        DebugFramework.D.Log("Story view consumed back button");
                    }
                    break;
                }

                case BattleContext.FightOrigin.None:
                {
                    Singleton<ViewManager>.Instance.ShowPanel("pMainMenu", true);
                    consumeBack = true;
                    break;
                }
            }

            // Second pass, only when nothing consumed the press: a live event opened from the main
            // menu returns there without resetting Mode; every other case resets Mode to None and
            // shows mode select.
            if (!consumeBack)
            {
                switch (Model.Mode)
                {
                    case BattleContext.FightOrigin.LiveEvent:
                    {
                        if (View.LiveEventView.Caller == LiveEventView.eCaller.MainMenu)
                        {
                            Singleton<ViewManager>.Instance.ShowPanel("pMainMenu", true);
                        }
                        else if (View.LiveEventView.Caller == LiveEventView.eCaller.FightScreen)
                        {
                            Model.Mode = BattleContext.FightOrigin.None;
                            ShowModeSelect();
                        }
                        break;
                    }

                    default:
                    {
                        Model.Mode = BattleContext.FightOrigin.None;
                        ShowModeSelect();
                        break;
                    }
                }

            }
        }

        void ResultsPublished(BattleContext context, BattleResults results)
        {
            // The battle context is not used; only the results go to the active filter.
            Model.PublishResult(results);
        }
    }
}
