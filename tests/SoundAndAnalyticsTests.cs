/*
 * Tests on the shared main menu game for CRI Atom music and tap sounds, store purchases reported
 * through the analytics keeper, currency events and the saved sound settings. PurchaseDialog walks
 * from the main menu to a purchase dialog's button, Playing lists the playbacks of one cue sheet,
 * Sent waits for the newest matching event recorded after an index and parses its parameters, and
 * Settings sets the music slider and effects toggle. Because the game is shared, tests that change
 * music, purchase answers or settings put them back in finally blocks.
 */
using System.Linq;
using GameBackend;
using Jalrivia.GameSystem.Analytics;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Managers;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using ZalviDor.Common;

[Collection("Main menu")]
public class SoundAndAnalyticsTests
{
	const string Panels = MainMenuGame.Panels;
	readonly MainMenuGame game;

	public SoundAndAnalyticsTests(MainMenuGame game)
	{
		this.game = game;
		game.Home();
	}

	// The main menu's Store button, the tab's toggle, then a price button of the tab's first cell:
	// the purchase dialog.
	static GameObject PurchaseDialog(string tab, string cell, System.Action<StoreItem> press, string button)
	{
		// Find is not waited on, so the main menu must already be showing, as Home leaves it.
		GameStart.Click(GameObject.Find(Panels + "pMainMenu/StoreButton"));
		GameStart.Click(GameStart.WaitFor(Panels + "pStorePanel/" + tab, 5));
		// The caller picks which price button of the first cell is pressed.
		press(GameStart.WaitFor(Panels + "pStorePanel/ItemGrid/GridTransform/" + cell + "(Clone)", 5).GetComponent<StoreItem>());
		return GameStart.WaitFor(Panels + "pPurchaseItemDialog/" + button, 5);
	}

	static CriAtomExPlayback[] Playing(string cueSheet)
	{
		return CriAtomExPlayback.Playing.Where(p => p.cueSheet == cueSheet).ToArray();
	}

	[Fact]
	public void MenuMusicGoesOnInTheStoreAButtonClicksThroughTheAudioServiceAndOtherMusicReplacesIt()
	{
		try
		{
			// Assert.Single returns the one menu playback so its id can be compared later.
			var menu = Assert.Single(Playing("rm_Bgm_menu"));
			var buy = PurchaseDialog("BundleToggle", "PackBundleItemPrefab", item => item.OnSoftCurrencyButtonPressed(), "SoftCurrencyButton");
			// The same id in the store shows the menu music kept playing and was not restarted.
			Assert.Equal(menu.id, Assert.Single(Playing("rm_Bgm_menu")).id);

			// Counting playbacks first lets Skip look only at sounds started by the click.
			int sounds = Playing("se_Aly_Basic").Length;
			GameStart.Click(buy);
			Assert.Equal("ps_tap_01", Assert.Single(Playing("se_Aly_Basic").Skip(sounds)).cueName);
			// The bundle's chest goes to the vault, which a dialog tells.
			Assert.True(GameStart.Until(() => ViewManager.Instance.GetDialog("Dialogs/VaultConfirmDialog") != null, 15));

			AudioService.Instance.PlayMusic("shop");
			Assert.Empty(Playing("rm_Bgm_menu"));
			Assert.Null(CriAtom.GetCueSheet("rm_Bgm_menu"));
			Assert.Single(Playing("rm_Bgm_shop"));
		}
		finally { AudioService.Instance.PlayMusic("menu"); }
	}

	static JObject Sent(string eventName, int after)
	{
		JObject sent = null;
		// The events go over HTTP on other threads, batched once a second.
		GameStart.Until(() => (sent = AnalyticsKeeper.Events.Skip(after).LastOrDefault(e => (string)e["event_name"] == eventName)) != null, 5);
		Assert.NotNull(sent);
		return JObject.Parse((string)sent["parameters"]);
	}

	[Fact]
	public void AStorePurchaseWithRealMoneySendsThePurchaseEventWithItsFields()
	{
		try
		{
			int before = AnalyticsKeeper.Events.Count;
			var pay = PurchaseDialog("GemToggle", "PremiumItemPrefab", item => item.OnIAPButtonPressed(), "RealCurrencyButton");
			// The app store answers unpaid unless a test says otherwise.
			UnityPurchasing.PurchasesSucceed = true;
			GameStart.Click(pay);
			var purchase = Sent("purchase", before);
			Assert.Equal("BNDL-HC-100", (string)purchase["item_id"]);
			Assert.Equal(100, (int)purchase["amount"]);
			Assert.False(string.IsNullOrEmpty((string)purchase["transaction_id"]));
		}
		finally { UnityPurchasing.PurchasesSucceed = false; }
	}

	[Fact]
	public void CurrencyInEventsGoByCurrencyCodeAndAnEmptySourceSendsNone()
	{
		int before = AnalyticsKeeper.Events.Count;
		var wallet = UserAccountService.Instance.Wallet;
		// An empty source sends no event, which the last assert checks by the item id.
		ClydeEventBuilder.CurrencyInSendEventCLYDE("COINS-NO-SOURCE", "Coins", "SC", 7, "");
		ClydeEventBuilder.CurrencyInSendEventCLYDE("SHARDS", "Shards", "FC", 5, "fight");
		ClydeEventBuilder.CurrencyInSendEventCLYDE("GEMS", "Gems", "HC", 100, "store");

		var gems = Sent("gems_in", before);
		Assert.Equal("GEMS", (string)gems["item_id"]);
		Assert.Equal(100, (int)gems["amount"]);
		Assert.Equal("store", (string)gems["source"]);
		Assert.Equal((int)wallet.HardCurrency, (int)gems["gems_wallet"]);
		// The shards wallet is the four shard currencies together, with the amount added.
		var shards = Sent("shards_in", before);
		// For example, shard currencies of 1, 2, 3 and 4 with 5 added give a shards_wallet of 15.
		Assert.Equal((int)(wallet.EarthCurrency + wallet.FireCurrency + wallet.WaterCurrency + wallet.LightningCurrency) + 5, (int)shards["shards_wallet"]);
		Assert.DoesNotContain(AnalyticsKeeper.Events, e => ((string)e["parameters"]).Contains("COINS-NO-SOURCE"));
	}

	static void Settings(float music, bool sfx)
	{
		var settings = GameObject.Find(Panels + "pSettingsPanel/SettingsSubView").transform;
		settings.Find("MusicSlider").GetComponent<UnityEngine.UI.Slider>().value = music;
		settings.Find("SFXToggle").GetComponent<UnityEngine.UI.Toggle>().isOn = sfx;
	}

	// The settings under the top bar show the version and open the credits; the music slider and the effects' toggle reach the sound
	// device; a next start's audio service reads the saved values and applies them again.
	[Fact]
	public void SettingsVolumeAndMuteReachTheSoundDeviceAndTheNextStartAppliesThem()
	{
		AudioService next = null;
		GameStart.Click(GameObject.Find(Panels + "pAccountInfo/SettingsButton"));
		var view = GameStart.WaitFor(Panels + "pSettingsPanel/SettingsSubView", 5);
		// The version text must match the application info service.
		Assert.Equal(ElbeToApplicationInfoService.Instance.GetAppVersion(), view.transform.Find("VersionText").GetComponent<UnityEngine.UI.Text>().text);
		GameStart.Click(view.transform.Find("CreditsButton").gameObject);
		Assert.Equal("CREDITS", GameStart.WaitFor(Panels + "CreditsDialog/Title", 10).GetComponent<UnityEngine.UI.Text>().text);
		GameStart.Click(GameObject.Find(Panels + "CreditsDialog/CloseButton"));
		try
		{
			Settings(0.3f, false);
			// The slider value goes to the BGM category volume, and turning the effects toggle off
			// mutes both SE and VOICE.
			Assert.Equal(0.3f, CriAtom.GetCategoryVolume("BGM"));
			Assert.True(CriAtomExCategory.IsMuted("SE") && CriAtomExCategory.IsMuted("VOICE"));
			Assert.False(CriAtomExCategory.IsMuted("BGM"));

			// The device of a new start knows nothing of them.
			CriAtom.SetCategoryVolume("BGM", 1f);
			CriAtomExCategory.Mute("SE", false);
			CriAtomExCategory.Mute("VOICE", false);
			next = new GameObject("AudioService").AddComponent<AudioService>();
			next.Initialize();
			Assert.Equal(0.3f, CriAtom.GetCategoryVolume("BGM"));
			Assert.True(CriAtomExCategory.IsMuted("SE") && CriAtomExCategory.IsMuted("VOICE"));
		}
		finally
		{
			// Restores full volume and effects for the shared game, and destroys the extra audio
			// service.
			Settings(1f, true);
			if (next != null) Object.Destroy(next.gameObject);
		}
	}
}
