/*
 * Drives the move between menus and fights. It loads the battle scene additively, sets up cameras,
 * panels and the battle core for the current BattleContext, and later unloads it, tracking a
 * MainMenu, Fight or FightOver state that is broadcast on every change. After SetResults, a
 * countdown timer whose length comes from a game constant calls OnResultsSet. That method sends
 * the results to the backend or broadcasts them locally, and uploads the first fighter's clone
 * unless the result was forced. The service listens for the match-results message and for fighter
 * actions from the battle core, forwarding actions to the context, and it drops both subscriptions
 * in OnDestroy. The instance is looked up through ServiceLocator and cached in a static field.
 */
using ZalviDor.ElbeTo;
using ZalviDor.BattleCore;
using Jalrivia.Shared.Support;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using System;
using UnityEngine;

namespace ZalviDor.Common
{
    public class BindingService: BaseMonoBehaviour
    {
        public enum States
        {
            MainMenu,
            Fight,
            FightOver
        }

        private States myState;
        private BattleContext battleContext;

        /// <summary>
        /// Current state; setting it broadcasts the change.
        /// </summary>
        public States State 
        { 
            get 
            { 
                return myState; 
            } 

            set 
            {
                // The value is broadcast on every assignment, including repeats, so listeners see
                // each step, such as Fight, then FightOver, then MainMenu during an unload.
                myState = value;
                Messenger.Broadcast<States>("BindingServiceState", State);
                Debug.Log("State set to :" + myState);
            }
        }

        private BattleResults battleResults;
        public BattleContext Context
        {
            get
            {
                return battleContext;
            }

            set
            {
                battleContext = value;
            }
        }

        public BattleResults Results
        {
            get
            {
                return battleResults; 
            }

            set
            {
                battleResults = value; 
            }
        }

        public BattleCoreMain BattleCoreMain
        {
            get;
            private set;
        }

        private void Awake()
        {
            // Both subscriptions made here are removed in OnDestroy, so a destroyed service
            // receives no further messages or actions.
            Messenger.AddListener<BattleContext, BattleResults>("MatchResultsPublishedMsg", ResultsPublished);

          	BCInterfaceUnity.FighterActionOccured += BCInterfaceUnity_FighterActionOccured;
        }

		protected override void OnDestroy()
		{
			base.OnDestroy ();

			// BattleCoreMainコールバック解除
			BCInterfaceUnity.FighterActionOccured -= BCInterfaceUnity_FighterActionOccured;

			Messenger.RemoveListener<BattleContext, BattleResults>("MatchResultsPublishedMsg", ResultsPublished);
		}

		public void SetResults(BattleResults results)
        {
            Results = results;

            // 一定時間待ってからリザルト表示に遷移する
            var countDownTimer = new GameObject().AddComponent<Jalrivia.Shared.Utilities.CountDownTimer>();
            // The callback is attached before the timer starts, so it is in place when the
            // countdown completes.
            countDownTimer.OnComplete = () => OnResultsSet();
            countDownTimer.DurationSec = Jalrivia.GameSystem.DataAccess.GameDataStore.Instance.ConstantsFloatMap["POST_KO_RESULT_COUNTDOWN_DURATION"].Value;
            countDownTimer.StartTimer();
        }

        void ResultsPublished(BattleContext context, BattleResults results)
        {
			// The third-dimension UI camera is switched on for every published result. Only
			// tutorials and forced results also return the state to MainMenu.
			Jalrivia.Shared.Extensions.MethodExtensionForMonoBehaviourTransform.SetActiveSafe ( Jalrivia.GameSystem.UI.ThirdDimensionUIService.Instance.ThirdDimensionCamera.gameObject, true);
            Jalrivia.Shared.Managers.ViewManager viewManager = Singleton<Jalrivia.Shared.Managers.ViewManager>.Instance;
			if (context.BattleType == BattleContext.FightType.Tutorial)
			{
				State = BindingService.States.MainMenu;                
			}
            else if (results.WasForced)
            {
                State = BindingService.States.MainMenu;
            }
        }

		void OnResultsSet()
		{
			// バトルログをサーバーに保存
			if( Context.PublishResultsToBackend )
			{
				// On success an analytics event is sent with the results. On failure the error
				// text is shown in a try-again-later dialog.
				Jalrivia.GameSystem.Services.FightingService.Instance.PublishMatchResults(
					Results, 
					()=>
					{
						Jalrivia.GameSystem.Analytics.ClydeEventBuilder.FightEndSendEventCLYDE( Results );
					}, 
					(string error)=>
					{
        					Jalrivia.GameSystem.DialogModel.ShowTryAgainLaterDialog(error);
					}
				);
			}
			else
			{
				// With no backend publish, the message is broadcast directly, which reaches this
				// service's own ResultsPublished listener.
				Messenger.Broadcast<BattleContext, BattleResults>("MatchResultsPublishedMsg", Context, Results);
			}

			// クローンデータをアップロード
			var cloneContext = Context.Fighters[0].Fighter.Clone.Value;

			// Only the first fighter's clone is uploaded, and only for a result that was not
			// forced. It is post-processed before the upload.
			if (cloneContext != null && !Results.WasForced)
			{
				ZalviDor.GameSystem.FighterCloning.FighterCloningService.Instance.PostProcessClone(cloneContext);
				ZalviDor.GameSystem.FighterCloning.FighterCloningService.Instance.UploadClone( cloneContext, Context.Fighters[0].Fighter, ()=>{},()=>{} );
			}
		}

        void BCInterfaceUnity_FighterActionOccured(FighterActionNotification action)
        {
            // Context stays null until a fight context is assigned, and actions arriving before
            // then are dropped.
            if (Context == null)
            {
                return;
            }

          	Context.OnActionOccured (action);
        }

		/// <summary>
		/// BattleCoreのロード完了通知
		/// </summary>
		void BattleCoreLoadComplete()
		{
			// ゲームモードがバトルモードならBluetoothのロードフラグを立てる
			if( BattleCoreMain.instance.GetGameMode() == GameMode.BattleMode )
			{
				// In battle mode the Bluetooth controller is also told that loading has finished.
				// Both branches notify the loading screen if one exists.
				Jalrivia.GameSystem.UI.BluetoothController bluetoothController = Jalrivia.GameSystem.UI.BluetoothController.Instance;

				if( bluetoothController != null )
				{
					bluetoothController.LoadComplete();
				}

				Jalrivia.GameSystem.UI.LoadingScreenController loadingScreenController = Singleton<Jalrivia.Shared.Managers.ControllerManager>.Instance.FindControllerOfType<Jalrivia.GameSystem.UI.LoadingScreenController>();

				if( loadingScreenController != null )
				{
					loadingScreenController.LoadComplete();
				}
			}
			else
			{
				Jalrivia.GameSystem.UI.LoadingScreenController loadingScreenController = Singleton<Jalrivia.Shared.Managers.ControllerManager>.Instance.FindControllerOfType<Jalrivia.GameSystem.UI.LoadingScreenController>();

				if( loadingScreenController != null )
				{
					loadingScreenController.LoadComplete();
				}
			}
		}

		/// <summary>
		/// 戦闘用シーンのロード
		/// </summary>
		/// <param name="hideUIPanels">If set to <c>true</c> hide U panels.</param>
		/// <param name="showTransition">If set to <c>true</c> show transition.</param>
		/// <param name="onSceneLoaded">On scene loaded.</param>
		public void LoadFightScene(bool hideUIPanels = true, bool showTransition = true, Action onSceneLoaded = null)
        {
            // Any running fight is unloaded first without the results screen, so its state moves
            // through FightOver to MainMenu before the new fight sets Fight.
            UnloadFightScene(false, false, null);

            // BattleCoreMain is set only in the load callback and is not cleared by
            // UnloadFightScene. The scene is therefore loaded, and the AI databases built, only on
            // the first call, and later calls reuse the existing core.
            if (BattleCoreMain == null) 
            {
                // AIデータベースの作成.
                AIDatabaseService.Instance.BuildDatabases();

                Jalrivia.GameSystem.Services.SceneLoaderService.Instance.LoadScene(Jalrivia.GameSystem.Services.SceneLoaderService.GameScenes.GameModeBattle, 
					(bool isloaded) =>
					{
						// The static instance is read after the additive load reports back, so it
						// is expected to exist by then.
						BattleCoreMain = BattleCoreMain.instance;

						// ロード完了のコールバックリストに追加
						BattleCoreMain.OnLoadComplete = BattleCoreLoadComplete;

						// Setup and the caller's callback run only after the scene has loaded, in
						// the same order as in the branch that reuses the core.
						BattleSetup(hideUIPanels, showTransition);
						if (onSceneLoaded != null)
						{
							onSceneLoaded();
						}
					}, 
					true,
					UnityEngine.SceneManagement.LoadSceneMode.Additive
				);
            }
            else
            {
				// ロード完了のコールバックリストに追加
				BattleCoreMain.OnLoadComplete = BattleCoreLoadComplete;

				BattleSetup(hideUIPanels, showTransition);
                if (onSceneLoaded != null)
                {
                    onSceneLoaded();
                }
            }
        }

        void BattleSetup(bool hideUIPanels = true, bool showTransition = true)
        {
            // State becomes Fight and is broadcast before the core is initialized.
            State = States.Fight;

            BattleCoreMain.Initialize();

			Jalrivia.Shared.Managers.ViewManager viewManager = Singleton<Jalrivia.Shared.Managers.ViewManager>.Instance;
			// A tutorial keeps only the tutorial panel whatever hideUIPanels says, while other
			// fight types hide all panels only when asked.
			if (Context.BattleType == BattleContext.FightType.Tutorial)
			{
				viewManager.HideAllPanelsExcept("pTutorialPanel");
			}
			else if (hideUIPanels)
			{
				viewManager.HideAllPanels();
			}

            // Out-game cameras stay on only for a fighter preview, while in-game cameras are
            // always switched on. For a Regular fight this leaves Reward, Map and FighterPreview
            // off and InGameCinematic and Battle on.
            CameraService.Instance.EnableCamerasFromMask(CameraService.OutGameCameraMask, battleContext.BattleType == BattleContext.FightType.FighterPreview);
            CameraService.Instance.EnableCamerasFromMask(CameraService.InGameCameraMask, true);

            battleContext.InitializeFighterContexts();

            if (battleContext.UseInGameCards)
            {
                viewManager.ShowPanel("pInGameCards");
            }

            // Fight-begin analytics and clearing the preview callbacks happen only for Regular
            // fights.
            if (Context.BattleType == BattleContext.FightType.Regular)
            {
                Jalrivia.GameSystem.Analytics.ClydeEventBuilder.FightBeginSendEventCLYDE(Context);
                Jalrivia.GameSystem.Services.FighterPreviewService.Instance.ClearCallbacks();
            }
        }

        public void UnloadFightScene(bool goToFightResults = true, bool showTransition = true, Action onComplete = null)
        {
            // The camera masks are swapped back and the core is shut down before unused assets are
            // released, so the core's assets can be freed by that release.
            if (BattleCoreMain != null)
            {
                CameraService.Instance.EnableCamerasFromMask(CameraService.OutGameCameraMask, true);
                CameraService.Instance.EnableCamerasFromMask(CameraService.InGameCameraMask, false);
                BattleCoreMain.Shutdown();

                Resources.UnloadUnusedAssets();
            }

            // Leaving a fight always passes through FightOver before MainMenu, and both are
            // broadcast.
            if (State == States.Fight)
            {
                State = States.FightOver;

                // On this path onComplete is not called. Music switches to "charasele" and a panel
                // is shown instead.
                if (goToFightResults) 
                {
                    State = States.MainMenu;
                    AudioService.Instance.PlayMusic("charasele");

					// A Bluetooth match clears its mode and goes to the Bluetooth panel while
					// connected (IsConnected() returns 1), otherwise to the map. Any other fight
					// goes to match results.
					if( Jalrivia.GameSystem.UI.BluetoothController.Instance != null && Jalrivia.GameSystem.UI.BluetoothController.Instance.IsBluetoothMode )
					{
						Jalrivia.GameSystem.UI.BluetoothController.Instance.IsBluetoothMode = false;

						if( BluetoothInterface.IsConnected() == 1 )
						{
							Singleton<Jalrivia.Shared.Managers.ViewManager>.Instance.ShowPanel("pBluetoothPanel", true);
						}
						else
						{
							Singleton<Jalrivia.Shared.Managers.ViewManager>.Instance.ShowPanel("pMap", true);
						}
					}
					else
					{
						Singleton<Jalrivia.Shared.Managers.ViewManager>.Instance.ShowPanel("pMatchResults");
					}
                    Jalrivia.GameSystem.UI.UICanvas.Instance.ShowBackground(true);
                }
                else
                {
                    State = States.MainMenu;

                    if (onComplete != null)
                    {
                        onComplete();
                    }
                }
            }
            else
            {
                // When no fight was running, onComplete is called right away.
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        }

        public void LoadInitialFightScene()
        {
            // An Initialization context keeps panels visible and skips the transition, and
            // OnFightActiveSet does not initialize clones for it.
            Context = new BattleContext { BattleType = BattleContext.FightType.Initialization };
            Context.Reset();
            LoadFightScene(false,false);
        }

		private static BindingService instance;
		/// <summary>
		/// A failed ServiceLocator lookup is swallowed and retried on each access while the field
		/// is still null.
		/// </summary>
		public static bool HasInstance {
			get{
				if (instance == null) {
					try
					{
						instance = ServiceLocator.Get<BindingService>();
					}
					catch
					{

					}
				}
				return instance != null;
			}
		}
        /// <summary>
        /// This can return null if ServiceLocator has no BindingService, so callers that may run
        /// without one should check HasInstance first.
        /// </summary>
        public static BindingService Instance
        {
            get
            {
                if (instance == null)
                {
                    try
                    {
                        instance = ServiceLocator.Get<BindingService>();
                    }
                    catch
                    {
                    }
                }
                return instance;
            }
        }

    }

}
