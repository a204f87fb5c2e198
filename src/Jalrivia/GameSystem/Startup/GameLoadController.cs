/*
 * Runs the game's startup as one chain of named steps on a task. It registers platform, backend,
 * metadata, asset bundle and gameplay services with the ServiceLocator in a fixed order, because
 * later steps read what earlier ones registered. Asynchronous work is started in one step and
 * confirmed by a following "Wait" step that returns a local flag, which the callback sets when the
 * work is done. Controller loading is tracked through messenger start and done messages that add
 * and remove names in a list. At the end the listeners are removed, the game state becomes Active,
 * the boot panel is destroyed and per-request backend queue times go out in an analytics event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalrivia.Shared;
using Jalrivia.Shared.TaskSystem;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using static Jalrivia.Shared.DataAccess.JsonAPIService;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.Notification;
using Jalrivia.Shared.GameAPIService.PlayerAPI;
using Jalrivia.Shared.GameAPIService.RemoteCodeAPI;
using Jalrivia.Shared.GameAPIService.SocialAPI;
using Jalrivia.Shared.Services;
using ZalviDor.Common;
using ZalviDor.GameSystem.FighterCloning;
using ZalviDor.GameSystem.Profiling;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.Analytics;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.UI;
using Jalrivia.GameSystem.DataAccess.APIService;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.Store;
using Facebook.Unity;
using Jalrivia.Benchmark;

namespace Jalrivia.GameSystem.Startup
{
    /// <summary>
    /// Startup controller that builds and runs the whole load sequence in Initialize. The two
    /// fields hold state that outlives a single step: which controllers are still loading, and
    /// summed backend queue times.
    /// </summary>
    public class GameLoadController : GameLoadControllerBase
    {
        /// <summary>
        /// Names of controllers that have announced a start but not yet a finish. The "Wait for
        /// Controllers" step completes only when this list is empty.
        /// </summary>
        private List<string> controllersToLoad = new List<string>();
        /// <summary>
        /// Total queued time per rate-limited backend entry name, truncated to whole units. It is
        /// filled by the rate limiter callback and sent with the initialization analytics event in
        /// the "Finish" step.
        /// </summary>
        private Dictionary<string, int> backendBenchies = new Dictionary<string, int>();

        public GameLoadController() : base() { }

        /// <summary>
        /// Compared with AppEnvironment. "dev" makes the metadata API load in LocalOnly mode
        /// instead of OnlineIfAvailable.
        /// </summary>
        const string ENV_DEV = "dev";
        /// <summary>
        /// Any environment other than "prod" passes true as the second argument when CLYDE is
        /// initialized.
        /// </summary>
        const string ENV_PROD = "prod";
        /// <summary>
        /// Queues every startup step on the task and returns after queuing. Steps run later in the
        /// order they are chained. debugInitialization skips downloads, preloads and analytics
        /// events. clydeDebugInitialization still starts analytics and shows the CLYDE debug panel
        /// at the end.
        /// </summary>
        public override void Initialize(Task task,
                                        GameObject startup,
                                        GameObject cgf,
                                        bool debugInitialization,
                                        bool clydeDebugInitialization)
        {
            // Initialize the boot controller.
            var bootCtr = ControllerManager.Instance.FindControllerOfType<BootController>();
            // bootCtr may be null. Every progress update below checks for that, so startup still
            // works without a boot controller.
            if (bootCtr != null) { bootCtr.SetStepName("Initializing..."); }

            // The base call runs before any step, and the steps depend on the cgfSystem and
            // gameController objects the steps use.
            base.Initialize(task, startup, cgf, debugInitialization, clydeDebugInitialization);

            // Panels loaded ahead of time by the "Preload Panels" step and then initialized
            // together in "Initialize Panels". "pTutorialPanel" is the panel shown when loading
            // finishes outside debug mode.
            preloadPanelList = new List<string>()
            {
                "pMainMenu",
                "pMap",
                "pBluetoothPanel",
                "pCharacterBuilder",
                "pTransitionPanel",
                "pBattleUI",
                "pStorePanel",
                "pVaultPanel",
                "pMatchResults",
                "pInventoryPanel",
                "pNavigation",
                "pAccountInfo",
                "pTutorialPanel",
                "pSocialPanel",
                "pRewardInfoPanel",
                "pLeaderboardPanel",
                "pAchievementPanel",
                "pSettingsPanel",
                "pLoadingScreen"
            };

            // These locals are captured by the step lambdas. Each one is set to true by a callback
            // and polled by the matching "Wait" step, so they are the only link between a step
            // that starts work and the step that waits for it.
            bool isBackendReady = false;
            bool isCustomBeReady = false;
            bool isMetadataLoaded = false;
            bool arePanelsLoaded = false;
            bool areBundlesLoaded = false;
            bool areSmallPortraitsLoaded = false;
            bool areUIBundlesLoaded = false;
            // Step counts for the progress display. The second argument of
            // AssetBundleLoadingCallback counts down from these totals. For example, "Init Random"
            // reports 4 - 3 = 1 of 4, and the last event step reports 15 - 15 = 0 of 15.
            var totalLoadingJobNum = 15;
            var totalInitilizingJobNm = 4;

			task.then("Load System Services", (t, dt) => {
				// The root benchmark is ended and printed in the "Finish" step, so it spans the
				// whole startup.
				Benchmarker.Begin("GameLoadController_Root", true);
				
                // The application info service must be loaded and registered first, because later
                // steps read PlayFab, metadata, backend and analytics settings from
                // ElbeToApplicationInfoService.Instance.
                var fightAppInfo = cgfSystem.GetOrAddComponent<ElbeToApplicationInfoService>();
                fightAppInfo.LoadFromResource();
                ServiceLocator.Add(fightAppInfo);
				
				fightAppInfo.RegisterDebugInfo("DeviceID", ApplicationInfoService.Instance.GetUserID());
 
                // Shows the first progress value, 4 of 4, before any backend work begins.
                if (bootCtr != null ){ bootCtr.AssetBundleLoadingCallback(string.Empty, totalInitilizingJobNm, totalInitilizingJobNm); }
				
				// Registered here so that the account check callback can fetch the same
				// AppGuardService and give it the player's id.
				AppGuardService appGuardService = cgfSystem.GetOrAddComponent<AppGuardService>();
				ServiceLocator.Add(appGuardService);
				return true;
				
			}, true).then("Init Backend", delegate(Task t, double dt)
            {
                // This benchmark is ended only in "Init Metadata", so it covers both backends and
                // the random seed step.
                Benchmarker.Begin("GameLoadController_BackendInit");
                var playfab = cgfSystem.GetOrAddComponent<PlayfabService>();
                ServiceLocator.Add(playfab);
				
				// The PlayFab configuration is built entirely from the application info service's
				// values.
				PlayfabService.PlayfabAPIConfiguration config = new PlayfabService.PlayfabAPIConfiguration();
				config.TitleId = Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.PlayfabTitleID;
                config.CloudScriptVersion = Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.PlayfabCloudScriptVersion;
                config.MetadataEnvironment = Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.MetadataEnvironment;
                config.AppVersion = Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.GetAppVersionShort();
                config.CatalogVersion = Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.PlayfabCatalogVersion;
                config.StoreVersion = Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.PlayfabStoreVersion;
                config.FeaturedStoreVersion = Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.PlayfabFeaturedStoreVersion;
                config.AugmentedDispatcher = new AugmentedResponseService();
                // The dispatcher is registered under its interface so that "Initialize custom
                // backend" can hand the same instance to BeService.Setup.
                ServiceLocator.AddRaw<IAugmentedResponseDispatcher>(config.AugmentedDispatcher);
                config.InventoryUpdater = new InventoryUpdateResponseListener();
				
				// The Facebook and PlayFab setup is nested in callbacks, and this step returns
				// true at once. Readiness is signalled only by isBackendReady at the end of the
				// account check.
				FB.Init(() => {
                    bool isLoggedIn = FB.IsLoggedIn;
                    bool isInitialized = FB.IsInitialized;
                    // When there is no current Facebook token, null is passed, so PlayFab
                    // initializes without one.
                    var accessToken = AccessToken.CurrentAccessToken == null ? null : AccessToken.CurrentAccessToken.TokenString;

					playfab.Initialize(config, accessToken, (onSuccess) => {

					    PlayfabRateLimitedClientAPI rateLimitAPI = ServiceLocator.Get<PlayfabRateLimitedClientAPI>();
                        // Adds each reported queue time to the total for that entry name. For
                        // example, reports of 120.7 and 30.2 for one name store 120, then 120 + 30
                        // = 150, because each value is truncated before it is added.
                        Action<string, double> queueMon = (string name, double queuedTime) => {
                            D.Log(string.Format("[RATELIMITER] Entry {0} Queued Time {1}", name, queuedTime));
                            if (!backendBenchies.ContainsKey(name))
                            {
                                backendBenchies.Add(name, (int)queuedTime);
                            }
                            else
                            {
                                backendBenchies[name] = backendBenchies[name] + (int)queuedTime;
                            }
                        };
                        rateLimitAPI.RegisterNotification(queueMon);

                        AccountController accountController = new AccountController();
                        // The account check must succeed before anything that needs IPlayer. The
                        // success callback registers services keyed on the PlayFab user id, and
                        // the error callback shows a fatal dialog without setting isBackendReady.
                        accountController.AccountCheck(debugInitialization, () =>
                        {
                            D.Log("Backend initialized");
                            Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.RegisterDebugInfo(
                              "TitleId", Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.GetGameID());
                            Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.RegisterDebugInfo(
                              "CloudScriptVersion", Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.PlayfabCloudScriptVersion.ToString());
                            Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.RegisterDebugInfo(
                              "PlayFabId", ServiceLocator.Get<IPlayer>().UserId);

                            // Facebook and player services are created only after the account
                            // check, because PlayerService.Initialize needs the user id from
                            // IPlayer.
                            var facebookService = cgfSystem.GetOrAddComponent<FacebookService>();
                            ServiceLocator.Add(facebookService);

                            var playerService = cgfSystem.GetOrAddComponent<PlayerService>();
                            playerService.Initialize(ServiceLocator.Get<IPlayer>().UserId);
                            ServiceLocator.Add(playerService);
							
							// Gets the AppGuardService registered in "Load System Services" and
							// ties it to the player id and device id.
							AppGuardService appGuardService = ServiceLocator.Get<AppGuardService>();
							appGuardService.SetUserId(ServiceLocator.Get<IPlayer>().UserId);
							appGuardService.SetUniqueClientId(Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.GetUserID(), 180);

							// The push notification sender id comes from the application info
							// service.
							var pushNotificaitonService = cgfSystem.GetOrAddComponent<PlayFabAndroidPushNotificationService>();
							pushNotificaitonService.InitializePushNotification(Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.AndPushSenderId);
							
                            // The flag is set last, so every service above is registered before
                            // "Wait for Backend" lets the chain continue.
                            isBackendReady = true;
                        }
                        ,
                        (error) =>
                        {
                            // If we encounter connection errors on the account check, show the "Fatal Error" dialog.
                            DialogModel.ShowFatalErrorClientDialog();
                        });
                    }
						);
                }, null);

                // This runs right after FB.Init is called, before its callbacks run, so it reports
                // 3 of 4 while the backend is still connecting.
                if (bootCtr != null ){ bootCtr.AssetBundleLoadingCallback(string.Empty, totalInitilizingJobNm - 1, totalInitilizingJobNm); }
                return true;

            }, true).then("Wait for Backend", (t, dt) => {
                // Completes once the account check success callback has run. After the fatal error
                // path the flag stays false.
                return isBackendReady;
            }, true).then("Initialize custom backend", delegate(Task t, double dt) {
                var beService = cgfSystem.GetOrAddComponent<BeService>();
                ServiceLocator.Add(beService);
                // The custom backend gets its URL prefix and the shared augmented response
                // dispatcher before it logs in.
                beService.Setup(Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.CustomBackendUrlPrefix, ServiceLocator.Get<IAugmentedResponseDispatcher>());
                // The login uses the PlayFab session ticket, which exists only after the backend
                // wait. Success sets isCustomBeReady for the next step.
                beService.Login(ServiceLocator.Get<IPlayer>().SessionTicket, () => {
                    isCustomBeReady = true;
                    D.Log("Custom Backend initialized");
                }, (retryCallback) => {
                    DialogModel.ShowTryAgainDialog("Connection to Custom Backend Failed!", retryCallback);
                    return true;
                });

                if (bootCtr != null ){ bootCtr.AssetBundleLoadingCallback(string.Empty, totalInitilizingJobNm - 2, totalInitilizingJobNm); }
                return true;
            }, true).then("Wait for custom backend", (t, dt) => {
                return isCustomBeReady;
            }, true).then("Init Random", delegate(Task t, double dt) {
                var randomService = cgfSystem.GetOrAddComponent<RandomService>();
                ServiceLocator.Add(randomService);
                // The seed comes from the current clock ticks. The cast to int keeps only the low
                // 32 bits of the tick count in an unchecked context.
                randomService.Seed = (int)(DateTime.Now.Ticks);

                if (bootCtr != null ){ bootCtr.AssetBundleLoadingCallback(string.Empty, totalInitilizingJobNm - 3, totalInitilizingJobNm); }
                return true;
            }, true).then("Init Metadata", delegate(Task t, double dt)
            {
                Benchmarker.End("GameLoadController_BackendInit");
                Benchmarker.Begin("GameLoadController_MetadataInit", true);
                D.Log("Initializing Metadata");

                // The metadata URL from IMetadata is used unless MetadataVersionOverride is
                // non-empty, in which case the client metadata URL replaces it.
                var baseUrl = ServiceLocator.Get<IMetadata>().MetadataBaseURL;
                if (Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.MetadataVersionOverride != string.Empty)
                {
                    baseUrl = Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.GetClientMetadataUrl();
                }

                var gmDataAPIService = cgfSystem.GetOrAddComponent<GameAPIService>();
                gmDataAPIService.SetEndpoints(ServiceLocator.Get<IMetadata>().MetadataIndexEndpoint, baseUrl);
                ServiceLocator.Add(gmDataAPIService);

                // The listener is added before api.Initialize, so a "LoadComplete:Metadata"
                // broadcast raised during initialization still sets the flag.
                Messenger.AddListener("LoadComplete:Metadata", delegate {
                    isMetadataLoaded = true;
                });

                var api = GameAPIService.Instance;
                // Metadata requests get a 6 second timeout.
                api.timeoutSeconds = 6;
                if (Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.AppEnvironment == ENV_DEV)
                    api.Initialize(DataMode.LocalOnly);
                else
                    api.Initialize(DataMode.OnlineIfAvailable);

                // Reports 0 of 4, the last initialization progress value.
                if (bootCtr != null ){ bootCtr.AssetBundleLoadingCallback(string.Empty, totalInitilizingJobNm - 4, totalInitilizingJobNm); }
				return true;

            }, true).then("Wait for Metadata", (t, dt) => {
                return isMetadataLoaded;
            }, true).then("Init AssetBundles", delegate(Task t, double dt)
            {
				Benchmarker.End("GameLoadController_MetadataInit");
				// In debug mode no bundles are downloaded, and the flag is set directly so the
				// wait step passes at once.
				if (!debugInitialization)
                {
                    var assetBaseUrl = ServiceLocator.Get<IMetadata>().AssetBaseURL;
                    // Works like the metadata URL: a non-empty AssetBundleVersionOverride switches
                    // to the client asset bundle URL.
                    if (Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.AssetBundleVersionOverride != string.Empty)
                    {
                        assetBaseUrl = Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.GetClientAssetBundleUrl();
                    }

                    if (bootCtr)
                    {
                        bootCtr.SetStepName("Downloading...");
                        // Resets the display to a full bar under the "Downloading..." label before
                        // per-bundle progress arrives.
                        bootCtr.AssetBundleLoadingCallback(string.Empty, 1, 1);
                    }

                    // Both the success callback and the error callback set areBundlesLoaded. A
                    // failed download therefore lets the chain continue instead of stopping at
                    // "Wait for AssetBundles". The progress and completion callbacks are passed on
                    // to the boot controller per bundle.
                    AssetBundleHandler.Initialize(
                            this.gameController,
                            assetBaseUrl,
                            () => { areBundlesLoaded = true; },
                            (errMsg) => { areBundlesLoaded = true; },
                            (bundleName, loaded, requested) =>
                            {
                                if (bootCtr != null ) { bootCtr.AssetBundleLoadingCallback(bundleName, loaded, requested); }
                            },
                            (bundleName, loaded, requested) =>
                            {
                                if (bootCtr != null ) { bootCtr.AssetBundleLoadCompleteCallback(bundleName, loaded, requested); }
                            }
                    );
                }
                else { areBundlesLoaded = true; }
                
                return true;
            }, true).then("Wait for AssetBundles", (t, dt) =>
            {
                return areBundlesLoaded;
            }, true).then("Init Services", (t, dt) =>
            {
                Benchmarker.Begin("GameLoadController_Services", true);
                if (bootCtr != null ){
                    bootCtr.SetStepName("Loading...");
                    // Switches the display to the loading phase and starts the 15-step countdown
                    // at 15 of 15.
                    bootCtr.AssetBundleLoadingCallback(string.Empty, totalLoadingJobNum, totalLoadingJobNum);
                }

                // Gameplay services are attached to gameController, while the platform and backend
                // services above were attached to cgfSystem.
                var sceneLoaderSvc = gameController.GetOrAddComponent<SceneLoaderService>();
                ServiceLocator.Add(sceneLoaderSvc);

                var uiResourceSvc = gameController.GetOrAddComponent<UIResourceService>();
                ServiceLocator.Add(uiResourceSvc);

                var modelService = gameController.GetOrAddComponent<ModelService>();
                ServiceLocator.Add(modelService);

                // The network info panel is spawned directly, outside the preload list handled by
                // "Preload Panels".
                ViewManager.ForceSpawnPanel("Prefabs/UIPanels/", "pNetworkInfoPanel");

                AudioService.Instance.Initialize();
                CriWareComponentControl.SetupComponents();

                // Initialize service classes.
                var story = gameController.GetOrAddComponent<StoryService>();
                ServiceLocator.Add(story);

                var liveEvents = gameController.GetOrAddComponent<LiveEventsService>();
                ServiceLocator.Add(liveEvents);

                var dojo = gameController.GetOrAddComponent<DojoService>();
                ServiceLocator.Add(dojo);

                var deckSvc = gameController.GetOrAddComponent<DeckService>();
                ServiceLocator.Add(deckSvc);
                
                var socialSvc = gameController.GetOrAddComponent<SocialService>();
                ServiceLocator.Add(socialSvc);
                
                var breadcrumbsSvc = gameController.GetOrAddComponent<BreadcrumbsService>();
                ServiceLocator.Add(breadcrumbsSvc);
                
                var attackSvc = gameController.GetOrAddComponent<AttackService>();
                ServiceLocator.Add(attackSvc);

                var aiDatabaseSvc = gameController.GetOrAddComponent<AIDatabaseService>();
                ServiceLocator.Add(aiDatabaseSvc);

                var achievementService = gameController.GetOrAddComponent<AchievementService>();
                ServiceLocator.Add(achievementService);
                
                var firstPartyService = gameController.GetOrAddComponent<FirstPartyService>();
                ServiceLocator.Add(firstPartyService);

                var userAccountService = gameController.GetOrAddComponent<UserAccountService>();
                ServiceLocator.Add(userAccountService);

                var fightingService = gameController.GetOrAddComponent<FightingService>();
                ServiceLocator.Add(fightingService);
                // The fighting service is initialized right away, even in debug mode, because
                // later steps read FightingService.Instance for player info and preloads.
                fightingService.Initialize(debugInitialization);
                
                var fighterPreviewService = gameController.GetOrAddComponent<FighterPreviewService>();
                ServiceLocator.Add(fighterPreviewService);
                
                var tutorialService = gameController.GetOrAddComponent<TutorialService>();
                ServiceLocator.Add(tutorialService);
                // The tutorial service is initialized through its static Instance right after it
                // is registered.
                TutorialService.Instance.Initialize();
                var masteryTreeService = gameController.GetOrAddComponent<MasteryTreeService>();
                ServiceLocator.Add(masteryTreeService);

                var fighterProgressionService = gameController.GetOrAddComponent<FighterProgressionService>();
                ServiceLocator.Add(fighterProgressionService);

                /* Models Services */
                InventoryExchange inventory = new InventoryExchange();
                // The inventory exchange needs IRemoteCode, which must already be registered in
                // the ServiceLocator by this point.
                inventory.Initialize(ServiceLocator.Get<IRemoteCode>());
                ServiceLocator.AddRaw<IInventoryExchange>(inventory);
                
                var fcService = gameController.GetOrAddComponent<FighterCloningService>();
                ServiceLocator.Add(fcService);

                var inboxSvc = gameController.GetOrAddComponent<InboxService>();
                ServiceLocator.Add(inboxSvc);

                var bindingService = gameController.GetOrAddComponent<BindingService>();
                ServiceLocator.Add(bindingService);

                // Analytics (CLYDE and AppsFlyer) start outside debug mode, or in debug mode when
                // CLYDE debugging is requested. The "Init Models" step needs CLYDE in place.
                if (!debugInitialization || clydeDebugInitialization)
                {
                    var clyde = gameController.GetOrAddComponent<CLYDE>();
                    clyde.InitializeCLYDE(Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.AnalyticsUrl,
                                          Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.AppEnvironment != ENV_PROD);
                    ServiceLocator.Add(clyde);
                    
                    var appsfly = gameController.GetOrAddComponent<AppsFlyerService>();
                    ServiceLocator.AddRaw(appsfly);
                }

                // These initializations are deferred until every service is registered, and they
                // are skipped in debug mode. The social service is given the fighting service
                // created above.
                if (!debugInitialization)
                {
                    fighterPreviewService.Initialize();
                    inboxSvc.Initialize(ServiceLocator.Get<IRemoteCode>());
                    masteryTreeService.Initialize();
                    fighterProgressionService.Initialize();
                    socialSvc.Initialize(fightingService);
                    breadcrumbsSvc.Initialize();
                }
                Benchmarker.End("GameLoadController_Services");

                return true;
            }, true).then("Init Models", (t, dt) =>
            {
                Benchmarker.Begin("GameLoadController_Models");
                // DataStoreService need's a reference to CLYDE, so it must be initialized after clyde has been added to the gameController
                GameDataStore.Instance.InitializeModels();
                Benchmarker.End("GameLoadController_Models");
                
                // Reports 14 of 15.
                if (bootCtr != null){bootCtr.AssetBundleLoadingCallback(string.Empty, totalLoadingJobNum - 1, totalLoadingJobNum);}
                return true;
            }, true).then("Pre-Load Battle Core", (t, dt) =>
            {
                // The initial fight scene is loaded only outside debug mode. In debug mode this
                // step does nothing and reports no progress.
                if (!debugInitialization)
                {
                    // Pre-load CI2 content.
                    BindingService.Instance.LoadInitialFightScene();

                	if (bootCtr != null){bootCtr.AssetBundleLoadingCallback(string.Empty, totalLoadingJobNum - 2, totalLoadingJobNum);}
                }
				return true;
            }, true).then("Preload Panels", delegate(Task t, double dt)
            {
				Benchmarker.Begin("GameLoadController_PreloadPanels", true);
				
                // In debug mode the panels are not preloaded and arePanelsLoaded stays false. The
                // following wait step passes through its debug clause instead.
                if (debugInitialization) return true;
                // The callback stores the success value directly, so a false response keeps the
                // non-debug wait condition false.
                ViewManager.Instance.PreloadPanels(preloadPanelList, true, (successResponse) => { arePanelsLoaded = successResponse; });
                if (bootCtr != null){bootCtr.AssetBundleLoadingCallback(string.Empty, totalLoadingJobNum - 3, totalLoadingJobNum);}
				return true;
            }, true).then("Wait for Panels and Bundles", (t, dt) => {
                 if (bootCtr != null){bootCtr.AssetBundleLoadingCallback(string.Empty, totalLoadingJobNum - 4, totalLoadingJobNum);}
                 // In debug mode only the bundles are needed. Otherwise both panels and bundles
                 // must be ready. For example, debug with bundles loaded returns true, while
                 // non-debug with panels still false returns false.
                 return (debugInitialization && areBundlesLoaded) || (arePanelsLoaded && areBundlesLoaded);
            }, true).then("Initialize Panels", delegate(Task t, double dt){
				Benchmarker.Begin("GameLoadController_InitializePanels");
				// Panels are initialized only after the preload has completed and the wait has
				// passed.
				ViewManager.Instance.InitializePanels();
				Benchmarker.End("GameLoadController_InitializePanels");
				
                if (bootCtr != null){bootCtr.AssetBundleLoadingCallback(string.Empty, totalLoadingJobNum - 5, totalLoadingJobNum);}
                return true;
            }, true).then("Init GameRoot", delegate(Task t, double dt)
            {
				// Ending the PreloadPanels benchmark here means its time also includes "Initialize
				// Panels".
				Benchmarker.End("GameLoadController_PreloadPanels");
				Messenger.Broadcast("PreLoadPanelsCompleteMsg");

                // Listen for controller loading activity.
                Messenger.AddListener<string>("LoadControllerStartMsg", StartLoadingController);
                Messenger.AddListener<string>("LoadControllerDoneMsg", DoneLoadingController);

                // Start the controllers.
                Messenger.Broadcast("InitControllersMsg");

                if (bootCtr != null){bootCtr.AssetBundleLoadingCallback(string.Empty, totalLoadingJobNum - 6, totalLoadingJobNum);}
                return true;
            }, true).then("Wait for Controllers", (t, dt) =>
            {
                if (bootCtr != null){bootCtr.AssetBundleLoadingCallback(string.Empty, totalLoadingJobNum - 7, totalLoadingJobNum);}
                // Completes when every controller that sent a start message has also sent a done
                // message.
                return controllersToLoad.Count == 0;
            }, true).then("Wait For Player Init", (t, dt) =>
            {
                if (bootCtr != null){bootCtr.AssetBundleLoadingCallback(string.Empty, totalLoadingJobNum - 8, totalLoadingJobNum);}
                // Waits until the fighting service reports that player data initialization has
                // completed.
                return FightingService.Instance.PlayerInfo.PlayerDataInitializationComplete.Value;
            }, true).then("Small Portraits", (t, dt) =>
            {
                if (!debugInitialization)
                {
                    Benchmarker.Begin("GameLoadController_PortraitPreload");
                    // Preload Fighter Portraits
                    FightingService.Instance.PreloadFighterPortraits(() =>
                    {
                        areSmallPortraitsLoaded = true;
                        Benchmarker.End("GameLoadController_PortraitPreload");
                    });

                    if (bootCtr != null){bootCtr.AssetBundleLoadingCallback(string.Empty, totalLoadingJobNum - 9, totalLoadingJobNum);}
                }
                else { areSmallPortraitsLoaded = true; }
                
                return true;
            }, true).then("Wait for Small Portraits", (t, dt) => {
                if (bootCtr != null){bootCtr.AssetBundleLoadingCallback(string.Empty, totalLoadingJobNum - 10, totalLoadingJobNum);}
                return areSmallPortraitsLoaded;
            }, true).then("UI Resources", delegate(Task t, double dt)
            {
                if (!debugInitialization)
                {
                    Benchmarker.Begin("GameLoadController_UIPreload");
                    // The error callback logs the error and still sets the flag, so a failed UI
                    // bundle preload does not hold up startup.
                    FightingService.Instance.PreloadUIBundles(() =>
                    {
                        areUIBundlesLoaded = true;
                        Benchmarker.End("GameLoadController_UIPreload");
                    }, error => { D.Log(error); areUIBundlesLoaded = true; });
                    
                    if (bootCtr != null){bootCtr.AssetBundleLoadingCallback(string.Empty, totalLoadingJobNum - 11, totalLoadingJobNum);}
                }
                else { areUIBundlesLoaded = true; }
                return true;                
            }, true).then("Wait for UI Resources", (t, dt) => {
                if (bootCtr != null){bootCtr.AssetBundleLoadingCallback(string.Empty, totalLoadingJobNum - 12, totalLoadingJobNum);}
                return areUIBundlesLoaded;
            }, true).then("Session_begin event", delegate(Task t, double dt)
            {
                if (!debugInitialization) {
                    // The session begin analytics event is sent with the user agent, outside debug
                    // mode only.
                    ClydeEventBuilder.SessionBeginEventCLYDE(Jalrivia.GameSystem.Services.ElbeToApplicationInfoService.Instance.GetUserAgent());
                    if (bootCtr != null){bootCtr.AssetBundleLoadingCallback(string.Empty, totalLoadingJobNum - 13, totalLoadingJobNum);}
                }
                return true;
            }, true).then("ABTest event", delegate(Task t, double dt)
            {
                if (!debugInitialization) {
                    // The A/B test event is built from the metadata service.
                    ABTestEventBuilder.ABTestEventCLYDE(ServiceLocator.Get<IMetadata>());
                    if (bootCtr != null){bootCtr.AssetBundleLoadingCallback(string.Empty, totalLoadingJobNum - 14, totalLoadingJobNum);}
                }
                return true;
            }, true).then("Segmentation event", delegate(Task t, double dt)
            {
                if (!debugInitialization) {
                    var segments = ServiceLocator.Get<ISegments>();
                    // The cloud script runs only when the player entered or left at least one
                    // segment. The segment event is sent only when that call succeeds, and a
                    // failure is only logged as a warning.
                    if (segments.Segments.Entered.Length > 0 || segments.Segments.Exited.Length > 0)
                    {
                        var remote = ServiceLocator.Get<IRemoteCode>();
                        remote.Execute(new PlayfabCloudScript.ExecuteParams("segmentsReceived"), (resp) =>
                        {
                            SegmentEventBuilder.SegmentEventCLYDE(segments);
                        }, (error) =>
                        {
                            D.Warn(error);
                        });
                    }

                    if (bootCtr != null){bootCtr.AssetBundleLoadingCallback(string.Empty, totalLoadingJobNum - 15, totalLoadingJobNum);}
                }
                return true;
            }, true).then("Finish", (t, dt) =>
            {
                // Clean up our listeners so we don't destroy whatever panel is active after the inverlay is turned off
                Messenger.RemoveListener<string>("LoadControllerStartMsg", StartLoadingController);
                Messenger.RemoveListener<string>("LoadControllerDoneMsg", DoneLoadingController);

                // Input recognizers are subscribed only once loading is finished.
                InputManager.Instance.SubscribeRecognizers();
                if (!debugInitialization) {
                    // Outside debug mode, the transition manager is added and the tutorial panel
                    // is opened as the first visible panel.
                    gameController.AddComponent<TransitionManager>();
                    ViewManager.Instance.ShowPanel("pTutorialPanel");
                }
                // Setting the game state to Active marks the end of loading for anything observing
                // the game model.
                ModelService.Instance.GameModel().State.Value = GameModel.GameState.Active;
                
                // When both debug flags are set, the CLYDE debug panel is shown instead of the
                // user data panel.
                if (clydeDebugInitialization){
                    ViewManager.Instance.ShowPanel("Debug/DebugClydePanel");
                }
                else if(debugInitialization){
                    ViewManager.Instance.ShowPanel("Debug/DebugUserDataManipulationPanel");
                }


                // The BootPanel must exist until loading is done
                var bootPanel = GameObject.Find("pBootPanel");
                // Removes the boot panel only after everything above has run.
                GameObject.Destroy(bootPanel);

				Benchmarker.End("GameLoadController_Root");
                if (!debugInitialization)
                {
                    // Sends the summed backend queue times collected by the rate limiter callback,
                    // outside debug mode.
                    InitializationEventBuilder.InitializationEventCLYDE(backendBenchies);
                }

				// Outputs and resets every benchmark recorded during startup.
				Benchmarker.PrintAndClear();
                return true;
            }, true);
        }

        /// <summary>
        /// Ignores a repeated start message, so each controller name appears in the list at most
        /// once.
        /// </summary>
        private void StartLoadingController(string controller)
        {
            if (!controllersToLoad.Contains(controller))
            {
                controllersToLoad.Add(controller);
            }
        }

        /// <summary>
        /// Ignores a done message for a name that is not in the list, so an unmatched done message
        /// leaves the count unchanged.
        /// </summary>
        private void DoneLoadingController(string controller)
        {
            if (controllersToLoad.Contains(controller))
            {
                controllersToLoad.Remove(controller);
            }
        }
    }

}
