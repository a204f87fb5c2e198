/*
 * Launcher menu: Initialize, called from DebugLauncher.Start, sets the performance-info toggle
 * from its stored value, initialises local key-value storage, fills the language dropdown, starts
 * the title pulse and loads the SkipTutorial flag from secure storage. The launch handlers then
 * set SkipTutorial, force a save and load a scene by its GameScenes name. Toggling performance
 * info or picking a language stores the new value and re-runs the storage init.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.Shared;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Storage;
using Jalrivia.GameSystem.Services;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    using UnityEngine.Events;
    using UnityEngine.SceneManagement;

    public class DebugLauncherUI : BaseMonoBehaviour
    {
        public
            RectTransform TitleImage;

        public
            DebugLauncherOptions OptionsPanel;

        public PersistentValue<bool> DisplayPerformanceInfo {
            get;
            set;
        }

        public Dropdown LanguageDropdown;

        public Toggle DisplayPerformanceInfoToggle;

        /// <summary>
        /// Enum names double as storage keys: SkipTutorial.ToString() is the key of the
        /// SkipTutorial flag.
        /// </summary>
        public enum eDebugLauncherParam : int
        {
            SkipTutorial
        };


        private LocalizationService localizationService;

        PersistentValue<bool> SkipTutorial;

        Dictionary<string, string> languageLookup;

        public void Initialize() {
            DisplayPerformanceInfo = new PersistentValue<bool>(DataStore.PlayerPrefsStore, "DisplayPerformanceInfo", false);
            DisplayPerformanceInfoToggle.isOn = DisplayPerformanceInfo.Value;

            this.InitLocalPersistence();
            this.InitLocalization();

            // Scales the title to 1.1 over 1 second, repeating forever (-1) and reversing each
            // loop, so it pulses between its starting size and 1.1.
            LeanTween.scale(this.TitleImage, new Vector3(1.1f, 1.1f, 1.1f), 1).setRepeat(-1).setLoopPingPong();
            
            // SkipTutorial must be created here before either outgame launch handler runs, as both
            // write its Value.
            SkipTutorial = new PersistentValue<bool>(DataStore.Secure, eDebugLauncherParam.SkipTutorial.ToString(), false);       // do not skip tutorial if not cleared yet

            OptionsPanel.gameObject.SetActive(false);


            // The Bluetooth debug prefab is created only when that PlayerPrefs key exists,
            // whatever value it holds.
            if (PlayerPrefs.HasKey("Bluetooth_Debug"))
            {
                Instantiate(Resources.Load<GameObject>("Prefabs/UIPanels/Bluetooth_Debug"));
            }

        }

        #region Event Handlers

        public void LaunchInGame()
        {
            Debug.Log("DebugLauncherUI.LauncherInGame.LoadScene " + SceneLoaderService.GameScenes.BattleTestRoot.ToString());
            SceneManager.LoadScene(SceneLoaderService.GameScenes.BattleTestRoot.ToString(), UnityEngine.SceneManagement.LoadSceneMode.Single);
        }

        public void LaunchOutGameTutorial()
        {
            Debug.Log("DebugLauncherUI.LauncherInGame.LoadScene " + SceneLoaderService.GameScenes.Startup.ToString());
            SkipTutorial.Value = false;
            // Saving before LoadScene writes the new SkipTutorial value out before the scene
            // changes.
            KeyValueStorage.ForceSave();
            SceneManager.LoadScene(SceneLoaderService.GameScenes.Startup.ToString(), UnityEngine.SceneManagement.LoadSceneMode.Single);
        }

        public void LaunchOutGame()
        {
            SkipTutorial.Value = true;
            KeyValueStorage.ForceSave();
            Debug.Log("DebugLauncherUI.LauncherInGame.LoadScene " + SceneLoaderService.GameScenes.Startup.ToString());
            SceneManager.LoadScene(SceneLoaderService.GameScenes.Startup.ToString(), UnityEngine.SceneManagement.LoadSceneMode.Single);
        }

        /// <summary>
        /// Toggles info
        /// </summary>
        public void PerformanceInfoToggled()
        {
            DisplayPerformanceInfo.Value = DisplayPerformanceInfoToggle.isOn;
            this.InitLocalPersistence();
        }

        #endregion
        
        /// <summary>
        /// Init failures are logged and swallowed, so callers continue even if storage could not
        /// open the persistent data path.
        /// </summary>
        private void InitLocalPersistence() {
            try
            {
                KeyValueStorage.Init(Application.persistentDataPath);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Builds the name-to-code lookup in the same order as the dropdown options; a duplicate
        /// language name would make Add throw. The listener is added on every call, and this runs
        /// only from Initialize.
        /// </summary>
        private void InitLocalization()
        {
            this.languageLookup = new Dictionary<string, string>();

            var entries = Languages.GetLanguageEntries();

            foreach (var languageEntry in entries)
            {
                this.languageLookup.Add(languageEntry.Name, languageEntry.Code);
            }

            this.LanguageDropdown.ClearOptions();
            this.LanguageDropdown.AddOptions(entries.Select(o => o.Name).ToList());
            this.LanguageDropdown.onValueChanged.AddListener(LanguageSelected);

            this.localizationService = this.gameObject.AddComponent<LocalizationService>();
            this.localizationService.Init(entries);
        }

        private void LanguageSelected(int index)
        {
            // Option text is the language name, mapped back to its code; e.g. index 0 gives the
            // first entry's Name, and that entry's Code is stored.
            var newLanguage = this.LanguageDropdown.options[index].text;
            this.localizationService.CurrentLanguage.Value = this.languageLookup[newLanguage];
            this.InitLocalPersistence();
        }
    }
}
