/*
 * Shows a terms panel until acceptance is stored in a persistent flag. Accepting stores the flag,
 * shrinks the panel away, then checks or requests Android permissions. A refusal brings the panel
 * back. Declining only shrinks the panel and regrows it, so the panel stays until accepted. The
 * static Instance is set in Awake.
 */
namespace Jalrivia.GameSystem.UI {
	using UnityEngine;
	using UnityEngine.UI;
	using Jalrivia.Shared.Base;
	using Jalrivia.Shared.Storage;
	using System;
	using Jalrivia.Shared.Managers;

	public class TermsOfServicePanel : BaseMonoBehaviour {
		#region Public Variables
		[Header("Generic")]
		public GameObject PanelContainer;
		public Text TitleText;
		public Text AcceptText;
		public Text DeclineText;

		[Header("Android")]
		public GameObject AndroidTextContainer;
		public Text AndroidText;

		[Header("IOS")]
		public GameObject iOSTextContainer;
		public Text IOSText;
		#endregion

		#region Private Variables
		/// <summary>
		/// Reassigned in every Awake, so with several panels Instance returns the one that woke
		/// last.
		/// </summary>
		private static TermsOfServicePanel instance;
		/// <summary>
		/// Defaults to false, so the panel appears until an accept has been persisted.
		/// </summary>
		private PersistentValue<bool> isAccepted;
		private LocalizationService locService;
		private bool isAndroidPermissionAccepted;
		#endregion

		#region Properties
		public static TermsOfServicePanel Instance {
			get { return instance; }
		}

		public PersistentValue<bool> IsAccepted {
			get { return isAccepted; }
		}

		public bool IsAndroidPermissionAccepted {
			get { return isAndroidPermissionAccepted; }
		}
		#endregion

		#region Monobehaviour
		private void Awake() {
			instance = this;
			isAccepted = new PersistentValue<bool>("TOS.TERMSACCEPTED", false);
			locService = ServiceLocator.Get<LocalizationService>();
		}
		#endregion

		#region Public Methods
		public void Initialize() {
			// Once acceptance is stored, Initialize leaves the panel inactive. It only ever
			// applies the Android text layout.
			if (!IsAccepted.Value) {
				gameObject.SetActive(true);
				InitializeAndroid();
				InitLocalizationText();
			}
		}

		public void OnAcceptButtonPressed() {
			// The flag is stored before the animation, so acceptance persists even if the
			// permission step is refused afterwards.
			IsAccepted.Value = true;
			DisableDialog(0.15f, () => {
				gameObject.SetActive(false);
				if (AndroidPermissionsHandler.IsPermissionGranted) {
					isAndroidPermissionAccepted = true;
					return;
				}
				AndroidPermissionsHandler.InitializeRequest(result => {
					// On refusal the panel is reactivated, shrunk over 0.15 s and regrown over
					// 0.25 s, so Accept can be pressed again.
					if (!result) {
						gameObject.SetActive(true);
						DisableDialog(0.15f, () => EnableDialog(0.25f));
					} else {
						isAndroidPermissionAccepted = true;
					}
				});
			});
		}

		public void OnDeclineButtonPressed() {
			// Declining stores nothing; the panel bounces and stays open.
			DisableDialog(0.15f, () => EnableDialog(0.25f));
		}

		public void OnTermsOfServiceUrlPressed() {
			Application.OpenURL("http://publisher.example/mobiletou");
		}
		#endregion

		#region Private Methods
		private void InitializeiOS() {
			AndroidTextContainer.SetActive(false);
			iOSTextContainer.SetActive(true);
		}

		private void InitializeAndroid() {
			AndroidTextContainer.SetActive(true);
			iOSTextContainer.SetActive(false);
		}

		private void EnableDialog(float time) {
			// Snaps to 1% scale and cancels running tweens on the container, so they don't
			// compete, then grows to full size with an easeOutBack overshoot.
			PanelContainer.transform.localScale = Vector3.one * 0.01f;
			LeanTween.cancel(PanelContainer);
			LeanTween.scale(PanelContainer, Vector3.one, time).setEase(LeanTweenType.easeOutBack);
		}

		private void DisableDialog(float time, Action OnSuccess) {
			// Snaps to full size first, so the shrink always starts from scale 1, whatever state
			// an earlier tween left behind.
			PanelContainer.transform.localScale = Vector3.one;
			LeanTween.cancel(PanelContainer);
			LeanTween.scale(PanelContainer, Vector3.one * 0.01f, time).setOnComplete(OnSuccess);
		}

		private void InitLocalizationText()
		{
			// These fixed strings are assigned directly, without going through locService.
			TitleText.text = "TERMS OF SERVICE";
			AcceptText.text = "ACCEPT";
			DeclineText.text = "TERMS";
			AndroidText.text = "Due to new Android requirements, in order to function correctly TEKKEN requires explicit permission to read and write to your device’s memory. Our system will ask for broad media permissions, but we do NOT access any of your personal media, photos or files.\n\nPlease read the Terms of Service. If you agree with these Terms press Accept. By Selecting Accept, you also confirm that you are 13 years of age or older.";
		}

		public void LoadLocalizationText(string localizationPrefix="Localization")
		{
			String mLangLocalizationFileName = locService.CurrentLanguageCode();
			// Builds the resource name from the prefix and the lower-cased language code; a code
			// of "EN" yields "TermsOfService/Localization-en".
			mLangLocalizationFileName = localizationPrefix + "-" + mLangLocalizationFileName.ToLower();
			byte[] bytes = null;
			TextAsset advLocalizeTextAsEntry = Resources.Load<TextAsset>("TermsOfService/" + mLangLocalizationFileName);
			if (advLocalizeTextAsEntry != null)
			{
				bytes = advLocalizeTextAsEntry.bytes;
			}
			else
			{
				// When the resource is missing, null bytes are still passed to LoadCSV.
				D.Log("Can't find localization for TOS");
			}
			Shared.Localization.Localization.LoadCSV(bytes, false);
		}
		#endregion
	}
}
