/*
 * Boots the game. Awake sets up a TaskService and keeps its task. Start chains named steps on that
 * task: they spawn the UI, Game and CGF prefabs, wait for the view and controller managers, the
 * terms-of-service and Android permission panels and sound extraction, load the audio controllers,
 * and then hand the same task to a load controller picked by StartupType. A step returning false
 * keeps the chain waiting on it, so the wait steps poll flags set by message handlers or panel
 * instances.
 */
using UnityEngine;
using System;

using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Base;
using Jalrivia.GameSystem;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Managers;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Localization;
using Jalrivia.GameSystem.UI;
using ZalviDor.Common;
using System.Net.Security;
using Jalrivia.Shared.Storage;
using Jalrivia.Benchmark;
using U3D.Threading;
using Jalrivia.Shared.TaskSystem;

namespace Jalrivia.GameSystem.Startup
{
    public class SystemStartupController : BaseMonoBehaviour
    {
        /// <summary>
        /// Chooses the load controller in the GameLoad Controller step: InGame gets
        /// InGameLoadController, and every other value gets GameLoadController.
        /// </summary>
        public enum eStartupType
        {
            DebugDataManipulation,
            InGame,
            OutGame,
            DebugClyde
        }

        public eStartupType StartupType = eStartupType.OutGame;

        /// <summary>
        /// When true, the boot panel, the third-dimension UI and terms-of-service handling are
        /// skipped, and the value is passed on to the load controller.
        /// </summary>
        public bool DebugStartup = false;
        public bool ClydeDebug = false;

        [SerializeField]
        private GameObject CGFPrefab;

        [SerializeField]
        private GameObject GamePrefab;

        [SerializeField]
        private GameObject UIPrefab;

        [SerializeField]
        private GameObject BackgroundEffectCanvasPrefab;

        [SerializeField]
        private GameObject ThirdDimensionUIPrefab;

        [SerializeField]
        private GameObject AudioControllerPrefab;

        [SerializeField]
        private GameObject BGMControllerPrefab;

        [SerializeField]
        private GameObject TOSPanel;

        //Android permissions panel
        [SerializeField]
        private GameObject PermissionsPanel;

        [SerializeField]
        private GameObject bootPanel;

        /// <summary>
        /// Set in the Start step and passed to the load controller and to the HockeyApp loader.
        /// </summary>
        private GameObject _cgfInstance;
        /// <summary>
        /// Stays null when no background canvas prefab is assigned, yet it is still passed to
        /// UICanvas.Initialize.
        /// </summary>
        private GameObject _bgEffectCanvasInstance;
        private GameObject _soundExtracterInstance;
        private Task task;

        /// <summary>
        /// Set by the manager initialization messages and polled by Wait for Managers.
        /// </summary>
        private bool viewInit = false;
        private bool controlInit = false;

        void Awake()
        {
            Dispatcher.Initialize();
            Benchmarker.IsEnabled = true;
            // Cleared before the TaskService is added, so the locator holds only services
            // registered from here on.
            ServiceLocator.Clear();

            TaskService ts = gameObject.GetOrAddComponent<TaskService>();
            ServiceLocator.Add<TaskService>(ts);
            // All Start steps, and the steps the load controller adds, are chained on this task.
            task = ts.Task;
        }

        void Start()
        {
            task.then("Start", (t, dt) =>
            {
                InitLocalPersistence();

                // Registered before any prefab below is spawned, so a message broadcast while
                // spawning still reaches these handlers.
                Messenger.AddListener<bool>("ViewManager:Initialized", ViewManagerInitialized);
                Messenger.AddListener<bool>("ControllerManager:Initialized", ControllerManagerInitialized);

                if (BackgroundEffectCanvasPrefab != null)
                {
                    _bgEffectCanvasInstance = gameObject.SpawnPrefab("BackgroundEffectCanvas", BackgroundEffectCanvasPrefab);
                    // Kept inactive here; ViewManagerInitialized hands it to UICanvas.
                    _bgEffectCanvasInstance.gameObject.SetActiveSafe(false);
                }

                gameObject.SpawnPrefab("UI", UIPrefab);
                GameObject gameObj = gameObject.SpawnPrefab("Game", GamePrefab);

                // The localization service lives on the spawned Game object and is registered
                // before the CGF prefab is spawned.
                InitLocalization(gameObj);

                _cgfInstance = gameObject.SpawnPrefab("CGF", CGFPrefab);

                var panelManager = UICanvas.Instance;

                // Debug startup skips this, and InGameLoadController later finds pBootPanel by
                // name to destroy it.
                if (!DebugStartup)
                {
                    //The bootPanel is dynamic because we want the TapToStart effect to be applied to it.
                    //As viewManager cannot handle dynamic panels, you gotta spawn em yourself.
                    ForceSpawnPanel("pBootPanel", panelManager, bootPanel);

                    InitThirdDimensionUI();
                }

                // Added with +=, so this handler joins any others already on the static callback.
                System.Net.ServicePointManager.ServerCertificateValidationCallback +=
                    new RemoteCertificateValidationCallback(BypassServerCertificateCheck);

                return true;
            }).then("Wait for Managers", (t, dt) =>
            {
				// Both flags are set by Messenger handlers, and the chain waits here until both
				// are true.
				return viewInit && controlInit;
            }).then("Wait for TOS acceptance", (t, dt) =>
            {
                if (!DebugStartup)
                {
                    // Only the first pass spawns the panel; later passes find Instance set and go
                    // straight to the check at the end.
                    if (TermsOfServicePanel.Instance == null)
                    {
                        ForceSpawnPanel("pTermsOfServicePanel", UICanvas.Instance, TOSPanel, false);
                        if (Jalrivia.GameSystem.UI.TermsOfServicePanel.Instance != null)
                        {
                            // A panel that is already accepted ends the step at once, without the
                            // Android permission condition below.
                            if (TermsOfServicePanel.Instance.IsAccepted.Value == false)
                                TermsOfServicePanel.Instance.Initialize();
                            else
                                return true; // we already accepted. skip check
                        }
                    }
                }
                // Passes when no panel exists (debug startup or no TOS prefab), or when both the
                // terms and the Android permission are accepted.
                return Jalrivia.GameSystem.UI.TermsOfServicePanel.Instance == null ||
                    (Jalrivia.GameSystem.UI.TermsOfServicePanel.Instance.IsAccepted.Value && Jalrivia.GameSystem.UI.TermsOfServicePanel.Instance.IsAndroidPermissionAccepted);
            }).then("Wait for Android Permission", (t, dt) =>
            {
                // Skipped entirely once permission is granted; otherwise the panel is spawned
                // inactive on the first pass and its accepted flag is polled on each pass.
                if (!AndroidPermissionsHandler.IsPermissionGranted)
                {
                    if (AndroidPermissionPanel.Instance == null)
                    {
                        ForceSpawnPanel("pAndroidPermissionPanel", UICanvas.Instance, PermissionsPanel, false);
                        AndroidPermissionPanel.Instance.Initialize();
                    }

                    return AndroidPermissionPanel.Instance.IsAndroidPermissionAccepted;
                }
                return true;
            }).then("Sound extract start", (t, dt) =>
            {
                // Now that our GameLoadController is loading assets, we begin to extract the sound files.
                _soundExtracterInstance = new GameObject();
                _soundExtracterInstance.AddComponent<SoundFileExtracter>();

                return true;
            }).then("Sound extract wait", (t, dt) =>
            {
                // If sound extractor is complete, proceed with rest of loading.
                // If sound extractor is running, wait until complete
                SoundFileExtracter soundFileExtracter = _soundExtracterInstance.GetComponent<SoundFileExtracter>();
                // Polled on each pass; the host object is destroyed only after IsComplete returns
                // true.
                bool extractComplete = soundFileExtracter.IsComplete();
                if (!extractComplete)
                {
                    return false;
                }
                else
                {
                    Destroy(_soundExtracterInstance);
                    return true;
                }
            }).then("Load Criware Controller", (t, dt) =>
            {
                // load all objects required by criware
                CriWareComponentControl.SetupComponents();
                // Runs only after sound extraction has finished, because the previous step blocks
                // until then.
                Instantiate(AudioControllerPrefab);
                Instantiate(BGMControllerPrefab);

                return true;
            }).then("GameLoad Controller", (t, dt) =>
            {
                //Unregister for this event as we won't be needing them anymore.
                Messenger.RemoveListener<bool>("ViewManager:Initialized", ViewManagerInitialized);
                Messenger.RemoveListener<bool>("ControllerManager:Initialized", ControllerManagerInitialized);

                GameObject controllers = GameObject.Find("Controllers");
                GameLoadControllerBase controller = null;
                // For example, DebugClyde adds GameLoadController and forces ClydeDebug to true
                // before the value is passed on.
                if (StartupType == eStartupType.OutGame || StartupType == eStartupType.DebugDataManipulation || StartupType == eStartupType.DebugClyde)
                {
                    controller = controllers.GetOrAddComponent<GameLoadController>();
                    if (StartupType == eStartupType.DebugClyde)
                    {
                        ClydeDebug = true;
                    }
                }
                else
                {
                    controller = controllers.GetOrAddComponent<InGameLoadController>();
                }

                // The same task is handed over, so the load controller's Initialize appends its
                // own steps to this chain.
                controller.Initialize(task, gameObject, _cgfInstance, DebugStartup, ClydeDebug);
                return true;
            }).then("Hockey App SDK", (t, dt) =>
            {
                HockeyAppLoader.Init(_cgfInstance);
                return true;
            });
        }

        /// <summary>
        /// Returns true only for a certificate with no policy errors; any error, such as a name
        /// mismatch, gives false.
        /// </summary>
        private bool BypassServerCertificateCheck(System.Object o, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Also initializes UICanvas with the background canvas, which is null when no prefab was
        /// assigned.
        /// </summary>
        private void ViewManagerInitialized(bool ready)
        {
            viewInit = ready;
            UICanvas.Instance.Initialize(_bgEffectCanvasInstance);
        }

        private void ControllerManagerInitialized(bool ready)
        {
            controlInit = ready;
        }

        /// <summary>
        /// Does nothing when the prefab is null; otherwise the instance is renamed to panelName,
        /// set active or inactive, and added to the canvas.
        /// </summary>
        private void ForceSpawnPanel(string panelName, UICanvas uiCanvas, GameObject prefab, bool isActive = true)
        {
            //We need to manually spawn the Terms of Service Panel as the ViewManager cannot handle Dynamic Panels.
            if (prefab != null)
            {
                GameObject instance = gameObject.SpawnPrefab(panelName, prefab);
                instance.name = panelName;
                instance.gameObject.SetActiveSafe(isActive);

                uiCanvas.AddPanel(instance.transform);
            }
        }

        private void InitLocalization(GameObject gameObj)
        {
            // The languages are passed to Init before the service is registered, so lookups
            // through the locator find it ready.
            LanguageEntry[] languages = Languages.GetLanguageEntries();

            LocalizationService localizationService = gameObj.GetOrAddComponent<LocalizationService>();
            localizationService.Init(languages);

            ServiceLocator.Add<LocalizationService>(localizationService);
        }

        private void InitThirdDimensionUI()
        {
            // Spawned on this object; the service is initialized with the instance before it is
            // registered.
            GameObject instance = gameObject.SpawnPrefab("ThirdDimensionUI", ThirdDimensionUIPrefab);

            ThirdDimensionUIService thirdDimensionUIService = gameObject.GetOrAddComponent<ThirdDimensionUIService>();
            thirdDimensionUIService.Initialize(instance);

            ServiceLocator.Add<ThirdDimensionUIService>(thirdDimensionUIService);
        }

        void InitLocalPersistence()
        {
            // Errors are only logged, so startup continues even when KeyValueStorage.Init throws.
            try
            {
                var path = Application.persistentDataPath;

                KeyValueStorage.Init(path);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }

        }
    }
}
