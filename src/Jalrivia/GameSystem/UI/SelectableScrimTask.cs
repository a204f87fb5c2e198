/*
 * Base tutorial step that covers the screen with a scrim dialog, highlights one selectable and
 * waits for the user to activate it. OnExecute loads the dialog, and OnUpdate keeps calling
 * CheckCreateScrim until the target is found and the scrim is built. After that, a TapDelay
 * countdown runs before input is enabled, so early taps are ignored. Selecting calls UnHighlight,
 * which moves the children back, fades and scales the scrim out, and ends the task when the tween
 * completes. OnStop removes listeners, destroys the dialog if no outro started and resets state;
 * subclasses override the lookup and creation steps and two empty hooks.
 */
using UnityEngine;
using NodeCanvas.Framework;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Managers;
using UnityEngine.UI;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Views.Components;

namespace Jalrivia.GameSystem.UI
{
    public class SelectableScrimTask : TutorialBaseTask
    { 
        public string Message = "Click this button";
        public string Title = "Message Title";
        public string ScrimDialogName = "Dialogs/Tutorial/ScrimDialog";
        public string SelectableName;
        public GameObject SelectableObject;
        /// <summary>
        /// Passed with both paddings to PlaceCallOut to position the call-out around the
        /// selectable.
        /// </summary>
        public float ClockwiseOffPositiveY = 0;
        public Vector2 CallOutPadding;
        public Vector2 MessagePadding;
        /// <summary>
        /// Seconds the input stays disabled after the target is found.
        /// </summary>
        public float TapDelay = 0.75f;
        public bool ShowCallOutArrow = true;

        public float CurrentTapDelay;
        public bool TimerActive = false;

        /// <summary>
        /// Null until the ShowDialogImmediate callback runs; lookup and creation wait for it.
        /// </summary>
        protected ScrimDialog scrimDialog;
        /// <summary>
        /// Keeps CreateScrim to one run per execution; reset in OnStop.
        /// </summary>
        protected bool scrimCreated = false;
        protected GameObject scrim;
        protected Button button;
        protected Toggle toggle;
        protected DismissablePanel dismissablePanel;
        protected CanvasGroup canvasGroup;
        /// <summary>
        /// The outro scales up to 2x while alpha goes from 1 to 0 over 0.75 seconds.
        /// </summary>
        private Vector3 outroTargetScale = new Vector3(2, 2, 2);
        private const float outroDuration = 0.75f;
        /// <summary>
        /// Set when the outro begins, so OnStop leaves the dialog for the tween to destroy.
        /// </summary>
        private bool outroStarted = false;

        protected override void OnExecute()
        {
            base.OnExecute();
            CreateOverlay();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // Retried every frame until both the target and the scrim exist.
            if (SelectableObject == null || scrimCreated == false)
            {
                CheckCreateScrim();
            }

            if (TimerActive == false)
            {
                return;
            }

            // For example, a TapDelay of 0.75 at 60 frames per second enables input after about 45
            // frames.
            CurrentTapDelay -= Time.deltaTime;

            if (CurrentTapDelay < 0)
            {
                if (button != null)
                {
                    button.interactable = true;
                }
                if (toggle != null)
                {
                    toggle.interactable = true;
                }
                if (dismissablePanel != null)
                {
                    dismissablePanel.DismissButton.interactable = true;
                }
                SelectableTimerComplete();
                TimerActive = false;
            }
        }

        protected override void OnStop()
        {
            base.OnStop();

            if (SelectableObject != null)
            {
                if (button != null)
                {
                    button.onClick.RemoveListener(Selected);
                }
                else if (toggle != null)
                {
                    toggle.onValueChanged.RemoveListener(Selected);
                }
                else if (dismissablePanel != null)
                {
                    dismissablePanel.DismissButton.onClick.RemoveListener(Selected);
                }
            }
            // Without an outro, the highlight is removed and children are moved back before the
            // dialog is destroyed; during an outro, the tween handles destruction.
            if (!outroStarted && scrimDialog != null)
            {
                if (scrimCreated)
                {
                    if (SelectableObject != null)
                    {
                        TutorialService.Instance.HighlightGameObject(SelectableObject, false);
                    }
                    scrimDialog.ReparentChildren(scrimDialog.transform, true);
                }
                GameObject.Destroy(scrimDialog.gameObject);
            }
            scrimDialog = null;
            outroStarted = false;
            SelectableObject = null;
            scrimCreated = false;
        }

        /// <summary>
        /// Needs the dialog to be loaded first; finding the target hooks listeners and starts the
        /// tap-delay timer.
        /// </summary>
        protected void FindSelectableByName()
        {
            if (SelectableObject == null && scrimDialog != null)
            {
                SelectableObject = GameObject.Find(SelectableName);
                if (SelectableObject != null)
                {
                    AddListenerToSelectable();
                    CurrentTapDelay = TapDelay;
                    TimerActive = true;
                }
            }
        }

        /// <summary>
        /// Returns early if the scrim already exists or the dialog has not loaded yet, so it can be
        /// called every frame.
        /// </summary>
        protected virtual void CreateScrim(Camera scrimCamera)
        {
            if (scrimCreated || scrimDialog == null)
            {
                return;
            }

            scrimCreated = true;

            scrim = scrimDialog.gameObject;
            scrim.SetActiveSafe(true);
            scrimDialog.MessageContainer.gameObject.SetActiveSafe(true);
            scrimDialog.CallOutArrow.gameObject.SetActiveSafe(ShowCallOutArrow);
            scrimDialog.Message.text = Message;
            scrimDialog.Title.text = Title;

            RectTransform selectableRectTransform = SelectableObject.GetComponent<RectTransform>();
            TutorialService.Instance.HighlightGameObject(SelectableObject);

            canvasGroup = scrimDialog.GetOrAddComponent<CanvasGroup>();

            // The dialog's children are reparented under the selectable while the scrim is shown;
            // UnHighlight and OnStop move them back to the dialog.
            scrimDialog.ReparentChildren(selectableRectTransform, false);
            scrimDialog.PlaceCallOut(selectableRectTransform, ClockwiseOffPositiveY, CallOutPadding, MessagePadding);

            ScrimCreated();
        }

        protected void Selected()
        {
            UnHighlight();
        }

        protected virtual void CheckCreateScrim()
        {
            FindSelectableByName();

            if (SelectableObject != null)
            {
                CreateScrim(ViewManager.Instance.GUICamera);
            }
        }

        /// <summary>
        /// Button, Toggle and the dialog's dismiss button are each hooked if present. The last one
        /// found becomes the input that stays disabled until the timer ends.
        /// </summary>
        protected virtual void AddListenerToSelectable()
        {
            Selectable inputSelectable = null;
            button = SelectableObject.GetComponent<Button>();
            if (button != null)
            {
                inputSelectable = button;
                button.onClick.AddListener(Selected);
            }
            toggle = SelectableObject.GetComponent<Toggle>();
            if (toggle != null)
            {
                inputSelectable = toggle;
                toggle.onValueChanged.AddListener(Selected);
            }

            dismissablePanel = scrimDialog.GetComponent<DismissablePanel>();
            if(dismissablePanel != null)
            {
                inputSelectable = dismissablePanel.DismissButton;
                // Clearing all listeners leaves Selected as the dismiss button's only handler.
                dismissablePanel.DismissButton.onClick.RemoveAllListeners();
                dismissablePanel.DismissButton.onClick.AddListener(Selected);
            }

            if (inputSelectable != null)
            {
                inputSelectable.interactable = false;
            }
        }

        protected virtual void ScrimCreated()
        {
        }

        protected virtual void SelectableTimerComplete()
        {
        }

        /// <summary>
        /// The toggle value is ignored, so any change counts as a selection.
        /// </summary>
        protected void Selected(bool toggleOn)
        {
            UnHighlight();
        }

        /// <summary>
        /// Passing false skips removing the highlight. If no scrim exists yet, nothing happens and
        /// the task keeps running.
        /// </summary>
        protected void UnHighlight(bool fromRectTransform = true)
        {
            if (fromRectTransform)
            {
                TutorialService.Instance.HighlightGameObject(SelectableObject, false);
            }

            if (scrim != null)
            {
                outroStarted = true;
                if (scrimDialog != null)
                {
                    scrimDialog.ReparentChildren(scrimDialog.transform, true);
                }

                // The tween runs from 0 to 1; at 0.5 the alpha is 0.5 and the scale is 1.5.
                // Without a CanvasGroup, the scrim is destroyed and the task ends on the first
                // tick.
                LeanTween.value(scrim, (value) =>
                {
                    if(canvasGroup != null)
                    {
                        canvasGroup.alpha = 1 - value;
                        canvasGroup.transform.localScale = Vector3.Lerp(Vector3.one, outroTargetScale, value);
                    }
                    else
                    {
                        GameObject.Destroy(scrim);
                        EndAction();
                    }
                }, 0, 1f, outroDuration).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
                    {
                        GameObject.Destroy(scrim);
                        EndAction();
                    });
            }
        }

        /// <summary>
        /// The message and arrow stay hidden until CreateScrim turns them on.
        /// </summary>
        private void CreateOverlay()
        {
            ViewManager.Instance.ShowDialogImmediate(ScrimDialogName, (createdDialog) =>
            {
                createdDialog.gameObject.SetActiveSafe(true);
                scrimDialog = createdDialog.GetComponent<ScrimDialog>();
                scrimDialog.MessageContainer.gameObject.SetActiveSafe(false);
                scrimDialog.CallOutArrow.gameObject.SetActiveSafe(false);
            });
        }
    }
}
