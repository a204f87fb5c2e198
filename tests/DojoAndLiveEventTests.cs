using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.Arbitration;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Jalrivia.GameSystem.Services.FightingService;

/// <summary>
/// Dojo challenges and live events through the game's backend service against the stand-in,
/// with the game data loaded as the boot loads it, and no boot.
/// </summary>
public class DojoAndLiveEventTests
{
	// The game data loaded as the boot loads it; a server folder of the test's own.
	public DojoAndLiveEventTests()
	{
		DataTests.Fresh();
		Assert.True(DataTests.LoadLocal());
		BackendTests.Fresh();
	}

	// A device's start on the test's server: the backend as the boot chain joins it, and the
	// account check (starter pack, decks, dojo for a new player).
	static void Start(string device)
	{
		EngineHost.PersistentDataPath = PlayFab.Internal.PlayFabServer.DataPath + "-" + device;
		BackendTests.Start();
	}

	// The arbitration of a fight as FightingService sends it: the player's fighter took (or not) all its HP, or dealt all the opponent's.
	static ArbitrateResponse Fight(string fighter, bool won, ArbitrateInfo info)
	{
		info.matchResult = won ? 0 : 1;
		info.fighterInstanceId = fighter;
		info.health = new ArbitrateInfo.HealthArbitrateInfo { playerInitialHP = 1000, playerCurrentHp = won ? 1000 : 0, opponentInitialHp = 1000, opponentCurrentHp = won ? 0 : 1000 };
		return BackendTests.CloudScript<ArbitrateResponse>("arbitrateRoundNoPost", new { arbitrateInfo = info });
	}

	[Fact]
	public void ADojoChallengeRecordsEachFightAgainstTheOpponentsDefendersAndEndsWithItsChestARankAndTheDefendersKey()
	{
		// Another account sets its second fighter beside its first as its dojo's defenders.
		Start("defender");
		BackendTests.CloudScript<object>("grantFighter", new { fighterId = "FIGH-2" });
		BackendTests.CloudScript<object>("updateDojo", new { fighterInstanceIds = BackendTests.CloudScript<List<string>>("getCharacterIds") });

		Start("attacker");
		BackendTests.CloudScript<object>("grantFighter", new { fighterId = "FIGH-2" });
		var attackers = BackendTests.CloudScript<List<string>>("getCharacterIds");
		BackendTests.CloudScript<object>("lockAttackers", new { attackers = new AttackService.AttackersClient(attackers, null), mode = 1 });
		BackendTests.CloudScript<object>("getOpponents", new { refresh = false });
		var candidate = Assert.Single(BackendTests.CloudScript<List<DojoService.Candidate>>("getOpponentDojos"));
		Assert.Equal(new[] { "FIGH-1", "FIGH-2" }, candidate.Dojo.Fighters.Select(f => f.FighterProductId));
		Assert.All(candidate.Dojo.Fighters, f => Assert.NotEmpty(f.Decks));
		Assert.All(candidate.Results, r => Assert.Equal(-1, r.Result));
		// Two rarity-1 fighters at level 1: 2 x (2 x 100 + 1)^2.
		Assert.Equal(80802, candidate.DojoRating);
		Assert.Equal("CHEST-1", candidate.RewardWin);
		ServiceLocator.Add(new GameObject("Art").AddComponent<ZalviDor.Common.UIResourceService>());
		var rank = Resources.Load<GameObject>("Prefabs/UIPanels/pMap/DojoChallengeView").transform.Find("SelectAttackersView/RankWidget").GetComponent<DojoChallengeRankWidget>();
		rank.Refresh(0, 0, 0, candidate.DojoRating);
		Assert.Equal("Bronze", rank.RankName.text);

		var challenge = new ArbitrateInfo { origin = 1, challenge = new ArbitrateInfo.ChallengeArbitrateInfo { challengeId = candidate.PlayerId } };
		var first = Fight(attackers[0], true, challenge);
		Assert.False(first.Completed);
		Assert.Equal(new[] { 0, -1 }, first.ChallengeArbitrateResponse.MatchResults.Select(r => r.Result));
		Assert.Equal(attackers[0], first.ChallengeArbitrateResponse.MatchResults[0].AttackerId);
		Assert.Empty(first.Granted);
		var last = Fight(attackers[1], false, challenge);
		Assert.True(last.Completed);
		Assert.Equal(new[] { 0, 1 }, last.ChallengeArbitrateResponse.MatchResults.Select(r => r.Result));
		Assert.Equal("CHEST-1", Assert.Single(last.Granted).ItemId);

		var stats = BackendTests.CloudScript<DojoService.DojoAttackingStatsResponse>("getAttackerStats");
		Assert.Equal(new[] { 1, 2, 1000 }, new[] { stats.GetAttackingVictories(), stats.GetAttackingFights(), stats.GetAttackingDamage() });
		rank.Refresh(stats.GetAttackingFights(), stats.GetAttackingVictories(), stats.GetAttackingDamage(), candidate.DojoRating);
		Assert.Equal("Silver", rank.RankName.text);

		// The defenders dealt 1000 damage: the bar of a level-2 team is full, and its key is claimed once.
		Start("defender");
		var bar = BackendTests.CloudScript<DojoService.DojoDefenseBarState>("getDefenseBarState");
		Assert.Equal(new[] { 1000, 1000, 1 }, new[] { bar.DamagePoints, bar.MaxPoints, bar.DefendingWins });
		Assert.True(bar.IsMax);
		Assert.Equal("KEY-1", Assert.Single(BackendTests.CloudScript<DojoService.KeyResponse>("claimDefenseBarKey").Keys).ItemId);
		Assert.False(BackendTests.CloudScript<DojoService.DojoDefenseBarState>("getDefenseBarState").IsMax);
	}

	[Fact]
	public void ALiveEventRunGoesOnAfterALossAndItsWinGrantsTheEventsFighterBundle()
	{
		Start("player");
		ServiceLocator.Add(new GameObject("Decks").AddComponent<DeckService>());
		var events = new GameObject("LiveEvents").AddComponent<LiveEventsService>();
		events.Initialize();
		Action sync = () =>
		{
			events.SyncLiveEvents();
			Assert.True(GameStart.Until(() => !events.FetchingLiveEvents.Value, 10));
		};
		sync();
		var harbor = Assert.Single(events.LiveEvents);
		Assert.False(harbor.Expired);
		Assert.True(harbor.GetSecondsRemaining(DateTime.UtcNow) > 0);
		Assert.Equal("BNDL-2", harbor.GetRewardDefinition().ProductId);
		Assert.Null(events.ActiveEvent);

		string fighter = Assert.Single(BackendTests.CloudScript<List<string>>("getCharacterIds"));
		var fight = new ArbitrateInfo { origin = 2, liveEvent = new ArbitrateInfo.LiveEventArbitrateInfo { liveEventId = harbor.Id, liveEventMetaId = harbor.Definition.Id } };
		var lost = Fight(fighter, false, fight);
		Assert.Empty(lost.LiveEventArbitrateResponse.Results);
		Assert.False(lost.Completed);
		// The service picks the player's run in progress up from the backend.
		sync();
		Assert.Same(events.LiveEvents[0], events.ActiveEvent);
		Assert.Equal(0, events.ActiveEvent.ActiveFightIndex);

		var won = Fight(fighter, true, fight);
		Assert.True(won.Completed);
		Assert.Equal(new[] { 0 }, won.LiveEventArbitrateResponse.Results);
		Assert.Equal(new[] { "BNDL-2", "FIGH-2", "CARD-3", "CARD-4" }, won.Granted.Select(g => g.ItemId));
		// The game's post-purchase makes the fighter a character of the player, with a deck of its own.
		string brann = BackendTests.CloudScript<List<GrantResponse>>("postPurchase", new { purchasedItems = won.Granted }).Single(g => g.ItemId == "FIGH-2").ItemInstanceId;
		Assert.Contains(BackendTests.CloudScript<DeckService.DeckData>("getDeckData").Decks, d => d.FighterInstanceId == brann);

		// An event that starts tomorrow is listed too, not yet active.
		var titleEvents = (JArray)PlayFab.Internal.PlayFabServer.TitleData["LiveEvents"]["liveEvents"];
		titleEvents.Add(new JObject { ["liveEventId"] = "LE-NEXT", ["metadataId"] = 1, ["start"] = DateTime.UtcNow.AddDays(1).ToString("o"), ["end"] = "2035-01-01T00:00:00Z" });
		try
		{
			sync();
			Assert.False(events.LiveEvents.Single(e => e.Id == "LE-NEXT").IsActive);
		}
		finally
		{
			titleEvents.RemoveAt(titleEvents.Count - 1);
		}
	}

	[Fact]
	public void TheLiveEventsSecondRunHasTheNextTiersRewardTheChestBundleWhosePackOpeningListsItsChestAndKey()
	{
		GameBackend.GameBackendServer.Start(GameStart.BackendPort);
		try
		{
			BackendTests.StartServices();
			var events = LiveEventsService.Instance;
			Action sync = () =>
			{
				events.SyncLiveEvents();
				Assert.True(GameStart.Until(() => !events.FetchingLiveEvents.Value, 10));
			};
			sync();
			var harbor = events.LiveEvents[0];
			string fighter = Assert.Single(BackendTests.CloudScript<List<string>>("getCharacterIds"));
			var fight = new ArbitrateInfo { origin = 2, liveEvent = new ArbitrateInfo.LiveEventArbitrateInfo { liveEventId = harbor.Id, liveEventMetaId = harbor.Definition.Id } };
			Assert.True(Fight(fighter, true, fight).Completed);

			// The second run, once the backend has it, is at the next tier: its reward the Chest Bundle.
			Fight(fighter, false, fight);
			sync();
			Assert.Equal("Chest Bundle", events.ActiveEvent.GetRewardDefinition().DisplayName);

			// Its win grants that bundle, which the completion screen names, and the pack opening
			// lists the chest and the key it holds.
			var reward = new RewardInfo();
			reward.Initialize(Fight(fighter, true, fight).Granted);
			Assert.Equal(events.ActiveEvent.GetRewardDefinition().ProductId, Assert.Single(reward.Bundles).ProductID);
			var pack = new PackOpeningPreProcesser();
			pack.Initalize(reward, null);
			Assert.Equal(new[] { "CHEST-1", "KEY-1" }, pack.RewardItems.Select(r => ((IExchangeable)r).ProductID));
		}
		finally
		{
			GameBackend.GameBackendServer.Stop();
		}
	}

	// A friend's fighter, offered in the live event's fighter pick once its owner is a friend, is
	// locked as the event's team and fights the event; then its owner is on cooldown.
	[Fact]
	public void AFriendsFighterLockedForALiveEventFightsItAndThenRestsOnCooldown()
	{
		const string Panels = MainMenuGame.Panels, Pick = Panels + "pMap/LiveEventParent/LiveEventView(Clone)/SelectFighterView/";
		GameBackend.GameBackendServer.Start(GameStart.BackendPort);
		try
		{
			string device = GameStart.NewDevice();
			GameStart.FirstStart(device);
			using (var friend = new SocialTests.OtherPlayer())
			{
				PlayFab.Internal.PlayFabServer.Me.Script["friends"] = new JArray(friend.Id);
				int before = GameBackend.AnalyticsKeeper.Events.Count;
				void PickFriendsFighter()
				{
					foreach (var path in new[] { Panels + "pMainMenu/LiveEventCarousel/Events/LiveEventCarouselItem(Clone)/SelectItemButton", Panels + "pMap/LiveEventParent/LiveEventView(Clone)/LiveEventHub/StartFightButton" })
					{
						GameStart.Click(GameStart.WaitFor(path, 60));
					}
					// The pick asks for the friends as it opens; a slot's tap lists those that have come.
					bool known = false;
					SocialService.Instance.GetFriends(list => known = true, e => Assert.Fail(e));
					Assert.True(GameStart.Until(() => known, 10));
					foreach (var path in new[] { "TeammateGrid/GridTransform/SelectFighterWidget_0/SelectItemButton", "BorrowFightersButton", "BorrowFightersGrid/GridTransform/SelectFighterWidget_0/SelectItemButton" })
					{
						GameStart.Click(GameStart.WaitFor(Pick + path, 5));
					}
				}
				PickFriendsFighter();
				Assert.True(GameStart.Until(() => GameBackend.AnalyticsKeeper.Events.Skip(before).Any(e => (string)e["event_name"] == "mode_lock_character" && (bool)JObject.Parse((string)e["parameters"])["is_friend"]), 20));
				Assert.Equal(friend.Id, (string)BackendTests.CloudScript<JToken>("getAttackers")["modes"]["2"]["friendTeam"]["playerId"]);

				GameStart.Click(GameStart.WaitFor(Pick + "FightButton", 5));
				var binding = ZalviDor.Common.BindingService.Instance;
				Assert.True(GameStart.Until(() => ZalviDor.ElbeTo.BattleCoreMain.instance != null && binding.Context.FightActive, 10));
				Assert.Equal(friend.Id, binding.Context.Fighters[0].Fighter.OwnerId);
				GameStart.Click(GameStart.WaitFor(Panels + "pBattleUI/Battle(Clone)/PauseButton", 5));
				GameStart.Click(GameStart.WaitFor(Panels + "pBattleUI/Battle(Clone)/PauseMenu/GiveUpButton", 5));
				Assert.True(GameStart.Until(() => binding.Results != null, 30));
				var results = GameStart.WaitFor(Panels + "pMatchResults", 10);
				Assert.True(GameStart.Until(() => GameStart.Texts(results).Contains("YOU LOSE!"), 20));

				// At the next start the friend's fighter is still offered, but its pick gets the cooldown's dialog.
				GameStart.Boot(device);
				PickFriendsFighter();
				Assert.Contains("Can't borrow a Friend Fighter while in Cooldown!", GameStart.Texts(GameStart.WaitFor(Panels + "pGenericDialog", 5)));
			}
		}
		finally
		{
			GameBackend.GameBackendServer.Stop();
		}
	}
}

/// <summary>The dojo and live event screens as a new player reaches them from the main menu.</summary>
[Collection("Main menu")]
public class DojoAndLiveEventScreensTests
{
	const string Panels = MainMenuGame.Panels;
	const string LiveEvent = Panels + "pMap/LiveEventParent/LiveEventView(Clone)/";

	public DojoAndLiveEventScreensTests(MainMenuGame game)
	{
		game.Home();
	}

	static void Dialog(string title)
	{
		Assert.True(GameStart.Until(() => Jalrivia.Shared.Managers.ViewManager.Instance.GetActiveDialogs().Any(d => GameStart.Texts(d.gameObject).Contains(title)), 5));
		GameStart.Click(GameStart.WaitFor(Panels + "pGenericDialog/Ok", 5));
	}

	[Fact]
	public void ADojoNeedsTwoFightersWhereANewPlayerHasOne()
	{
		GameStart.Click(GameStart.WaitFor(Panels + "pNavigation/MapButton", 5));
		GameStart.Click(GameStart.WaitFor(Panels + "pMap/DojoChallengeButton", 5));
		Dialog("Not Enough Fighters");
	}

	[Fact]
	public void TheCarouselsLiveEventShowsItsDetailsAndItsFightNeedsAFighter()
	{
		GameStart.Click(GameStart.WaitFor(Panels + "pMainMenu/LiveEventCarousel/Events/LiveEventCarouselItem(Clone)/SelectItemButton", 15));
		var node = GameStart.WaitFor(LiveEvent + "LiveEventHub/SelectedEvent", 5);
		Assert.True(GameStart.Until(() => GameStart.Texts(node).Contains("Harbor Rumble"), 5));
		string details = GameStart.Texts(node);
		foreach (var text in new[] { "Win a fight at the harbor.", "BRANN", "Chest Bundle", "Brann Bundle" }) Assert.Contains(text, details);
		GameStart.Click(GameStart.WaitFor(LiveEvent + "LiveEventHub/StartFightButton", 5));
		GameStart.Click(GameStart.WaitFor(LiveEvent + "SelectFighterView/FightButton", 5));
		Dialog("No fighter selected");
	}
}
