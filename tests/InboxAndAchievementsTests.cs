/*
 * Runs the client's backend calls against a local GameBackendServer. Achievement progress is fed
 * by arbitrated fight results, and a claim persists across a server restart. An inbox level-up
 * message is driven through the UI, along with the inbox badge and leaderboards shared by several
 * devices. Device points the client's data and the server's records at folders and logs in. Fight
 * hands a fight result straight to the arbitration cloud script without playing the fight. Request
 * and Refused wait for a request's success or failure. Every test stops the server in finally,
 * because each one starts it on the same GameStart.BackendPort.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameBackend;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.Achievement;
using Jalrivia.GameSystem.Arbitration;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.PlayerAPI;
using Jalrivia.Shared.Managers;
using UnityEngine;
using Xunit;
using ZalviDor.Common;

public class InboxAndAchievementsTests
{
	// A device of the server folder: the game's backend services as BackendTests starts them, its
	// custom backend logged in with the session ticket as the boot does.
	static BeService Device(string device, string server)
	{
		// The first path holds the client's persistent data and the second holds the server's
		// records. Devices that share a server path share one set of accounts.
		EngineHost.PersistentDataPath = device;
		PlayFab.Internal.PlayFabServer.DataPath = server;
		BackendTests.Start();
		return BackendTests.LogInToCustomBackend();
	}

	static string Fighter()
	{
		// Returns the instance id of the first fighter item in the logged-in player's inventory.
		// Indexing with [0] throws if the inventory has no fighter item.
		return BackendTests.PlayerInventory().FindByType<FighterInventoryItem>()[0].InstanceId;
	}

	// A fight's result as FightingService hands it to the backend: with Aiko (fighter 1), a story
	// node's, or a dojo challenge's of the defender's dojo.
	static void Fight(BattleResults.ResultType result, string fighterInstanceId, string defender = null, int node = 1)
	{
		// The health values are fixed: the player falls from 1000 to 600 against an opponent with
		// 1000, and maxCombo is 3.
		var info = new FightingService.ArbitrateInfo
		{
			matchResult = (int)result, origin = defender == null ? BattleContext.ContextOrigin.Story : BattleContext.ContextOrigin.Dojo, fighterInstanceId = fighterInstanceId,
			health = new FightingService.ArbitrateInfo.HealthArbitrateInfo { playerFighterId = 1, playerInitialHP = 1000, playerCurrentHp = 600, opponentFighterId = 2, opponentInitialHp = 1000 },
			achievements = new FightingService.ArbitrateInfo.AchievementsArbitrateInfo { maxCombo = 3 },
		};
		// Without a defender the result counts as story node node of chapter 1. Otherwise the
		// challenge names the defender's user id.
		if (defender == null) info.story = new FightingService.ArbitrateInfo.StoryArbitrateInfo { chapterId = 1, nodeId = node };
		else info.challenge = new FightingService.ArbitrateInfo.ChallengeArbitrateInfo { challengeId = defender };
		// The cloud script's reply is ignored, and the effects are read through later requests.
		BackendTests.CloudScript<object>("arbitrateRoundNoPost", new { arbitrateInfo = info });
	}

	static T Request<T>(BeService be, BeMethod method, string path, object data = null) where T : class
	{
		// Await blocks until done receives the response content. Any error response fails the test
		// with the path and its response code.
		return BackendTests.Await<T>(done => be.TypedRequest<T>(method, path, null, data, r => done(r.Content.Response), r => Assert.Fail(path + ": " + r.ResponseCode)));
	}

	static BeResponse Refused(BeService be, string path, object data)
	{
		// A successful answer fails the test. The failure response is captured, with a limit of 10
		// to wait for it.
		BeResponse refused = null;
		be.TypedRequest<object>(BeMethod.POST, path, null, data, r => Assert.Fail(path + " answered"), r => refused = r);
		Assert.True(GameStart.Until(() => refused != null, 10));
		return refused;
	}

	[Fact]
	public void WinsWithAikoAdvanceHerAchievementAsSideDataAndItsClaimGrantsTheKeyOnceAcrossAServerRestart()
	{
		// The server's folder is named after the device, so a restarted server finds the same
		// records.
		string device = GameStart.NewDevice();
		GameBackendServer.Start(GameStart.BackendPort);
		var progress = new List<string>();
		// Side data may carry no AchievementsUpdate, which is treated as an empty list. Each entry
		// is recorded as "id progress status".
		Action<AuxiliarResponseData> onSideData = data => progress.AddRange((data.AchievementsUpdate ?? new List<BeAchievementsResponse.BeAchievementResponse>()).Select(a => a.MetadataId + " " + a.Progress + " " + a.Status));
		try
		{
			var be = Device(device, device + "-server");
			string aiko = Fighter();
			// The listener is added only after login, so only the fights' side data is recorded.
			Messenger.AddListener(AugmentedResponseService.AugmentedResponseMessage, onSideData);
			// A loss counts for nothing; the chapter's achievement waits for the chapter's end.
			Fight(BattleResults.ResultType.Loss, aiko);
			// The loss before these wins produced no entry at all.
			Fight(BattleResults.ResultType.Win, aiko);
			Fight(BattleResults.ResultType.Win, aiko);
			// After two wins the achievement is still in progress, so a claim is refused with 400.
			Assert.Equal(400, Refused(be, "/client/achievements/claim", new Dictionary<string, string> { { "metadata_id", "ACH_WIN_AIKO" } }).ResponseCode);
			// The third win completes the achievement and moves it to Unclaimed.
			Fight(BattleResults.ResultType.Win, aiko);
			Messenger.RemoveListener(AugmentedResponseService.AugmentedResponseMessage, onSideData);
			Assert.Equal(new[] { "ACH_WIN_AIKO 1 InProgress", "ACH_WIN_AIKO 2 InProgress", "ACH_WIN_AIKO 3 Unclaimed" }, progress);

			// The account has exactly one achievement, and it is still unclaimed.
			var listed = Assert.Single(Request<BeAchievementsResponse>(be, BeMethod.GET, "/client/achievements/list").Achievements);
			Assert.Equal(AchievementStatus.Unclaimed, listed.Status);
			var claim = Request<BeAchievementClaimResponse>(be, BeMethod.POST, "/client/achievements/claim", new Dictionary<string, string> { { "metadata_id", "ACH_WIN_AIKO" } });
			// The claim grants exactly one item, KEY-1, and that instance is now in the player's
			// inventory.
			var key = Assert.Single(BeAchievementClaimResponse.ExtractGrantResponse(claim.PostPurchaseResult));
			Assert.Equal("KEY-1", key.ItemId);
			Assert.True(BackendTests.PlayerInventory().HasInstance(key.ItemInstanceId));

			// The records outlive the server: restarted, it answers them and refuses a second claim.
			GameBackendServer.Stop();
			// After the restart the device logs in again against the same server folder.
			GameBackendServer.Start(GameStart.BackendPort);
			be = Device(device, device + "-server");
			// The status read back after the restart is Claimed, and a second claim is refused
			// with 400.
			Assert.Equal(AchievementStatus.Claimed, Assert.Single(Request<BeAchievementsResponse>(be, BeMethod.GET, "/client/achievements/list").Achievements).Status);
			Assert.Equal(400, Refused(be, "/client/achievements/claim", new Dictionary<string, string> { { "metadata_id", "ACH_WIN_AIKO" } }).ResponseCode);
		}
		finally
		{
			// Removing the listener again here covers the case where an assertion failed before
			// the earlier removal.
			Messenger.RemoveListener(AugmentedResponseService.AugmentedResponseMessage, onSideData);
			GameBackendServer.Stop();
		}
	}

	[Fact]
	public void ALevelUpMessageOpensWithItsFighterFragmentPagesWithTheWelcomeOneAndIsClaimedThenDeleted()
	{
		// Message is the path of the opened inbox message. Its child buttons are found below it.
		const string Panels = MainMenuGame.Panels, Message = Panels + "pSocialPanel/InboxViewAnchor/InboxView(Clone)/InboxMessage(Clone)/";
		GameBackendServer.Start(GameStart.BackendPort);
		try
		{
			// A first start on a new device begins at level 1 with only the welcome message.
			GameStart.FirstStart(GameStart.NewDevice());
			Assert.NotNull(GameStart.WaitFor(Panels + "pMainMenu/StoreButton", 15));
			Assert.Equal(1, UserAccountService.Instance.Level.Value);
			// The account panel is opened before the fight, so the test can check that it updates
			// in place.
			GameStart.Click(GameObject.Find(Panels + "pAccountInfo/UserAccountButton"));
			var account = GameStart.WaitFor(Panels + "pSocialPanel/AccountViewAnchor/AccountView(Clone)", 5);
			// A story win worth 160 XP (the title data's node 502) reaches level 2: its answer brings the level's message.
			Fight(BattleResults.ResultType.Win, Fighter(), null, 502);
			// The fight's answer adds the level-up message, making two in the inbox.
			Assert.True(GameStart.Until(() => InboxService.Instance.InboxList.Count == 2, 5));
			// The account, read again as after a fight's results, is at that level.
			bool updated = false;
			// UpdateAccount reads the account again, and the level only shows as 2 once it has
			// finished.
			UserAccountService.Instance.UpdateAccount(() => updated = true, e => Assert.Fail(e));
			Assert.True(GameStart.Until(() => updated, 10));
			Assert.Equal(2, UserAccountService.Instance.Level.Value);
			// The account panel opened before the fight shows the new level and its bounds.
			Assert.Equal("LvL: 2|160XP|Next LvL: 300", string.Join("|", new[] { "AccountLevelText", "UserXP", "UserNextXP" }.Select(t => GameStart.Texts(account.transform.Find(t).gameObject))));
			// Going home and then to Social opens the inbox list.
			GameStart.Click(GameObject.Find(Panels + "pAccountInfo/HomeButton"));
			GameStart.Click(GameObject.Find(Panels + "pAccountInfo/SocialButton"));
			var list = GameStart.WaitFor(Panels + "pSocialPanel/InboxViewAnchor/InboxView(Clone)/InboxListPanelAnchor/InboxList(Clone)/GridTransform", 5).transform;
			// The list needs time to build, so the test waits for both elements.
			Assert.True(GameStart.Until(() => list.childCount == 2, 5));
			// Child 1 is the newer level-up message, and child 0 is the welcome message.
			GameStart.Click(list.GetChild(1).Find("OpenMailButton").gameObject);
			// Texts joins a message's texts with "|": title, body, page "2 / 2" and reward count.
			string levelUp = "Level up|You reached a new level. Here is your reward.|2 / 2|x1";
			Assert.True(GameStart.Until(() => GameStart.Texts(GameObject.Find(Message)) == levelUp, 5));
			// The fragment reward shows fighter 1's portrait sprite.
			Assert.Equal("portrait_s_1", GameObject.Find(Message + "RewardAreaContainer/Rewards/FragmentInboxReward(Clone)/AssetImage").GetComponent<UnityEngine.UI.Image>().sprite.name);
			// Previous moves to page 1, the welcome message, and Next moves back to the level-up
			// message.
			GameStart.Click(GameObject.Find(Message + "PreviousBtn"));
			Assert.True(GameStart.Until(() => GameStart.Texts(GameObject.Find(Message)) == "Welcome|Welcome, fighter! Here is a gift to start.|1 / 2|x100", 5));
			GameStart.Click(GameObject.Find(Message + "NextBtn"));
			Assert.True(GameStart.Until(() => GameStart.Texts(GameObject.Find(Message)) == levelUp, 5));

			// Claimed, the fragment shows on the reward panel; the message comes back read, and only then may go.
			GameStart.Click(GameObject.Find(Message + "RewardAreaContainer/ClaimBtn"));
			// The reward panel and the message's read flag are awaited together.
			Assert.True(GameStart.Until(() => ViewManager.Instance.IsPanelVisible("pRewardInfoPanel") && InboxService.Instance.InboxList[1].IsRead, 15));
			// CompleteOpening ends the reward panel's flow, after which the message shows again
			// with its Delete button.
			ViewManager.Instance.GetPanel("pRewardInfoPanel").GetComponent<PackOpeningController>().CompleteOpening();
			GameStart.Click(GameStart.WaitFor(Message + "DeleteBtn", 5));
			// After deletion the message view is gone and one list element is left.
			Assert.True(GameStart.Until(() => GameObject.Find(Message) == null && list.childCount == 1, 5));
			// The server keeps the welcome message alone (once the rate limiter lets the update through).
			Assert.True(GameStart.Until(() => BackendTests.CloudScript<Dictionary<string, InboxMessageData>>("getInboxMsgs").Values.Select(m => m.MetadataId).SequenceEqual(new[] { "MSG_WELCOME" }), 30));
		}
		finally { GameBackendServer.Stop(); }
	}

	[Fact]
	public void TheInboxBadgeCountsTheWelcomeMessageAtAFirstStartAndHidesOnceItIsRead()
	{
		const string Panels = MainMenuGame.Panels, Inbox = Panels + "pSocialPanel/InboxViewAnchor/InboxView(Clone)/";
		GameBackendServer.Start(GameStart.BackendPort);
		try
		{
			GameStart.FirstStart(GameStart.NewDevice());
			// The breadcrumb badge sits under the Social button, and at a first start it counts
			// the one welcome message.
			var badge = GameStart.WaitFor(Panels + "pAccountInfo/SocialButton/Breadcrumb(Clone)", 15);
			Assert.Equal("1", GameStart.Texts(badge));
			// Read as the player reads it: opened, its gift claimed.
			GameStart.Click(GameObject.Find(Panels + "pAccountInfo/SocialButton"));
			// Opening the message and claiming its gift is the path that marks it read.
			GameStart.Click(GameStart.WaitFor(Inbox + "InboxListPanelAnchor/InboxList(Clone)/GridTransform/InboxListElement(Clone)/OpenMailButton", 5));
			GameStart.Click(GameStart.WaitFor(Inbox + "InboxMessage(Clone)/RewardAreaContainer/ClaimBtn", 5));
			// Once the message is read, the badge is deactivated rather than showing zero.
			Assert.True(GameStart.Until(() => !badge.activeSelf, 15));
		}
		finally { GameBackendServer.Stop(); }
	}

	static List<LeaderboardPlayer> Leaderboard(BeService be, string scope, string statistic, int count = 100)
	{
		// The request asks for count rows from position 0 of one statistic, and the scope forms
		// the end of the path.
		var data = new Dictionary<string, object> { { "statistic_name", statistic }, { "max_results_count", count }, { "start_position", 0 } };
		return Request<LeaderboardResponse>(be, BeMethod.POST, "/client/leaderboards/" + scope, data).LeaderboardValue;
	}

	static string Rows(List<LeaderboardPlayer> board)
	{
		// Each row reads "position name stat bestFighter", and rows are joined with ", ".
		// Positions count from 0.
		return string.Join(", ", board.Select(p => p.PositionValue + " " + p.DisplayNameValue + " " + p.StatValue + " " + p.BestFighterValue));
	}

	static void Name(string name)
	{
		// IPlayer from ServiceLocator acts on the most recently logged-in device's account, so
		// each name goes to the account just created.
		BackendTests.Await<string>(done => ServiceLocator.Get<IPlayer>().SetUserName(name, done, e => Assert.Fail(e.ErrorMessage), BackendTests.NoRetry));
	}

	[Fact]
	public void TheLeaderboardRanksTheAccountsOfEveryDeviceByTheDojoStatisticAskedForWithNamesAndBestFighters()
	{
		// Both devices use this one server folder, so both accounts appear on one board.
		string server = GameStart.NewDevice() + "-server";
		GameBackendServer.Start(GameStart.BackendPort);
		try
		{
			Device(GameStart.NewDevice(), server);
			Name("Bravo");
			// The first account's user id is kept to name it as the defender.
			string bravo = ServiceLocator.Get<IPlayer>().UserId;
			// The second device's service is used for every query, and its account is the
			// attacker.
			var be = Device(GameStart.NewDevice(), server);
			Name("Alpha");
			string aiko = Fighter();
			// Alpha attacks Bravo's dojo: two wins for Alpha's attack, one loss for Bravo's defence.
			Fight(BattleResults.ResultType.Win, aiko, bravo);
			Fight(BattleResults.ResultType.Win, aiko, bravo);
			// The attacker's loss counts as a defending victory for the defender.
			Fight(BattleResults.ResultType.Loss, aiko, bravo);

			// Both accounts have rows even at 0, ordered by the statistic: 2 against 0.
			Assert.Equal("0 Alpha 2 FIGH-1, 1 Bravo 0 FIGH-1", Rows(Leaderboard(be, "global", "DojoAttackingVictories")));
			// On the defending board the defender leads with its one victory.
			Assert.Equal("0 Bravo 1 FIGH-1, 1 Alpha 0 FIGH-1", Rows(Leaderboard(be, "global", "DojoDefendingVictories")));
			// The player's own row, as the leaderboard and the match results ask for it.
			Assert.Equal("1 Alpha 0 FIGH-1", Rows(Leaderboard(be, "around", "DojoDefendingVictories", 1)));
			// Friends: the player and the friends the backend service keeps.
			Assert.Equal("0 Alpha 2 FIGH-1", Rows(Leaderboard(be, "friend", "DojoAttackingVictories")));
			// The friend is added only after this purchase of FRIEND-1000 for 50 HC.
			BackendTests.Buy("FRIEND-1000", "HC", 50);
			BackendTests.CloudScript<object>("addFriend", new { friendId = bravo });
			// Once the other account is a friend, the friend scope lists both accounts.
			Assert.Equal("0 Alpha 2 FIGH-1, 1 Bravo 0 FIGH-1", Rows(Leaderboard(be, "friend", "DojoAttackingVictories")));
		}
		finally { GameBackendServer.Stop(); }
	}
}

/// <summary>
/// These tests share the main menu fixture, and each one starts at the home screen.
/// </summary>
[Collection("Main menu")]
public class InboxAndLeaderboardScreenTests
{
	const string Panels = MainMenuGame.Panels;
	const string Inbox = Panels + "pSocialPanel/InboxViewAnchor/InboxView(Clone)/";
	const string Board = Panels + "pSocialPanel/LeaderboardViewAnchor/LeaderboardView(Clone)/";

	public InboxAndLeaderboardScreenTests(MainMenuGame game)
	{
		game.Home();
	}

	[Fact]
	public void ANewPlayerClaimsTheInboxWelcomeGiftOnceAndEachLeaderboardTabRefetches()
	{
		var gems = GameObject.Find(Panels + "pAccountInfo/HardCurrencyText").GetComponent<UnityEngine.UI.Text>();
		// The wallet amount is read before the claim, and the gift must add 100 to it.
		uint before = UserAccountService.Instance.Wallet.HardCurrency;
		GameStart.Click(GameObject.Find(Panels + "pAccountInfo/SocialButton"));
		GameStart.Click(GameStart.WaitFor(Inbox + "InboxListPanelAnchor/InboxList(Clone)/GridTransform/InboxListElement(Clone)/OpenMailButton", 5));
		// A new player's inbox holds only the welcome message, on page 1 / 1 with a reward of 100.
		Assert.Equal("Welcome|Welcome, fighter! Here is a gift to start.|1 / 1|x100", GameStart.Texts(GameStart.WaitFor(Inbox + "InboxMessage(Clone)", 5)));
		GameStart.Click(GameObject.Find(Inbox + "InboxMessage(Clone)/RewardAreaContainer/ClaimBtn"));
		// The grants show on the reward panel, which hides the others until its flow ends.
		Assert.True(GameStart.Until(() => ViewManager.Instance.IsPanelVisible("pRewardInfoPanel") && InboxService.Instance.InboxList[0].IsRead, 15));
		// The reward panel's flow is ended before the message shows again.
		ViewManager.Instance.GetPanel("pRewardInfoPanel").GetComponent<PackOpeningController>().CompleteOpening();
		// The header's gem text reaches the old amount plus 100.
		Assert.True(GameStart.Until(() => gems.text == (before + 100).ToString(), 5));
		// The message shows again without its reward and claim button; the server refuses a second claim too.
		Assert.NotNull(GameObject.Find(Inbox + "InboxMessage(Clone)/CloseBtn"));
		// Once claimed, the message shows its close button but no reward area.
		Assert.Null(GameObject.Find(Inbox + "InboxMessage(Clone)/RewardAreaContainer"));
		string refused = null;
		// A second claim through the service itself fails with an error containing "No reward
		// left".
		InboxService.Instance.ClaimMessageReward(InboxService.Instance.InboxList[0].InstanceId, r => Assert.Fail("claimed twice"), e => refused = e);
		Assert.True(GameStart.Until(() => refused != null, 15));
		Assert.Contains("No reward left", refused);
		GameStart.Click(GameObject.Find(Inbox + "InboxMessage(Clone)/CloseBtn"));

		// Leaderboard: after AROUND, the next tab still fetches again (the new name shows).
		GameStart.Click(GameObject.Find(Panels + "pSocialPanel/Tabs/LeaderboardTab"));
		// The parent of the first leaderboard item is the grid that the tab refills.
		var board = GameStart.WaitFor(Board + "LeaderboardGrid/GridTransform/LeaderboardItem(Clone)", 5).transform.parent;
		GameStart.Click(GameObject.Find(Board + "ScopeButton"));
		GameStart.Click(GameStart.WaitFor(Board + "ScopePanel/AroundButton", 5));
		// The scope label confirms that the AROUND fetch was chosen.
		Assert.Equal("AROUND", GameObject.Find(Board + "ScopeText").GetComponent<UnityEngine.UI.Text>().text);
		EngineHost.Frames(60);
		string renamed = null;
		// The rename goes to the server while AROUND is shown, so only a new fetch can show it.
		ServiceLocator.Get<IPlayer>().SetUserName("Renamed", n => renamed = n, e => Assert.Fail(e.ErrorMessage), BackendTests.NoRetry);
		Assert.True(GameStart.Until(() => renamed != null, 15));
		GameStart.Click(GameObject.Find(Board + "ScopeButton"));
		GameStart.Click(GameStart.WaitFor(Board + "ScopePanel/GlobalButton", 5));
		// Switching to GLOBAL fetches again, and the new name appears in the grid.
		Assert.True(GameStart.Until(() => GameStart.Texts(board.gameObject).Contains("Renamed"), 15));
	}
}
