/*
 * Button handlers for the user-data debug screen: wiping backend player data, clearing the Unity
 * asset bundle cache, opening tutorial and inventory dialogs by resource path, unlocking the
 * story, and going back to the launcher scene. Local key-value storage is force-saved after the
 * backend wipe.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Storage;
using UnityEngine;
using Jalrivia.Shared.MVC.Views;
using System;
using Jalrivia.GameSystem.Scenes;
using Jalrivia.Shared.Views.Components;

namespace Jalrivia.GameSystem.UI
{
    public class DebugUserDataManipulation : MonoBehaviour
    {
        #region Properties

        /// <summary>
        /// Dialog paths passed to ViewManager.ShowDialog; they are public, so the inspector can
        /// override them.
        /// </summary>
        public string TutorialPanelName = "Dialogs/Debug/TutorialDialog";

        public string StoryPanelName = "Dialogs/Debug/StoryDialog";

        public string InventoryPanelName = "Dialogs/Debug/InventoryDialog";

        #endregion

        #region Callbacks


        public void ResetBackendData()
        {
            FightingService.Instance.DeletePlayerData();
            PersistStorage();
        }

        public void ClearAssetBundles()
        {
            // Nothing happens while the cache is not ready; the scene returns to the launcher only
            // after CleanCache has run.
            if (Caching.ready)
            {
                Caching.CleanCache();

                this.ReturnToLauncher();
            }
        }


        public void ReturnToLauncher()
        {
            SceneLoaderService.Instance.LoadScene(SceneLoaderService.GameScenes.DebugLauncher, (isLoaded) => { }, false, UnityEngine.SceneManagement.LoadSceneMode.Single);
        }


        /// <summary>
        /// Displays the tutorial panel.
        /// </summary>
        public void ShowTutorialPanel()
        {
            // The callback activates the dialog's GameObject once ViewManager hands it over.
            Singleton<ViewManager>.Instance.ShowDialog(this.TutorialPanelName, (Dialog dialog) => {
                dialog.gameObject.SetActive(true);
            });
        }

        /// <summary>
        /// Displays the inventory panel.
        /// </summary>
        public void ShowInventoryPanel()
        { 
            Singleton<ViewManager>.Instance.ShowDialog(this.InventoryPanelName, (Dialog dialog) =>  {
                dialog.gameObject.SetActive(true);
            });
        }

        /// <summary>
        /// Unlocks the story.
        /// </summary>
        public void ShowStoryPanel()
        {
            // No dialog is opened here; the handler only asks FightingService to unlock the story.
            FightingService.Instance.UnlockStory();
        }

        #endregion

        private void PersistStorage()
        {
            KeyValueStorage.ForceSave();
        }
    }
}
