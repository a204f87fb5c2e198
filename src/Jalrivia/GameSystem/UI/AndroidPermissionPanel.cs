/*
 * Modal panel that explains why storage permission is needed and then requests it through
 * AndroidPermissionsHandler. Initialize shows the panel with a grow tween and sets its fixed
 * English text. Accept shrinks and hides the panel and starts the request. Only a granted result
 * sets IsAndroidPermissionAccepted; a refusal reactivates the panel and pops it back in. Decline
 * does not dismiss the panel but shrinks and re-grows it, so the player stays on the prompt.
 * LoadLocalizationText separately loads a per-language CSV from Resources.
 */
using Jalrivia.Shared.Base;
using System;
using UnityEngine;
using UnityEngine.UI;

using Jalrivia;
using Jalrivia.Shared.Localization;

using RTLDataService;

namespace Jalrivia.GameSystem.UI
{

    public class AndroidPermissionPanel : BaseMonoBehaviour
    {
        public GameObject PanelContainer;
        public Text TitleText;
        public Text AcceptText;
        public Text DeclineText;
        public Text ContentText;
        private static AndroidPermissionPanel instance;
        private LocalizationService locService;
        /// <summary>
        /// Set only when the permission request reports success; nothing here resets it.
        /// </summary>
        private bool isAndroidPermissionAccepted = false;

        public static AndroidPermissionPanel Instance
        {
            get
            {
                return instance;
            }
        }
        public bool IsAndroidPermissionAccepted
        {
            get
            {
                return isAndroidPermissionAccepted;
            }
        }



#region MonoBehaviorMethods
        void Awake()
        {
            // Each Awake overwrites the static reference, so if several panels exist, the last one
            // to wake is the Instance.
            instance = this;
            locService = Jalrivia.Shared.Base.ServiceLocator.Get<LocalizationService>();
        }
#endregion MonoBehaviourMethods
#region Button Events
        public void Initialize()
        {
            gameObject.SetActive(true);
            EnableDialog(0.25f);
            InitLocalizationText();
        }
        public void OnAcceptButtonPressed()
        {
            DisableDialog(0.15f, () =>
            {
                // The panel is hidden while the system permission request is pending.
                gameObject.SetActive(false);
                AndroidPermissionsHandler.InitializeRequest((bool result) =>
                {
                    if (!result)
                    {
                        // The object was deactivated before the request, so it must be active
                        // again before its tweens can be seen.
                        gameObject.SetActive(true);
                        // Shrinks from full scale and then grows on completion, replaying the
                        // pop-in from small scale.
                        DisableDialog(0.15f, () =>
                        {
                            EnableDialog(0.25f);
                        });
                        return;
                    }

                    isAndroidPermissionAccepted = true;
                });
            });
        }
        public void OnDeclineButtonPressed()
        {
            // Decline only replays the pop animation; the panel stays open and no flag changes.
            DisableDialog(0.15f, () =>
            {
                EnableDialog(0.25f);
            });
            
        }
#endregion Button Events
#region Panel Scaling Functions
        private void EnableDialog(float time)
        {
            // Starts from 1% scale and cancels any tween on the container, so a running shrink
            // does not fight this grow.
            PanelContainer.transform.localScale = Vector3.one * 0.01f;
            LeanTween.cancel(PanelContainer);
            // easeOutBack overshoots slightly past full size before settling, which gives a pop
            // effect.
            LeanTween.scale(PanelContainer, Vector3.one, time).setEase(LeanTweenType.easeOutBack);

        }
        private void DisableDialog(float time, Action OnSuccess)
        {
            // Forces full scale first, so the shrink always starts from the same size.
            PanelContainer.transform.localScale = Vector3.one;
            LeanTween.cancel(PanelContainer);
            // OnSuccess is attached to this shrink tween and runs when the tween completes.
            LeanTween.scale(PanelContainer, Vector3.one * 0.01f, time).setOnComplete(OnSuccess);
        }
#endregion Panel Scaling Functions
#region Localization Functions

        private void InitLocalizationText()
        {
            TitleText.text = "ANDROID PERMISSSIONS";
            AcceptText.text = "ACCEPT";
            DeclineText.text = "DECLINE";
            ContentText.text = "Due to new Android requirements, " +
                                        "in order to function correctly TEKKEN requires explicit permission to read and write to your device’s memory. " +
                                        "Our system will ask for broad media permissions, but we do NOT access any of your personal media, photos or files.";
        }

        public void LoadLocalizationText(string localizationPrefix = "Localization")
        {
            string languageCode = locService.CurrentLanguageCode();
            // For example, the default prefix with language code en gives Localization-en, looked
            // up under Resources/TermsOfService.
            string localizationFileName = localizationPrefix + "-" + languageCode.ToLower();
            byte[] filedata = null;

            TextAsset fileObject = Resources.Load<TextAsset>("TermsOfService/" + localizationFileName);
            if (fileObject != null) {
			    filedata = fileObject.bytes;
		    }
		    else {
                // A missing asset is only logged; filedata stays null and is still passed on to
                // LoadCSV.
                D.Log("Can't find localization for TOS");
            }
            
            Jalrivia.Shared.Localization.Localization.LoadCSV (filedata, false);
        }
#endregion Localization Functions
    }
}
