/*
 * Builds the in-game load sequence by appending named steps to the task handed in. The steps
 * register services on the cgf and root objects, load metadata, models, asset bundles and panels,
 * then activate the game and show the battle test panel. A step that returns false holds the chain
 * until a later check returns true. The local flags, set by message and load callbacks, are how
 * the waiting steps learn that work has finished. Later steps read services through the Instance
 * properties of services added to ServiceLocator in earlier steps, so the step order matters.
 */
using UnityEngine;

using Jalrivia.Shared.Base;
using Jalrivia.Shared.DataAccess;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.TaskSystem;
using Jalrivia.Shared.EventSystem;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.DataAccess.APIService;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Localization;
using Jalrivia.Shared.GameAPIService;
using System;
using System.Collections.Generic;
using Jalrivia.Benchmark;

public class InGameLoadController : GameLoadControllerBase
{
    private const string panelsPath = "Prefabs/UIPanels";

    public override void Initialize(Task task, GameObject startup, GameObject cgf, bool debugInitialization, bool clydeDebugInitialization)
    {
        // Must run first so that gameController and cgfSystem are set before any step below uses
        // them.
        base.Initialize(task, startup, cgf, debugInitialization, clydeDebugInitialization);

        // Names handed to ViewManager in the Preload Panels step, including pBattleTestUI, which
        // the Finish step shows.
        preloadPanelList = new List<string>()
        {
            "pTransitionPanel",
            "pBattleUI",
            "pBattleTestUI",
            "pLoadingScreen"
        };

        // Locals captured by the step lambdas: callbacks set them and the wait steps poll them.
        bool isMetadataLoaded = false;
        bool arePanelsLoaded = false;
        bool areBundlesLoaded = false;

        // Services
        task.then("Load System Services", (t, dt) =>
        {
            ElbeToApplicationInfoService bnfService = cgfSystem.GetOrAddComponent<ElbeToApplicationInfoService>();
            bnfService.LoadFromResource();
            ServiceLocator.Add<ElbeToApplicationInfoService>(bnfService);
            return true;
        }).then("Init Random", (t, dt) =>
        {
            RandomService random = cgfSystem.GetOrAddComponent<RandomService>();
            ServiceLocator.Add<RandomService>(random);
            // Ticks is a long, and the cast keeps only its low 32 bits, so the seed can be
            // negative.
            random.Seed = (int)System.DateTime.Now.Ticks;
            return true;
        }).then("Init Metadata", (t, dt) =>
        {
            D.Log("Initializing Metadata");
            GameAPIService gameAPIService = cgfSystem.GetOrAddComponent<GameAPIService>();
            ServiceLocator.Add<GameAPIService>(gameAPIService);

            // Registered before Initialize is called, so a completion message sent during that
            // call still sets the flag.
            Messenger.AddListener("LoadComplete:Metadata", delegate ()
            {
                isMetadataLoaded = true;
            });

            GameAPIService.Instance.timeoutSeconds = 6;
            GameAPIService.Instance.Initialize(JsonAPIService.DataMode.LocalOnly);
            return true;
        }).then("Wait for Metadata", (t, dt) =>
        {
            // Returns false until LoadComplete:Metadata has been broadcast, which holds the later
            // steps back.
            return isMetadataLoaded;
        }).then("Init Services", (t, dt) =>
        {
            // Load services
            SceneLoaderService sceneLoaderService = gameController.GetOrAddComponent<SceneLoaderService>();
            ServiceLocator.Add<SceneLoaderService>(sceneLoaderService);

            ModelService model = gameController.GetOrAddComponent<ModelService>();
            ServiceLocator.Add<ModelService>(model);

            ViewManager.ForceSpawnPanel("Prefabs/UIPanels/", "pNetworkInfoPanel");

            ZalviDor.Common.AudioService.Instance.Initialize();
            ZalviDor.Common.CriWareComponentControl.SetupComponents();
            
            ZalviDor.Common.BindingService bindingService = gameController.GetOrAddComponent<ZalviDor.Common.BindingService>();
            ServiceLocator.Add<ZalviDor.Common.BindingService>(bindingService);

            ZalviDor.Common.UIResourceService uiResService = gameController.GetOrAddComponent<ZalviDor.Common.UIResourceService>();
            ServiceLocator.Add<ZalviDor.Common.UIResourceService>(uiResService);

            ZalviDor.Common.AIDatabaseService aiDataService = gameController.GetOrAddComponent<ZalviDor.Common.AIDatabaseService>();
            ServiceLocator.Add<ZalviDor.Common.AIDatabaseService>(aiDataService);

            // Reads the URL from the info service loaded in the first step.
            string url = ElbeToApplicationInfoService.Instance.GetClientAssetBundleUrl();
            AssetBundleHandler.Initialize(
                            gameController, url
                            , () => { areBundlesLoaded = true; }
                            , (errMsg) => { areBundlesLoaded = true; }
                            , (bundleName, loaded, requested) => { }
                            , (bundleName, loaded, requested) => { }
                            );

            return true;
        }).then("Init Models", (t, dt) =>
        {
            Benchmarker.Begin("GameLoadController_Models");
            GameDataStore.Instance.InitializeModels();
            Benchmarker.End("GameLoadController_Models");
            return true;
        }).then("Preload Panels", (t, dt) =>
        {
            // This benchmark is ended in Init GameRoot, so its timing spans preloading, the wait
            // and panel initialization.
            Benchmarker.Begin("GameLoadController_PreloadPanels");
            ViewManager.Instance.PreloadPanels(preloadPanelList, true
            , (successResponse) =>
            {
                // A false response leaves the flag false, so the wait step below does not pass.
                arePanelsLoaded = successResponse;
            });
            return true;
        }).then("Wait for Panels and Bundles", (t, dt) =>
        {
            // Both loads are started before this step, and it passes only once both flags are
            // true.
            return arePanelsLoaded && areBundlesLoaded;
        }).then("Initialize Panels", (t, dt) =>
        {
            Benchmarker.Begin("GameLoadController_InitializePanels");
            ViewManager.Instance.InitializePanels();
            Benchmarker.End("GameLoadController_InitializePanels");
            return true;
        }).then("Init GameRoot", (t, dt) =>
        {
            Messenger.Broadcast("PreLoadPanelsCompleteMsg");
            Benchmarker.End("GameLoadController_PreloadPanels");
            return true;
        }).then("Finish", (t, dt) =>
        {
            gameController.AddComponent<TransitionManager>();
            // Uses the ModelService registered in Init Services.
            ModelService.Instance.GameModel().State.Value = GameModel.GameState.Active;
            Benchmarker.PrintAndClear();

            // Destroy Boot Panel after game has been loaded
            GameObject bootPanel = GameObject.Find("pBootPanel");
            // Found by name; SystemStartupController spawns it only outside debug startup.
            UnityEngine.Object.Destroy(bootPanel);

			ViewManager.Instance.ShowPanel("pBattleTestUI", true);

            return true;
        });
    }
}
