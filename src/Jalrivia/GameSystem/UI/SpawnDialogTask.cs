/*
 * Tutorial action that opens a dialog from the tutorial dialog folder, fills in its title and
 * message, and waits for the player to dismiss it. The dismiss button is rewired to DismissClicked
 * and stays disabled for TapDelay seconds, counted down in OnUpdate. The click plays an outro
 * tween and dismisses the panel, and DialogDismissed then unpauses the game if this task paused it
 * and ends the action. BGMOption either names music to play when the dialog opens or, as Stop,
 * stops music when the task stops.
 */
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;
using NodeCanvas.Framework;
using ZalviDor.Common;

namespace Jalrivia.GameSystem.UI
{
    public class SpawnDialogTask : TutorialBaseTask
    {
        // public vars
        public string DialogName;
        public bool PauseInGame;

        public string Title;
        public string Description;

        /// <summary>
        /// Countdown reset to TapDelay when the dialog opens; the button becomes interactable once
        /// it drops below zero.
        /// </summary>
        public float CurrentTapDelay;
        public float TapDelay = 0.5f;
        public bool TimerActive;
        public string BGMOption;

        public static string TutorialDialogFolder = "Dialogs/Tutorial/";

        // private vars
        private DismissablePanel dismissablePanel;

        private UnityEngine.CanvasGroup canvasGroup;

        private const float outroDuration = 0.75f;
        private UnityEngine.Vector3 outroTargetScale = new UnityEngine.Vector3(2f, 2f, 2f);

        protected override void OnStop()
        {
            base.OnStop();
            // Only the literal Stop value acts here; any other value was already played when the
            // dialog opened.
            if (BGMOption != null)
            {
                if (BGMOption.Equals("Stop"))
                {
                    AudioService.Instance.StopMusic(3f);
                }
            }
        }

        protected override void OnExecute()
        {
            base.OnExecute();

            // Pause the game if indicated
            if (PauseInGame && BindingService.HasInstance)
            {
                var context = BindingService.Instance.Context;
                if (context != null)
                {
                    context.PauseInGame = true;
                }
            }

            string DialogPath = TutorialDialogFolder + DialogName;
            Singleton<Jalrivia.Shared.Managers.ViewManager>.Instance.ShowDialog(DialogPath, (Jalrivia.Shared.Views.Components.Dialog dialog) =>
            {
                dialog.gameObject.SetActiveSafe(true);
                var scrimDialog = dialog.GetComponent<ScrimDialog>();
                if (scrimDialog != null)
                {
                    if (scrimDialog.Message != null)
                    {
                        scrimDialog.Message.text = Description;
                    }
                    if (scrimDialog.Title != null)
                    {
                        scrimDialog.Title.text = Title;
                    }
                }

                dismissablePanel = dialog.GetComponent<DismissablePanel>();
                canvasGroup = dialog.GetOrAddComponent<UnityEngine.CanvasGroup>();

                if (dismissablePanel != null)
                {
                    // Existing listeners on the prefab's button are dropped so that only this task
                    // handles the press.
                    dismissablePanel.DismissButton.onClick.RemoveAllListeners();
                    dismissablePanel.DismissButton.onClick.AddListener(DismissClicked);
                    CurrentTapDelay = TapDelay;

                    dismissablePanel.DismissButton.interactable = false;
                    dismissablePanel.OnDismiss += DialogDismissed;
                    TimerActive = true;
                }
                else
                {
                    // Without a DismissablePanel the task cannot wait for dismissal, so it ends at
                    // once.
                    EndAction();
                }


                if (BGMOption != null)
                {
                    if (!BGMOption.Equals("Stop"))
                    {
                        AudioService.Instance.PlayMusic(BGMOption);
                    }
                }
            });

        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            if (!TimerActive || dismissablePanel == null)
            {
                return;
            }

            CurrentTapDelay -= UnityEngine.Time.deltaTime;
            if (CurrentTapDelay < 0)
            {
                dismissablePanel.DismissButton.interactable = true;
                TimerActive = false;
            }
        }

        void DialogDismissed(Dialog dialog)
        {
            if (PauseInGame && BindingService.HasInstance)
            {
                var context = BindingService.Instance.Context;
                if (context != null)
                {
                    context.PauseInGame = false;
                }
            }
            EndAction();
        }

        void DismissClicked()
        {
            // Removing the listener first keeps repeated taps from restarting the outro.
            dismissablePanel.DismissButton.onClick.RemoveAllListeners();

            // A single 0-to-1 value over 0.75 s drives both the fade and the growth: at 0.5, alpha
            // is 0.5 and scale is 1.5.
            LeanTween.value(dismissablePanel.gameObject, value =>
                {
                    canvasGroup.alpha = 1f - value;
                    canvasGroup.transform.localScale = UnityEngine.Vector3.Lerp(UnityEngine.Vector3.one, outroTargetScale, value);
                }, // callback
              0f, // from
              1f, // to
              outroDuration) // duration
            .setEase(LeanTweenType.easeOutQuad)
            .setOnComplete(() =>
            {
                dismissablePanel.Dismiss();
            });

            // Same sound name that BaseAudioComponent plays for PositiveTap.
            AudioService.Instance.PlaySystemSE("ps_tap_01");
        }
    }
}
