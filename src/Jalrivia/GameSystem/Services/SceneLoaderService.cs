/*
 * Loads and unloads scenes through coroutines, optionally wrapping each with show and hide
 * transition-screen messages and setting the game model's state to Active when done. Enum names
 * double as scene names, so each GameScenes member must match a scene's name. Both paths free
 * unused assets through UnloadUnusedResources and report to the caller through a wrapper that logs
 * failures, invokes the callback, then restores state and hides the transition screen.
 */
using System;
using Jalrivia.GameSystem.Model;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;

namespace Jalrivia.GameSystem.Services
{
    public class SceneLoaderService : BaseMonoBehaviour
    {
        public enum GameScenes
        {
            Startup,
            GameModeBattle,            
            BattleTestRoot,
            PackOpeningScene,
            DebugLauncher,
        };
        /// <summary>
        /// Filled lazily from ModelService on first use of the GameModel property.
        /// </summary>
        private GameModel _gameModel;

        public static SceneLoaderService Instance
        {
            get { return ServiceLocator.Get<SceneLoaderService>(); }
        }

        private GameModel GameModel
        {
            get
            {
                if (_gameModel == null)
                {
                    _gameModel = ModelService.Instance.GameModel();
                }
                return _gameModel;               
            }                    
        }

        public void UnloadScene(GameScenes sceneToUnload, Action<bool> callback, bool loadGameRoot=true, bool showTransitionScreen = true)
        {
            if (showTransitionScreen)
            {
                Messenger.Broadcast("ShowTransitionScreenMsg");
            }

            // State stays Transition until the wrapper below runs after the unload finishes.
            GameModel.State.Value = GameModel.GameState.Transition;

            // The caller's callback runs before the state is reset and the transition screen is
            // hidden.
            Action<bool> action = isUnloaded =>
            {
                if (isUnloaded)
                {
                    callback(isUnloaded);
                }
                else
                {
                    D.Error(string.Format("Unable to unload {0}", sceneToUnload.ToString()));
                    callback(isUnloaded);
                }

                GameModel.State.Value = GameModel.GameState.Active;
                if (showTransitionScreen)
                {
                    Messenger.Broadcast("HideTransitionScreenMsg");
                }
            };

            StartCoroutine(UnLoadSceneAsync(sceneToUnload, action));
        }

        public void LoadScene(GameScenes scene, Action<bool> callback, bool showTransitionScreen = true, LoadSceneMode sceneMode = LoadSceneMode.Additive)
        {
            if (showTransitionScreen)
                Messenger.Broadcast("ShowTransitionScreenMsg");


            // Unlike UnloadScene, loading leaves State unchanged until this wrapper sets it to
            // Active.
            Action<bool> action = isloaded =>
            {
                if (isloaded)
                {
                    callback(isloaded);
                }
                else
                {
                    D.Error(string.Format("Unable to load {0}", scene.ToString()));
                    callback(isloaded);
                }

                GameModel.State.Value = GameModel.GameState.Active;

                if (showTransitionScreen)
                    Messenger.Broadcast("HideTransitionScreenMsg");
            };

            // Additive loads go through LoadSceneAsync, which relies on the private coroutine's
            // additive default.
            if (sceneMode == LoadSceneMode.Additive)
            {
                LoadSceneAsync(scene, action);
            }
            else
            {
                // Single mode loads asynchronously with the given mode and runs action when done.
                StartCoroutine(LoadScene(scene.ToString(), action, sceneMode));
            }
       
        }

        public IEnumerator UnloadUnusedResources()
        {
            // The request is polled once per frame, and time sums the frame deltas, so three
            // frames of 0.02 s log about 0.06.
            var req = Resources.UnloadUnusedAssets();
            float time = 0f;
            while (!req.isDone)
            {
                time = time + Time.deltaTime;
                yield return new WaitForEndOfFrame();

            }
            D.Log(string.Format("Unused assets unloaded in {0}", time));
        }

        public IEnumerator UnLoadSceneAsync(GameScenes scene, Action<bool> callback)
        {
            string sceneName = scene.ToString();
            AsyncOperation asyncOp = SceneManager.UnloadSceneAsync(sceneName);
            // Yielding the operation suspends the coroutine until the unload completes, before any
            // assets are freed.
            yield return asyncOp;
            yield return UnloadUnusedResources();
            // Reports true unconditionally once both steps finish.
            callback(true);
        }

        public void LoadSceneAsync(GameScenes scene, Action<bool> callback)
        {
            string sceneName = scene.ToString();
            StartCoroutine(LoadScene(sceneName, callback));
        }

        private IEnumerator LoadScene(string sceneName, Action<bool> callback, LoadSceneMode sceneMode = LoadSceneMode.Additive)
        {
            // Unused assets are freed before the new scene starts loading, not after.
            yield return UnloadUnusedResources();
            AsyncOperation asyncOp = SceneManager.LoadSceneAsync(sceneName, sceneMode);
            float time = 0f;
            while (!asyncOp.isDone)
            {
                time = time + Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            Debug.Log("Scene " + sceneName + " loaded in " + time);
            // The loop exits only when isDone is true, so the callback always receives true.
            callback(asyncOp.isDone);
        }
    }
}
