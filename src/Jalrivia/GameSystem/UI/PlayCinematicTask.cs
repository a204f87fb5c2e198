/*
 * Plays a cinematic prefab loaded from Resources. The task ends when the prefab's Flux sequence
 * finishes or when the user long-presses. On start it stops the music, shows a hold-to-continue
 * dialog and instantiates the prefab. OnStop unsubscribes the input handler, destroys the instance
 * and the dialog, unloads unused assets and, if configured, shows the loading screen.
 */
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using ZalviDor.Common;
using Flux;
using UnityEngine;
using UnityEngine.Events;
using Jalrivia.Shared.Views.Components;

namespace Jalrivia.GameSystem.UI
{
    public class PlayCinematicTask : TutorialBaseTask
    {
        public string HoldToContinueDialogName = "Dialogs/Tutorial/HoldToContinue";

        public string CinematicPathFromResources;
        /// <summary>
        /// When true, OnStop shows the loading screen after cleanup.
        /// </summary>
        public bool ShowLoadingScreenOnComplete = false;

        /// <summary>
        /// Holds the loaded prefab at first and then the instantiated copy; OnStop destroys
        /// whatever it holds.
        /// </summary>
        private GameObject cinematicObject;
        private FSequence sequence;

        private GameObject holdDialog;

        protected override void OnExecute()
        {
            base.OnExecute();

            if (InputManager.Instance != null)
            {
                // Subscribed before loading; OnStop unsubscribes it on every exit path.
                InputManager.Instance.OnLongPressAction += HandleLongPressEnded;
            }

            ZalviDor.Common.AudioService.Instance.StopMusic(0.5f);

            cinematicObject = Resources.Load(CinematicPathFromResources) as GameObject;

            if(cinematicObject == null)
            {
                D.Error("Failed to finde cinematic {0} under a resources folder", CinematicPathFromResources);
                EndAction();
                return;
            }

            ViewManager.Instance.ShowDialog(HoldToContinueDialogName, (dialog) =>
            {
                // Set only inside the callback; OnStop destroys the dialog when this has been set.
                holdDialog = dialog.gameObject;
            });

            // Replaces the prefab reference with the instance, so OnStop destroys the scene copy,
            // not the asset.
            cinematicObject = UnityEngine.Object.Instantiate(cinematicObject);
            sequence = cinematicObject.GetComponentInChildren<FSequence>();
            if(sequence == null)
            {
                D.Error("Found cinematic game object, but couldn't find flux sequence in children");
                EndAction();
                return;
            }

            // Finishing the sequence calls CinematicComplete, which ends the task.
            sequence.OnFinishedCallback.AddListener(CinematicComplete);
        }

        protected override void OnStop()
        {
            base.OnStop();

            if (InputManager.Instance != null)
            {
                InputManager.Instance.OnLongPressAction -= HandleLongPressEnded;
            }

            if (cinematicObject != null)
            {
                UnityEngine.Object.Destroy(cinematicObject);
                cinematicObject = null;
            }
            if (holdDialog != null)
            {
                UnityEngine.Object.Destroy(holdDialog);
            }

            // Runs after the instance is destroyed, so its assets can be released.
            Resources.UnloadUnusedAssets();

            ShowLoadingScreen();
        }

        private void ShowLoadingScreen()
        {
            if (ShowLoadingScreenOnComplete)
            {
                ViewManager.Instance.ShowPanel("pLoadingScreen", true, (panelObject) =>
                {
                    LoadingScreenController controller = panelObject.GetComponent<LoadingScreenController>();
                    if (controller != null)
                    {
                        controller.SetParameters();
                    }
                });
            }
        }

        private void CinematicComplete(FSequence sequence)
        {
            D.Log("Cinematic finished");
            EndAction();
        }

        /// <summary>
        /// Any long press plays a tap sound and ends the task, skipping the rest of the cinematic.
        /// </summary>
        private void HandleLongPressEnded(TKLongPressRecognizer longPressRecognizer, GameObject touched)
        {
            AudioService.Instance.PlaySystemSE("ps_tap_01");
            EndAction();
        }
    }
}
