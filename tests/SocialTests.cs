using System;
using System.Linq;
using GameBackend;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Storage;
using PlayFab.ClientModels;
using PlayFab.Internal;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalviDor.BattleCore;
using ZalviDor.Common;

/// <summary>
/// The screens the account bar reaches, each opened through the bar's own method, on one start of
/// the game; another player ("Rival") has an account on the same server.
/// </summary>
public class SocialTests : IClassFixture<SocialTests.Started>
{
	const string Panels = "SystemStartup/UI/UICanvas/Panels/";
	const string Social = Panels + "pSocialPanel/";
	const string Friends = Social + "FriendsViewAnchor/FriendsView(Clone)/FriendsListPanelAnchor/FriendsListView(Clone)/GridTransform/";

	public class Started : IDisposable
	{
		public Started()
		{
			GameBackendServer.Start(GameStart.BackendPort);
			string device = GameStart.NewDevice(), server = device + "-server";
			// The other player's device has started the game once: an account with its starter fighter.
			EngineHost.Reset();
			EngineHost.PersistentDataPath = GameStart.NewDevice();
			PlayFabServer.DataPath = server;
			PlayFabServer.Login("T", "rival", true, null);
			PlayFabServer.SetDisplayName("Rival");
			CloudScript.Execute(new ExecuteCloudScriptRequest { FunctionName = "openStarterPack" });

			GameStart.Boot(device, server);
			GameStart.Click(GameStart.WaitFor(Panels + "pTermsOfServicePanel/AcceptButton", 5));
			GameStart.Click(GameStart.WaitFor(Panels + "Intro", 60));
			Assert.NotNull(GameStart.WaitFor(Panels + "pMainMenu/LiveEventCarousel/Events/LiveEventCarouselItem(Clone)", 15));
		}

		public void Dispose() { GameBackendServer.Stop(); }
	}

	static AccountInfoController Bar()
	{
		var bar = ViewManager.Instance.GetPanel("pAccountInfo").GetComponent<AccountInfoController>();
		bar.GoHome();
		return bar;
	}

	static Text Text(string path) { return GameStart.WaitFor(path, 10).GetComponent<Text>(); }

	static string DialogShown()
	{
		string texts = null;
		Assert.True(EngineHost.RunUntil(() => ViewManager.Instance.GetActiveDialogs().Count > 0, 15 * 60));
		var dialog = ViewManager.Instance.GetActiveDialogs()[0];
		texts = GameStart.Texts(dialog.gameObject);
		dialog.Dismiss();
		EngineHost.Frames(2);
		return texts;
	}

	static void Type(string path, string text)
	{
		var field = GameStart.WaitFor(path, 5).GetComponent<InputField>();
		field.ActivateInputField();
		field.text = text;
		field.DeactivateInputField();
	}

	[Fact]
	public void TheAccountViewShowsThePlayerRefusesAShortNameSavesANewOneAndCantLinkFacebook()
	{
		Bar().UserAccountButtonPressed();
		string view = Social + "AccountViewAnchor/AccountView(Clone)/";
		Assert.Equal(UserAccountService.Instance.UserName.Value, Text(view + "UserNameText/Text").text);
		Assert.Equal("LvL: " + UserAccountService.Instance.Level.Value, Text(view + "AccountLevelText").text);
		Assert.Equal("Connect", Text(view + "FBButton/Label").text);

		Type(view + "UserNameText", "ab");
		Assert.StartsWith("INVALID NAME", DialogShown());
		Type(view + "UserNameText", "Kazumi");
		Assert.True(EngineHost.RunUntil(() => UserAccountService.Instance.UserName.Value == "Kazumi", 15 * 60));
		Assert.Equal("Kazumi", PlayFabServer.Me.DisplayName);

		GameStart.Click(GameStart.WaitFor(view + "FBButton", 5));
		Assert.Contains("Please try again later", DialogShown());
	}

	[Fact]
	public void SettingsShowTheVersionKeepTheVolumesAndOpenTheCredits()
	{
		Bar().LoadSettings();
		string view = Panels + "pSettingsPanel/SettingsSubView/";
		Assert.Equal(ElbeToApplicationInfoService.Instance.GetAppVersion(), Text(view + "VersionText").text);
		GameObject.Find(view + "MusicSlider").GetComponent<Slider>().value = 0.3f;
		GameObject.Find(view + "SFXSlider").GetComponent<Slider>().value = 0.6f;
		// What a restart reads back from the device's storage.
		Assert.Equal(0.3f, new PersistentValue<float>("SETTINGS.MUSICVOLUME", 1f).Value);
		Assert.Equal(0.6f, new PersistentValue<float>("SETTINGS.SFXVOLUME", 1f).Value);

		GameStart.Click(GameObject.Find(view + "CreditsButton"));
		Assert.Equal("CREDITS", Text(Panels + "CreditsDialog/Title").text);
		GameStart.Click(GameObject.Find(Panels + "CreditsDialog/CloseButton"));
	}

	[Fact]
	public void TheSocialButtonOpensTheInboxAndTheTabsReachFriendsLeaderboardAndAccount()
	{
		Bar().SocialButtonPressed();
		Assert.NotNull(GameStart.WaitFor(Social + "InboxViewAnchor/InboxView(Clone)", 5));
		foreach (var tab in new[] { "FriendsTab:FriendsViewAnchor/FriendsView(Clone)", "LeaderboardTab:LeaderboardViewAnchor/LeaderboardView(Clone)", "AccountTab:AccountViewAnchor/AccountView(Clone)" })
		{
			GameStart.Click(GameObject.Find(Social + "Tabs/" + tab.Split(':')[0]));
			Assert.NotNull(GameStart.WaitFor(Social + tab.Split(':')[1], 5));
		}
	}

	[Fact]
	public void TheLeaderboardShowsThePlayersOwnRow()
	{
		Bar().LeaderboardButtonPressed();
		var name = Text(Social + "LeaderboardViewAnchor/LeaderboardView(Clone)/PlayerNameText");
		Assert.True(EngineHost.RunUntil(() => name.text == UserAccountService.Instance.UserName.Value, 15 * 60));
	}

	[Fact]
	public void TheAchievementButtonOpensTheAchievements()
	{
		Bar().LoadAchievements();
		Assert.NotNull(GameStart.WaitFor(Panels + "pAchievementPanel/ItemGrid/GridTransform/AchievementTitle(Clone)", 10));
	}

	[Fact]
	public void AFriendSlotIsBoughtWithGemsAnotherPlayerIsAddedAndRemovedAndItsFighterCanBeBorrowed()
	{
		Bar().LoadFriends();
		var count = Text(Friends + "BuyFriendSlotRow(Clone)/FriendsSlotsCount");
		Assert.Equal("0", count.text);
		Assert.Equal("50", Text(Friends + "BuyFriendSlotRow(Clone)/BuyFriendSlotButton/FriendsSlotsCost").text);
		Assert.Equal("Rival", Text(Friends + "FriendRow(Clone)/FriendName").text);

		// No free slot yet.
		GameStart.Click(GameObject.Find(Friends + "FriendRow(Clone)/AddFriendButton"));
		Assert.StartsWith("No Available Slots", DialogShown());

		uint gems = UserAccountService.Instance.Wallet.HardCurrency;
		GameStart.Click(GameObject.Find(Friends + "BuyFriendSlotRow(Clone)/BuyFriendSlotButton"));
		Assert.True(EngineHost.RunUntil(() => GameObject.Find(Friends + "BuyFriendSlotRow(Clone)/FriendsSlotsCount")?.GetComponent<Text>().text == "1", 20 * 60));
		Assert.True(EngineHost.RunUntil(() => UserAccountService.Instance.Wallet.HardCurrency == gems - 50, 5 * 60));

		GameStart.Click(GameObject.Find(Friends + "FriendRow(Clone)/AddFriendButton"));
		Assert.NotNull(GameStart.WaitFor(Friends + "FriendRow(Clone)/RemoveFriendButton", 20));
		var friend = PlayFabServer.State.Accounts.Values.Single(a => a.DisplayName == "Rival");
		Assert.Contains(friend.PlayFabId, PlayFabServer.Me.Script["friends"].Select(f => (string)f));

		// A fight fought with the friend's fighter is arbitrated; the friend keeps its fighter's health.
		FighterInfo borrowed = null;
		SocialService.Instance.GetFriends(list => borrowed = list.Single().fighter, e => Assert.Fail(e));
		Assert.True(EngineHost.RunUntil(() => borrowed != null, 5 * 60));
		var context = new BattleContext { Origin = (int)BattleContext.FightOrigin.None };
		context.Fighters.Add(new FighterContext { Fighter = borrowed });
		context.Fighters.Add(new FighterContext { Fighter = new FighterInfo(borrowed.FighterDefinition) });
		borrowed.FighterHPCurrent = 400;
		bool arbitrated = false;
		FightingService.Instance.PublishMatchResults(new BattleResults(context, new GamePlayLog()), () => arbitrated = true, e => Assert.Fail(e));
		Assert.True(EngineHost.RunUntil(() => arbitrated, 20 * 60));
		Assert.Equal(1000, (int)friend.Characters[0].Info["health"]["hp"]);

		Bar().LoadFriends();
		GameStart.Click(GameStart.WaitFor(Friends + "FriendRow(Clone)/RemoveFriendButton", 5));
		Assert.True(EngineHost.RunUntil(() => !PlayFabServer.Me.Script["friends"].Any(), 20 * 60));

		// A second slot takes the last 50 gems; a third is refused.
		GameStart.Click(GameStart.WaitFor(Friends + "BuyFriendSlotRow(Clone)/BuyFriendSlotButton", 5));
		Assert.True(EngineHost.RunUntil(() => UserAccountService.Instance.Wallet.HardCurrency == gems - 100, 20 * 60));
		GameStart.Click(GameStart.WaitFor(Friends + "BuyFriendSlotRow(Clone)/BuyFriendSlotButton", 5));
		Assert.StartsWith("Not Enough Currency", DialogShown());
	}
}
