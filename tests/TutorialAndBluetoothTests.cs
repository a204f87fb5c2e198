using System;
using System.Collections.Generic;
using Bluetooth;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService.RemoteStorageAPI;
using Jalrivia.Shared.Managers;
using Newtonsoft.Json.Linq;
using PlayFab.Internal;
using UnityEngine;
using ZalviDor.Common;
using ZalviDor.ElbeTo;
using Xunit;

public class TutorialAndBluetoothTests
{
	const string Panels = "SystemStartup/UI/UICanvas/Panels/";
	const string Bluetooth = Panels + "pBluetoothPanel/";

	static string SavedTutorial()
	{
		string state = null;
		TutorialService.Instance.DeserializeTutorialState(s => state = s, e => { });
		Assert.True(GameStart.Until(() => state != null, 5));
		return state;
	}

	// The Bluetooth panel's bottom button (Search, Decide) once the page shows it.
	internal static void Decide()
	{
		GameStart.Click(GameStart.WaitFor(Bluetooth + "BluetoothBottomButton(Clone)/activeButton", 5));
	}

	[Fact]
	public void UnreadableSavedTutorialProgressIsClearedAndTheIntroShowsAgain()
	{
		GameBackend.GameBackendServer.Start(GameStart.BackendPort);
		try
		{
			string device = GameStart.NewDevice();
			GameStart.Boot(device);
			GameStart.Click(GameStart.WaitFor(Panels + "pTermsOfServicePanel/AcceptButton", 5));
			Assert.NotNull(GameStart.WaitFor(Panels + "Intro", 60));
			bool saved = false;
			ServiceLocator.Get<IRemoteStorage>().SetUserData("Tutorial", "not json", () => saved = true, e => { }, null);
			Assert.True(GameStart.Until(() => saved, 5));

			GameStart.Boot(device);
			Assert.NotNull(GameStart.WaitFor(Panels + "Intro", 60));
			Assert.Equal("", SavedTutorial());
		}
		finally
		{
			GameBackend.GameBackendServer.Stop();
		}
	}

	// The rival is the game on another device whose player picked Brann (id 2, life 800).
	[Fact]
	public void TwoBluetoothEndsFindEachOtherExchangeTheirFightersAndTheFightStarts()
	{
		BluetoothRadio.Reset();
		var rival = BluetoothRadio.AddDevice("Rival_R1");
		rival.Play(2, 800, 2);
		GameBackend.GameBackendServer.Start(GameStart.BackendPort);
		try
		{
			GameStart.FirstStart(GameStart.NewDevice());
			string named = null;
			UserAccountService.Instance.AccountNameChanged("Kazumi", n => UserAccountService.Instance.UserName.Value = named = n, e => Assert.Fail(e));
			Assert.True(GameStart.Until(() => named != null, 10));
			GameStart.Click(GameStart.WaitFor(Panels + "pNavigation/MapButton", 10));
			GameStart.Click(GameStart.WaitFor(Panels + "pMap/BluetoothButton", 5));

			Decide();
			var device = GameStart.WaitFor(Bluetooth + "Pages/DeviceListPage(Clone)/Content/DeviceButton(Clone)", 5);
			Assert.Equal("Rival_R1", device.GetComponent<BluetoothDeviceButton>().deviceName.text);
			Assert.Equal(new[] { BluetoothRadio.Local }, rival.Found);
			// The phone advertises its player's name and account id.
			Assert.Equal("Kazumi_" + PlayFabServer.Me.PlayFabId, BluetoothRadio.Local.Name);
			GameStart.Click(device);
			Decide();

			GameStart.Click(GameStart.WaitFor(Bluetooth + "Pages/CharaSelectPage(Clone)/FighterGrid/Fighters/CharacterGrid_Aiko_1/SelectItemButton", 5));
			Decide();
			Assert.NotNull(GameStart.WaitFor(Bluetooth + "Pages/WazaSelectPage(Clone)", 20));
			Decide();

			Assert.NotNull(GameStart.WaitFor(Panels + "pBattleUI/Battle(Clone)", 20));
			Assert.Equal("1,1000,2", rival.Receive());
			var opponent = BattleCoreMain.instance.getPlayerInterface(1);
			Assert.Equal(2, opponent.getCharacterID());
			Assert.Equal(800f, opponent.getLifeMax());
			Assert.NotNull(GameObject.Find("Char_2(Clone)"));
		}
		finally
		{
			GameBackend.GameBackendServer.Stop();
			BluetoothRadio.Reset();
		}
	}

	// The peer invites the phone once it searches: declined, the panel is back on its top page;
	// searched again and accepted, the link comes up, and the fight deals the deck picked on the
	// deck page (the first of the fighter's two, not the active one) against the peer's fighter.
	[Fact]
	public void AnInvitationFromThePeerIsDeclinedThenAcceptedIntoAFightThatDealsTheDeckPicked()
	{
		BluetoothRadio.Reset();
		BluetoothRadio.AddDevice("Rival_R1").Play(2, 800, 2, true);
		GameBackend.GameBackendServer.Start(GameStart.BackendPort);
		try
		{
			GameStart.FirstStart(GameStart.NewDevice());
			GameStart.Click(GameStart.WaitFor(Panels + "pNavigation/MapButton", 10));
			var decks = (JArray)PlayFabServer.Me.Script["decks"];
			var second = (JObject)decks[0].DeepClone();
			second["id"] = 2;
			second["name"] = "Second";
			second["guid"] = "second-deck";
			// The active deck, shown first, holds one card fewer than the deck picked.
			((JArray)second["cards"]).RemoveAt(0);
			decks[0]["active"] = false;
			decks.Add(second);
			GameStart.Click(GameStart.WaitFor(Panels + "pMap/BluetoothButton", 5));

			Decide();
			Assert.Contains("Invite to Fight from Rival_R1", GameStart.Texts(GameStart.WaitFor(Panels + "pGenericDialog", 5)));
			GameStart.Click(GameObject.Find(Panels + "pGenericDialog/No"));
			Assert.True(GameStart.Until(() => GameObject.Find(Panels + "pGenericDialog") == null && GameObject.Find(Bluetooth + "Pages/TopPage(Clone)") != null, 5));
			Assert.False(BluetoothRadio.Local.IsConnected);

			Decide();
			GameStart.Click(GameStart.WaitFor(Panels + "pGenericDialog/Yes", 5));
			GameStart.Click(GameStart.WaitFor(Bluetooth + "Pages/CharaSelectPage(Clone)/FighterGrid/Fighters/CharacterGrid_Aiko_1/SelectItemButton", 5));
			Decide();
			var page = GameStart.WaitFor(Bluetooth + "Pages/WazaSelectPage(Clone)", 20);
			Assert.True(GameStart.Until(() => page.GetComponent<BluetoothWazaSelectView>().mainDeckTextUI.text == "Second", 10));
			GameStart.Click(page.transform.Find("DeckPanels/Deck1").gameObject);
			Assert.Equal(((JArray)decks[0]["cards"]).Count, page.transform.Find("DeckCards").GetComponentsInChildren<CardView>().Length);
			Decide();
			// The prefighter page's rival panel names the peer's fighter, not the player's.
			Assert.True(GameStart.Until(() => GameObject.Find(Bluetooth + "Pages/PrefighterPage(Clone)/Enemy/charaNameUI")?.GetComponent<UnityEngine.UI.Text>().text == "Brann", 20));

			Assert.NotNull(GameStart.WaitFor(Panels + "pBattleUI/Battle(Clone)", 20));
			var dealt = BindingService.Instance.Context.Fighters[0];
			Assert.Equal("Deck 1", dealt.Deck.DeckName);
			// fight_begin names the deck dealt, not the fighter's active one.
			Assert.Equal(dealt.Deck.Guid, Jalrivia.GameSystem.Analytics.ClydeEventBuilder.FightBeginEvent.deck_uuid);
			Assert.NotEqual(dealt.Fighter.ActiveDeck.Guid, dealt.Deck.Guid);
			Assert.Equal(2, BattleCoreMain.instance.getPlayerInterface(1).getCharacterID());
		}
		finally
		{
			GameBackend.GameBackendServer.Stop();
			BluetoothRadio.Reset();
		}
	}
}

[Collection("Main menu")]
public class BluetoothFightTests
{
	const string Panels = MainMenuGame.Panels, Bluetooth = Panels + "pBluetoothPanel/";

	public BluetoothFightTests(MainMenuGame game)
	{
		game.Home();
	}

	// A fight's rounds run out while the context's time scale speeds up the engine; the match's end
	// asks for a rematch.
	static GameObject FightToTheRematchQuestion()
	{
		Assert.NotNull(GameStart.WaitFor(Panels + "pBattleUI/Battle(Clone)", 20));
		BindingService.Instance.Context.InGameTimeScale = 10;
		return GameStart.WaitFor(Panels + "BluetoothRematchDialog", 30);
	}

	[Fact]
	public void ABluetoothFightShowsItsResultKeepsItFromTheBackendAndGoesOnToARematchAndAnEnd()
	{
		BluetoothRadio.Reset();
		BluetoothRadio.AddDevice("Rival_R1").Play(2, 800, 2);
		var errors = new List<Exception>();
		Action<Exception> onError = errors.Add;
		EngineHost.OnException += onError;
		try
		{
			GameStart.Click(GameStart.WaitFor(Panels + "pNavigation/MapButton", 10));
			GameStart.Click(GameStart.WaitFor(Panels + "pMap/BluetoothButton", 5));
			TutorialAndBluetoothTests.Decide();
			GameStart.Click(GameStart.WaitFor(Bluetooth + "Pages/DeviceListPage(Clone)/Content/DeviceButton(Clone)", 5));
			TutorialAndBluetoothTests.Decide();
			GameStart.Click(GameStart.WaitFor(Bluetooth + "Pages/CharaSelectPage(Clone)/FighterGrid/Fighters/CharacterGrid_Aiko_1/SelectItemButton", 5));
			TutorialAndBluetoothTests.Decide();
			Assert.NotNull(GameStart.WaitFor(Bluetooth + "Pages/WazaSelectPage(Clone)", 20));
			TutorialAndBluetoothTests.Decide();

			// Each round's result reaches the results view, naming the rival, and stays off the
			// backend; the fight's screen shows the match's result under the rematch question.
			var rematch = FightToTheRematchQuestion();
			Assert.NotNull(rematch);
			Assert.False(BindingService.Instance.Context.PublishResultsToBackend);
			var results = ViewManager.Instance.GetPanel("pMatchResults").GetComponent<MatchResultsView>();
			Assert.Equal("RIVAL", results.OpponentWidget.Name.text);
			Assert.NotNull(GameObject.Find(Panels + "pBattleUI/DrawPrefab(Clone)"));

			// A rematch: the rival answers it, the battle screen goes and the next fight loads on
			// the Bluetooth panel's prefighter page.
			GameStart.Click(GameObject.Find(Panels + "BluetoothRematchDialog/RematchButton"));
			Assert.NotNull(GameStart.WaitFor(Bluetooth + "Pages/PrefighterPage(Clone)", 10));
			Assert.False(ViewManager.Instance.IsPanelVisible("pBattleUI"));

			// The end: the link drops and the map shows, without the battle screen.
			GameStart.Click(FightToTheRematchQuestion().transform.Find("EndButton").gameObject);
			GameStart.Click(GameStart.WaitFor(Panels + "BluetoothEndDialog/OkButton", 5));
			Assert.True(GameStart.Until(() => ViewManager.Instance.IsPanelVisible("pMap"), 10));
			Assert.False(ViewManager.Instance.IsPanelVisible("pBattleUI"));
			Assert.False(BluetoothRadio.Local.IsConnected);
			Assert.True(GameStart.Until(() => results.Model.Results == BindingService.Instance.Results, 5));
			Assert.Empty(errors);
		}
		finally
		{
			EngineHost.OnException -= onError;
			BluetoothRadio.Reset();
			// The next fight of the shared game waits for its own results.
			BindingService.Instance.Results = null;
		}
	}
}
