/*
 * Binds the settings screen. The audio sliders and toggles are loaded from AudioService and push
 * changes back to it. InitializeSettings shows the app version and opens the legal, terms, FAQ,
 * credits and support email targets on click. The support email is a mailto link whose subject and
 * body, which hold the user id and user agent, are URL-escaped.
 */
using ZalviDor.Common;

using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;

using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService.PlayerAPI;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SettingsView : BaseMonoBehaviour
{
	public Slider 	MusicSlider;
	public Slider 	SFXSlider;
	public Toggle	MusicToggle;
	public Toggle	SFXToggle;
	public Button 	CutscenesButton;
	public Button 	LanguageButton;
	public Button 	CreditsButton;
	public Button	LegalButton;
	public Button	TOSButton;
	public Button	FAQButton;
	public Button   DebugInfoButton;
	public Button	AchievementsButton;
	public Button	EmailButton;
	public Text		VersionText;

	private bool SettingsInitialized = false;

	/// <summary>
	/// Audio binding runs in Awake, so it happens once per object regardless of InitializeSettings.
	/// </summary>
	private void Awake()
	{
		InitializeAudioSettings();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public void InitializeSettings()
	{
		// Guarded so each click listener is added only once, however often the panel is activated.
		if(SettingsInitialized)
			return;

		SettingsInitialized = true;
		VersionText.text = ElbeToApplicationInfoService.Instance.GetAppVersion();

		LegalButton.onClick.AddListener(OnClickLegal);
		TOSButton.onClick.AddListener(OnClickTOS);
		FAQButton.onClick.AddListener(OnClickFAQ);
		CreditsButton.onClick.AddListener(OnClickCredits);
		EmailButton.onClick.AddListener(OnClickEmail);
	}

	private void InitializeAudioSettings()
	{
		// Values are set before the listeners are added, so loading them does not call back into
		// AudioService.
		MusicSlider.value = AudioService.Instance.MusicVolume.Value;
		SFXSlider.value = AudioService.Instance.SFXVolume.Value;

		MusicToggle.isOn = AudioService.Instance.MusicEnabled.Value;
		SFXToggle.isOn = AudioService.Instance.SFXEnabled.Value;

		MusicSlider.onValueChanged.AddListener(OnMusicVolumeChanged);
		SFXSlider.onValueChanged.AddListener(OnSFXVolumeChanged);
		MusicToggle.onValueChanged.AddListener(AudioService.Instance.ToggleMusic);
		SFXToggle.onValueChanged.AddListener(AudioService.Instance.ToggleSFX);
	}

	private void OnMusicVolumeChanged(float newValue)
	{
		AudioService.Instance.SetMusicVolume(newValue);
	}

	private void OnSFXVolumeChanged(float newValue)
	{
		AudioService.Instance.SetSFXVolume(newValue);
	}

	private void OnClickLegal()
	{
		Application.OpenURL("https://www.publisher.example/privacy-policy?redirectmobile=false");
	}

	private void OnClickTOS()
	{
		Application.OpenURL("http://terms.publisher.example/mobiletou");
	}

	private void OnClickFAQ()
	{
		Application.OpenURL("https://support.publisher.example/hc/en-us/sections/115001087826-Tekken-Mobile");
	}

	private void OnClickCredits()
	{
		// The dialog object is set active in the callback that ShowDialog invokes.
		Singleton<ViewManager>.Instance.ShowDialog("Dialogs/CreditsDialog", (dialog) =>
		{
			dialog.gameObject.SetActiveSafe(true);
		});
	}

	private void OnClickEmail()
	{
		Debug.Log("SENDING EMAIL");
		string subject = EncodeForEmail("Support Email");
		// Both the subject and the body are escaped, so the mailto string holds no raw spaces or
		// ampersands.
		string url = string.Format("mailto:{0}?subject={1}&body={2}", ElbeToApplicationInfoService.Instance.SupportEmailAddress, subject, FormatEmailBody());

		Debug.Log(url);

		Application.OpenURL(url);
	}

	private string FormatEmailBody()
	{
		string body = string.Empty;

		body += "User ID: " + ServiceLocator.Get<IPlayer>().UserId + " ";
		body += ElbeToApplicationInfoService.Instance.GetUserAgent();

		return EncodeForEmail(body);
	}

	private string EncodeForEmail(string input)
	{
		// EscapeURL writes spaces as '+', which is not read as a space in mailto links, so each
		// '+' becomes %20. For example, "Support Email" becomes "Support+Email" and then
		// "Support%20Email".
		return WWW.EscapeURL(input).Replace("+","%20");
	}
}
