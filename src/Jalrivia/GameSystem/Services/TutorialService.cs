/*
 * Keeps tutorial progress in a NodeCanvas Blackboard on the same GameObject and saves it as one
 * string under the "Tutorial" remote user-data key. Initialize must run before the other members,
 * because it resolves the remote storage and the Blackboard they use. In a debug build with the
 * stored skip flag set, every bool blackboard variable is set to true and nothing is loaded.
 * Otherwise the saved string is fetched and merged into the blackboard, and a fetch error or an
 * unreadable string overwrites the saved progress with an empty string.
 */
using UnityEngine;
using Jalrivia.Shared.Storage;
using Jalrivia.Shared.GameAPIService.RemoteStorageAPI;
using Jalrivia.Shared.Base;
using NodeCanvas.Framework;
using Jalrivia.GameSystem.UI;

namespace Jalrivia.GameSystem.Services
{
    public class TutorialService : BaseMonoBehaviour
    {
        #region singleton
        private static TutorialService instance;
        public static TutorialService Instance
        {
            get
            {
                // The instance is cached after the first successful lookup. While the locator has
                // no TutorialService, Instance returns null and looks again on the next access.
                if (instance == null && ServiceLocator.Has<TutorialService>())
                {
                    instance = ServiceLocator.Get<TutorialService>();
                }
                return instance;
            }
        }
        #endregion


        public PersistentValue<bool> SkipTutorial;

        public bool AllowTutorialStart { get; set; }

        [HideInInspector]
        public Blackboard BlackBoard;

        private IRemoteStorage remoteStorage;


        public void Initialize()
        {
            remoteStorage = ServiceLocator.Get<IRemoteStorage>();
            // The flag is read from the secure data store under the name of the SkipTutorial debug
            // launcher parameter, and it defaults to false when nothing is stored.
            SkipTutorial = new PersistentValue<bool>(DataStore.Secure, DebugLauncherUI.eDebugLauncherParam.SkipTutorial.ToString(), false);
            BlackBoard = GetComponent<Blackboard>();

            // Both conditions must hold, so outside debug builds a stored skip flag has no effect
            // and the remote state is always loaded.
            if (SkipTutorial.Value && Debug.isDebugBuild)
            {

                // set all tutorial complete.
                string[] variables = BlackBoard.GetVariableNames(typeof(bool));
                // Only bool variables are changed, and variables of other types keep their values.
                // The early return means the remote state is neither read nor written.
                foreach (var currVariable in variables)
                {
                    BlackBoard.SetValue(currVariable, true);
                }
                return;
            }

            DeserializeTutorialState(
                tutorialState =>
                {
                    // An empty string, as written by ResetTutorialProgress, leaves the blackboard
                    // at its current values.
                    if (!string.IsNullOrEmpty(tutorialState))
                    {
                        try
                        {
                            BlackBoard.DeserializeInclusive(tutorialState);
                        }
                        catch
                        {
                            // A string that cannot be deserialized is replaced remotely with an
                            // empty string, so the next start does not fail on the same data. The
                            // blackboard itself is not reset here.
                            D.Log("Error deserializing blackboard, starting tutorial fresh");

                            ResetTutorialProgress();
                        }
                    }
                },
                error =>
                {
                    ResetTutorialProgress();

                    D.Error(error);
                });
        }

        public void HighlightGameObject(GameObject objectToHighlight, bool highlight = true, bool consumesClicks = true, int sortOrder = 20)
        {
			if(highlight)
			{
				// With overrideSorting, this Canvas draws the object by its own sortingOrder (20
				// by default) instead of its parent canvas's order, which lifts it above
				// lower-ordered UI.
				Canvas canvas = objectToHighlight.AddComponent<Canvas>();
				canvas.overrideSorting = true;
				canvas.sortingOrder = sortOrder;
				if(consumesClicks)
				{
					// A GraphicRaycaster on the new canvas lets the object's graphics receive
					// pointer raycasts while it is highlighted.
					objectToHighlight.AddComponent<UnityEngine.UI.GraphicRaycaster>();
				}
			}
			else
			{
				// The raycaster is removed before the Canvas because GraphicRaycaster requires a
				// Canvas on the same GameObject.
				UnityEngine.UI.GraphicRaycaster raycaster = objectToHighlight.GetComponent<UnityEngine.UI.GraphicRaycaster>();
				if(raycaster != null)
				{
					Destroy(raycaster);
				}

				Canvas c = objectToHighlight.GetComponent<Canvas>();
				if(c != null)
				{
					Destroy(c);
				}
			}
        }

        public void ResetTutorialProgress()
        {
            SerializeTutorialState(string.Empty);
        }

        public void SerializeTutorialState(string tutorialState)
        {
            // The success and failure callbacks are empty, so callers are not told whether the
            // save reached remote storage.
            SetTutorialState(
                tutorialState,
                () => { },
                error => { });
        }

        public void DeserializeTutorialState(System.Action<string> OnSuccess, System.Action<string> OnFail)
        {
            GetTutorialState(
            tutorialState =>
            {
                // A null result is passed on as string.Empty, so OnSuccess never receives null.
                OnSuccess(!string.IsNullOrEmpty(tutorialState) ? tutorialState : string.Empty);
            },
            OnFail);
        }

        private void GetTutorialState(System.Action<string> OnSuccess, System.Action<string> OnFail)
        {
            remoteStorage.GetUserData(
                "Tutorial",
                OnSuccess,
                error =>
                {
                    OnFail(error.ErrorMessage);
                },
                (error, retryCallback) =>
                {
                    // The third handler gets the error together with a retry callback. It shows a
                    // try-again dialog wired to that callback and returns true.
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);

                    return true;
                });
        }

        private void SetTutorialState(string tutorialState, System.Action OnSuccess, System.Action<string> OnFail)
        {
            remoteStorage.SetUserData(
                "Tutorial",
                tutorialState,
                OnSuccess,
                error =>
                {
                    OnFail(error.ErrorMessage);
                },
                (error, retryCallback) =>
                {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);

                    return true;
                });
        }
    }
}
