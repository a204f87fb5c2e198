/*
 * Drives the main-menu account bar against the test server. Each test starts at home and opens a
 * screen through the bar, then checks the texts shown and the server's records after clicks. The
 * class fixture creates a second account once and logs this device's player back in. That second
 * account is the player the friends list suggests. Dialogs are read and dismissed through one
 * helper, so a test can match their text and go on with the menu clear.
 */
using System;
using System.Linq;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Managers;
using PlayFab.ClientModels;
using PlayFab.Internal;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalviDor.BattleCore;
using ZalviDor.Common;

/// <summary>
/// The screens the account bar reaches, each opened through the bar's own method, on the shared
/// start at the main menu.
/// </summary>
[Collection("Main menu")]
public class SocialTests : IClassFixture<SocialTests.OtherPlayer>
{
	const string Panels = MainMenuGame.Panels;
	const string Social = Panels + "pSocialPanel/";
	/// <summary>
	/// The cloned view names mean these rows exist only once the friends view has been spawned
	/// under the social panel.
	/// </summary>
	const string Friends = Social + "FriendsViewAnchor/FriendsView(Clone)/FriendsListPanelAnchor/FriendsListView(Clone)/GridTransform/";

	readonly AccountInfoController bar;
	readonly OtherPlayer rival;

	/// <summary>
	/// xUnit builds a new instance for every test, so each test returns home and looks up the bar
	/// again; the rival account is shared, built once for the class.
	/// </summary>
	public SocialTests(MainMenuGame game, OtherPlayer rival)
	{
		this.rival = rival;
		game.Home();
		bar = ViewManager.Instance.GetPanel("pAccountInfo").GetComponent<AccountInfoController>();
	}

	/// <summary>
	/// Another player's first start on the same server ("Rival"): an account with its starter
	/// fighter and its deck. The server then serves this device's player again, keeping the
	/// inventories it had read; the other account goes when these tests end.
	/// </summary>
	public sealed class OtherPlayer : IDisposable
	{
		/// <summary>
		/// Account id of the rival, used to check the friend list and to delete the account
		/// afterwards.
		/// </summary>
		public readonly string Id;

		public OtherPlayer()
		{
			// The current player and the inventories already read are kept here, so both can be
			// restored after the rival is made.
			var me = PlayFabServer.Me;
			var read = PlayFabServer.InventoriesRead.ToList();
			// Logs in as the new account, with true here against the false passed when logging
			// back in.
			PlayFabServer.Login("T", "rival", true, null);
			PlayFabServer.SetDisplayName("Rival");
			// The starter pack gives the rival its fighter, and the deck is made after it.
			CloudScript.Execute(new ExecuteCloudScriptRequest { FunctionName = "openStarterPack" });
			CloudScript.Execute(new ExecuteCloudScriptRequest { FunctionName = "createStarterDecks" });
			Id = PlayFabServer.Me.PlayFabId;
			PlayFabServer.Login("T", me.CustomId, false, null);
			// Adds back the inventories recorded as read before the switch.
			PlayFabServer.InventoriesRead.UnionWith(read);
		}

		public void Dispose()
		{
			// Removing the account from the server state and saving keeps it from carrying over
			// into later runs.
			PlayFabServer.State.Accounts.Remove(Id);
			PlayFabServer.Save();
		}
	}

	static Text Text(string path) { return GameStart.WaitFor(path, 10).GetComponent<Text>(); }

	/// <summary>
	/// Waits for a dialog, collects all its texts, then dismisses it and runs two frames so the
	/// dismissal has taken effect before the caller's next step.
	/// </summary>
	static string DialogShown()
	{
		Assert.True(GameStart.Until(() => ViewManager.Instance.GetActiveDialogs().Count > 0, 15));
		var dialog = ViewManager.Instance.GetActiveDialogs()[0];
		string texts = GameStart.Texts(dialog.gameObject);
		dialog.Dismiss();
		EngineHost.Frames(2);
		return texts;
	}

	static void Type(string path, string text)
	{
		// The text is set while the field is active and the field is then deactivated, like a user
		// ending an edit.
		var field = GameStart.WaitFor(path, 5).GetComponent<InputField>();
		field.ActivateInputField();
		field.text = text;
		field.DeactivateInputField();
	}

	[Fact]
	public void TheAccountViewShowsThePlayerRefusesAShortNameSavesANewOneAndCantLinkFacebook()
	{
		bar.UserAccountButtonPressed();
		string view = Social + "AccountViewAnchor/AccountView(Clone)/";
		Assert.Equal(UserAccountService.Instance.UserName.Value, Text(view + "UserNameText/Text").text);
		Assert.Equal("LvL: " + UserAccountService.Instance.Level.Value, Text(view + "AccountLevelText").text);
		Assert.Equal("Connect", Text(view + "FBButton/Label").text);

		// A two-letter name is refused with a dialog, and a six-letter one is saved locally and as
		// the server display name.
		Type(view + "UserNameText", "ab");
		Assert.StartsWith("INVALID NAME", DialogShown());
		Type(view + "UserNameText", "Kazumi");
		Assert.True(GameStart.Until(() => UserAccountService.Instance.UserName.Value == "Kazumi", 15));
		Assert.Equal("Kazumi", PlayFabServer.Me.DisplayName);

		// In the test environment the connect button only brings up a try-again dialog.
		GameStart.Click(GameStart.WaitFor(view + "FBButton", 5));
		Assert.Contains("Please try again later", DialogShown());
	}

	[Fact]
	public void TheSocialButtonOpensTheInboxAndTheTabsReachFriendsLeaderboardAndAccount()
	{
		bar.SocialButtonPressed();
		Assert.NotNull(GameStart.WaitFor(Social + "InboxViewAnchor/InboxView(Clone)", 5));
		// Each entry is "tab button:expected view path", split at the colon.
		foreach (var tab in new[] { "FriendsTab:FriendsViewAnchor/FriendsView(Clone)", "LeaderboardTab:LeaderboardViewAnchor/LeaderboardView(Clone)", "AccountTab:AccountViewAnchor/AccountView(Clone)" })
		{
			GameStart.Click(GameObject.Find(Social + "Tabs/" + tab.Split(':')[0]));
			Assert.NotNull(GameStart.WaitFor(Social + tab.Split(':')[1], 5));
		}
	}

	[Fact]
	public void AFriendSlotIsBoughtWithGemsAnotherPlayerIsAddedAndRemovedAndItsFighterCanFight()
	{
		bar.LoadFriends();
		var count = Text(Friends + "BuyFriendSlotRow(Clone)/FriendsSlotsCount");
		// A new player has no friend slots, a slot costs 50, and the rival is listed as a
		// suggested player.
		Assert.Equal("0", count.text);
		Assert.Equal("50", Text(Friends + "BuyFriendSlotRow(Clone)/BuyFriendSlotButton/FriendsSlotsCost").text);
		Assert.Equal("Rival", Text(Friends + "FriendRow(Clone)/FriendName").text);

		// No free slot yet.
		GameStart.Click(GameObject.Find(Friends + "FriendRow(Clone)/AddFriendButton"));
		Assert.StartsWith("No Available Slots", DialogShown());

		uint gems = UserAccountService.Instance.Wallet.HardCurrency;
		GameStart.Click(GameObject.Find(Friends + "BuyFriendSlotRow(Clone)/BuyFriendSlotButton"));
		Assert.True(GameStart.Until(() => GameObject.Find(Friends + "BuyFriendSlotRow(Clone)/FriendsSlotsCount")?.GetComponent<Text>().text == "1", 20));
		// The wallet must drop by exactly the 50 shown, e.g. 200 gems become 150.
		Assert.True(GameStart.Until(() => UserAccountService.Instance.Wallet.HardCurrency == gems - 50, 5));

		GameStart.Click(GameObject.Find(Friends + "FriendRow(Clone)/AddFriendButton"));
		Assert.NotNull(GameStart.WaitFor(Friends + "FriendRow(Clone)/RemoveFriendButton", 20));
		// The server's friend list holds exactly one entry, the rival's id.
		Assert.Equal(rival.Id, (string)Assert.Single(PlayFabServer.Me.Script["friends"]));

		// A fight fought with the friend's fighter is arbitrated; the friend keeps its fighter's health.
		FighterInfo borrowed = null;
		SocialService.Instance.GetFriends(list => borrowed = list.Single().fighter, e => Assert.Fail(e));
		Assert.True(GameStart.Until(() => borrowed != null, 5));
		var context = new BattleContext { Origin = (int)BattleContext.FightOrigin.None };
		context.Fighters.Add(new FighterContext { Fighter = borrowed });
		// The second fighter is a new fighter of the same definition, so the match has two sides.
		context.Fighters.Add(new FighterContext { Fighter = new FighterInfo(borrowed.FighterDefinition) });
		borrowed.FighterHPCurrent = 400;
		bool arbitrated = false;
		FightingService.Instance.PublishMatchResults(new BattleResults(context, new GamePlayLog()), () => arbitrated = true, e => Assert.Fail(e));
		Assert.True(GameStart.Until(() => arbitrated, 20));
		// The 400 hp set on the borrowed fighter is not written back: the rival's stored hp still
		// reads 1000.
		Assert.Equal(1000, (int)PlayFabServer.State.Accounts[rival.Id].Characters[0].Info["health"]["hp"]);

		bar.LoadFriends();
		GameStart.Click(GameStart.WaitFor(Friends + "FriendRow(Clone)/RemoveFriendButton", 5));
		Assert.True(GameStart.Until(() => !PlayFabServer.Me.Script["friends"].Any(), 20));
		// Removed, the player is suggested again.
		Assert.NotNull(GameStart.WaitFor(Friends + "FriendRow(Clone)/AddFriendButton", 20));

		// A dojo challenge's opponent is only suggested: it is no friend and takes no slot.
		SocialService.Instance.AddSuggestedFriend(rival.Id);
		Assert.True(GameStart.Until(() => PlayFabServer.Me.Script["suggestedFriends"] != null, 20));
		Assert.False(PlayFabServer.Me.Script["friends"].Any());
	}
}
