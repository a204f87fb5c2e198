using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Utilities;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalviDor.BattleCore;
using ZalviDor.Common;
using ZalviDor.ElbeTo;

/// <summary>
/// The story's fights settled through the game's own FightingService and StoryService against the
/// backend stand-in, without a boot: the game data, the backend and the services as the boot
/// chain joins them, frames without real time.
/// </summary>
public class StoryTests : IDisposable
{
	// The game's own backend answers the achievements that FightingService reads at its start.
	public StoryTests() { GameBackend.GameBackendServer.Start(GameStart.BackendPort); }
	public void Dispose() { GameBackend.GameBackendServer.Stop(); }

	// The player's fighter locked as the chapter's team, as the team view's begin button does it.
	static FighterInfo Begin(ChapterInfo chapter)
	{
		bool begun = false;
		chapter.CreateAIFighters();
		StoryService.Instance.BeginChapter(new List<FighterInfo> { FightingService.Instance.PlayerInfo.Fighters[0] }, chapter, () => begun = true, e => Assert.Fail(e));
		Assert.True(GameStart.Until(() => begun, 20));
		return StoryService.Instance.GetAttackers()[0];
	}

	// A fight on a node ended with the given result and the player's HP left, published as the
	// battle scene does when it ends.
	static BattleResults Fight(FighterInfo attacker, ChapterNodeInfo node, BattleResults.ResultType result, int hpLeft)
	{
		var context = new BattleContext { Origin = BattleContext.ContextOrigin.Story, ChapterNode = node };
		context.Fighters.Add(new FighterContext { Fighter = attacker, FighterInitialHP = attacker.FighterHPCurrent, Deck = attacker.ActiveDeck });
		context.Fighters.Add(new FighterContext { Fighter = node.FighterInfo, FighterInitialHP = node.FighterInfo.FighterHPCurrent });
		attacker.FighterHPCurrent = hpLeft;
		var results = new BattleResults(context, new GamePlayLog()) { TypeOfResult = result };
		bool settled = false;
		FightingService.Instance.PublishMatchResults(results, () => settled = true, e => Assert.Fail(e));
		Assert.True(GameStart.Until(() => settled, 30));
		return results;
	}

	[Fact]
	public void AWonNodePaysItsFightAndTheBossWinCompletesTheChapterWithItsChestAndOpensTheNext()
	{
		var fighting = BackendTests.StartServices();
		var story = StoryService.Instance;
		var chapter = story.Story.Acts[0].Chapters.First(c => c.Id == 1);
		var next = story.Story.Acts[0].Chapters.First(c => c.Id == 2);
		Assert.True(next.Locked);
		var wallet = UserAccountService.Instance.Wallet;
		uint xp = wallet.XP, coins = wallet.SoftCurrency;
		Dictionary<string, int> fightCurrency = null;
		int xpBefore = -1;
		RewardInfo reward = null;
		Action<RewardInfo, int, Dictionary<string, int>, int> onFight = (r, origin, currency, oldXp) => { fightCurrency = currency; xpBefore = oldXp; };
		Action<RewardInfo> onReward = r => reward = r;
		Messenger.AddListener("MatchRewardsPublishedMsg", onFight);
		Messenger.AddListener("ModeRewardsPublishedMsg", onReward);

		var attacker = Begin(chapter);
		Fight(attacker, chapter.Nodes[0], BattleResults.ResultType.Win, 600);
		// The node's title data: 20 XP and 50 coins, no item; the node is done, the boss opens. The
		// results' XP bar starts from the XP before the fight.
		Assert.Equal(new Dictionary<string, int> { { "XC", 20 }, { "SC", 50 } }, fightCurrency);
		Assert.Equal((int)xp, xpBefore);
		Assert.Equal(xp + 20, wallet.XP);
		Assert.Equal(coins + 50, wallet.SoftCurrency);
		Assert.Empty(reward.Containers);
		Assert.True(chapter.Nodes[0].Completed);
		Assert.False(chapter.BossNode.Locked);
		Assert.NotNull(story.GetAttackers());

		Fight(attacker, chapter.BossNode, BattleResults.ResultType.Win, 300);
		Assert.Equal(new Dictionary<string, int> { { "XC", 40 }, { "SC", 100 } }, fightCurrency);
		Assert.Equal((int)xp + 20, xpBefore);
		Assert.Equal(xp + 60, wallet.XP);
		Assert.Equal("CHEST-1", reward.Containers.Single().ProductID);
		Assert.Single(fighting.PlayerInfo.Inventory.Value.FindByProductId<TimeLockedContainerInventoryItem>("CHEST-1"));
		Assert.True(chapter.Completed);
		Assert.False(next.Locked);
		// The chapter's run is over: the team is let go, and the server's story moves on.
		Assert.True(GameStart.Until(() => story.GetAttackers() == null, 10));
		var record = BackendTests.CloudScript<JToken>("getStoryInfo");
		Assert.Equal(2, (int)record["activeChapter"]);
		Assert.Empty(record["currentPath"]);
		Assert.Equal(new[] { 101, 102 }, record["chapters"]["1"]["nodes"].Select(n => (int)n));
		Messenger.RemoveListener("MatchRewardsPublishedMsg", onFight);
		Messenger.RemoveListener("ModeRewardsPublishedMsg", onReward);

		// A next start builds the same story from the server's record.
		story.SyncStory(fighting.PlayerInfo, record.ToString());
		Assert.True(story.Story.Acts[0].Chapters.First(c => c.Id == 1).Completed);
		Assert.False(story.Story.Acts[0].Chapters.First(c => c.Id == 2).Locked);
	}

	[Fact]
	public void ALostNodeStaysOpenPaysNothingAndTheLockedTeamKeepsItsFighterKnockedOut()
	{
		BackendTests.StartServices();
		var story = StoryService.Instance;
		var chapter = story.Story.Acts[0].Chapters.First(c => c.Id == 1);
		var wallet = UserAccountService.Instance.Wallet;
		uint xp = wallet.XP;
		var attacker = Begin(chapter);
		Fight(attacker, chapter.Nodes[0], BattleResults.ResultType.Loss, 0);
		Assert.Equal(xp, wallet.XP);
		Assert.False(chapter.Nodes[0].Completed);
		Assert.True(chapter.BossNode.Locked);
		Assert.NotNull(story.GetAttackers());
		// What a next start reads: the story's record and the locked team's fighter, knocked out.
		var record = BackendTests.CloudScript<JToken>("getStoryInfo");
		Assert.Empty(record["chapters"]["1"]["nodes"]);
		var locked = BackendTests.CloudScript<JToken>("getAttackers")["modes"]["0"]["playerTeam"]["attackers"][0]["characterInfo"]["health"];
		Assert.Equal(0, (int)locked["hp"]);
		Assert.True((bool)locked["isKnockedOut"]);

		// Once its rarity's knock-out time (60 s) is over, each whole minute gives back its regen rate (10).
		PlayFab.Internal.PlayFabServer.Me.Characters.Single().Info["health"]["timeStamp"] = PlayFab.Internal.PlayFabServer.NowMs() - (60000 + 3 * 60000 + 1000);
		locked = BackendTests.CloudScript<JToken>("getAttackers")["modes"]["0"]["playerTeam"]["attackers"][0]["characterInfo"]["health"];
		Assert.False((bool)locked["isKnockedOut"]);
		Assert.Equal(30, (int)locked["hp"]);
	}

	// The begin event of a fight on the node, as the battle scene sends it when it loads.
	static string FightUuid(FighterInfo attacker, ChapterNodeInfo node)
	{
		var context = new BattleContext { Origin = BattleContext.ContextOrigin.Story, ChapterNode = node };
		context.Fighters.Add(new FighterContext { Fighter = attacker, FighterInitialHP = attacker.FighterHPCurrent, Deck = attacker.ActiveDeck });
		Jalrivia.GameSystem.Analytics.ClydeEventBuilder.FightBeginSendEventCLYDE(context);
		var sent = Jalrivia.Shared.Client.ClientSideAnalytics.Instance.LastEvent;
		Assert.Equal("fight_begin", sent.event_name);
		return (string)JObject.Parse(sent.parameters)["fight_uuid"];
	}

	[Fact]
	public void AFightsUuidIsItsOwnNodesSoTheNodeAfterARetriedOneHasAnother()
	{
		BackendTests.StartServices();
		var chapter = StoryService.Instance.Story.Acts[0].Chapters.First(c => c.Id == 1);
		var attacker = Begin(chapter);
		FightUuid(attacker, chapter.Nodes[0]);
		string retried = FightUuid(attacker, chapter.Nodes[0]);
		Assert.NotEqual(retried, FightUuid(attacker, chapter.BossNode));
	}

	const string Panels = MainMenuGame.Panels;

	// Pixels on the 1280x720 screen (y from the bottom), as the fight's input manager maps them:
	// the left half guards, the bottom centre is the special, the bottom right the hand's cards
	// (of which the first two are played: a card played leaves its player unguarded a while).
	static readonly float[][] SpecialAndCards = { new[] { 640f, 80f }, new[] { 983f, 70f }, new[] { 640f, 80f },
		new[] { 1102f, 70f }, new[] { 640f, 80f }, new[] { 640f, 80f } };

	static bool Shown(string path) { var o = GameObject.Find(path); return o != null && o.activeInHierarchy; }

	[Fact]
	public void AStoryNodeWonByTouchesPastTheHandsNineCardsThroughAPauseShowsDoneOnTheMapAndPaysItsCoins()
	{
		GameStart.FirstStart(GameStart.NewDevice());
		var binding = GameStart.StoryFight();
		EngineHost.RealTime = false;

		// Paused, the fight stands still; resumed, it goes on.
		string battle = Panels + "pBattleUI/Battle(Clone)/";
		GameStart.Click(GameStart.WaitFor(battle + "PauseButton", 5));
		Assert.True(binding.Context.PauseInGame);
		float time = GameInfoInterface.GetBattleTime();
		EngineHost.Frames(300);
		Assert.Equal(time, GameInfoInterface.GetBattleTime());
		GameStart.Click(GameStart.WaitFor(battle + "PauseMenu/ResumeButton", 5));
		Assert.False(Shown(battle + "PauseMenu"));
		EngineHost.Frames(120);
		Assert.True(GameInfoInterface.GetBattleTime() < time);

		// One finger holds the guard, the other taps the special and the hand's cards in turn,
		// far more than the nine cards a hand can be dealt: the fight still reaches its result,
		// the rival's life gauge emptied.
		var view = ViewManager.Instance.GetPanel("pBattleUI").GetComponent<BattleUIView>();
		var rivalLife = view.Battle.Player_2p.transform.Find("LifeGauge/BaseImage").GetComponent<Image>();
		EngineHost.Touch(320, 400, 100 * 60);
		int cardTaps = 0;
		for (int i = 0; i < 550 && binding.Results == null; i++)
		{
			var at = SpecialAndCards[i % SpecialAndCards.Length];
			EngineHost.Touch(at[0], at[1], 1);
			if (at[0] > 900) cardTaps++;
			EngineHost.Frames(11);
		}
		Assert.True(cardTaps > 9);
		Assert.NotNull(binding.Results);
		Assert.Equal(BattleResults.ResultType.Win, binding.Results.TypeOfResult);
		Assert.Equal(0f, rivalLife.fillAmount);
		var results = GameStart.WaitFor(Panels + "pMatchResults", 10);
		Assert.True(GameStart.Until(() => GameStart.Texts(results).Contains("YOU WIN!") && GameStart.Texts(results).Contains("X50"), 20));
		Assert.Contains(CriAtomExPlayback.Playing, p => p.cueName == "compl_win");

		// Back on the map the node is done and the boss's node is open; the coins show on the bar.
		GameStart.Click(GameStart.WaitFor(Panels + "pMatchResults/NextButton", 5));
		string nodes = "ThirdDPrefab(Clone)/NodeParent/";
		Assert.True(GameStart.Until(() => Shown(nodes + "ChapterNode(Clone)_0/CompleteBase") && Shown(nodes + "ChapterNode(Clone)_1/ActiveBase"), 10));
		var coins = GameObject.Find(Panels + "pAccountInfo/SoftCurrencyText").GetComponent<Text>();
		Assert.True(GameStart.Until(() => coins.text == "1050", 10));
	}

	// A friend's fighter, borrowed in the story's team select, fights the chapter's first node;
	// given up, the fight knocks out the team's copy, which a next start reads, and the friend
	// keeps its fighter's health.
	[Fact]
	public void AFriendsFighterBorrowedInTheTeamSelectFightsANodeAndTheFriendKeepsItsHealth()
	{
		GameStart.FirstStart(GameStart.NewDevice());
		Assert.NotNull(GameStart.WaitFor(Panels + "pMainMenu/StoreButton", 15));
		using (var friend = new SocialTests.OtherPlayer())
		{
			PlayFab.Internal.PlayFabServer.Me.Script["friends"] = new JArray(friend.Id);
			var binding = GameStart.StoryFight("BorrowFightersButton", "BorrowFightersGrid/GridTransform/SelectFighterWidget_0/SelectItemButton");
			Assert.Equal(friend.Id, binding.Context.Fighters[0].Fighter.OwnerId);

			GameStart.Click(GameStart.WaitFor(Panels + "pBattleUI/Battle(Clone)/PauseButton", 5));
			GameStart.Click(GameStart.WaitFor(Panels + "pBattleUI/Battle(Clone)/PauseMenu/GiveUpButton", 5));
			Assert.True(GameStart.Until(() => (bool)PlayFab.Internal.PlayFabServer.Me.Script["attackers"]["0"]["friendTeam"]["attackers"][0]["characterInfo"]["health"]["isKnockedOut"], 30));
			Assert.Equal(0, (int)BackendTests.CloudScript<JToken>("getAttackers")["modes"]["0"]["friendTeam"]["attackers"][0]["characterInfo"]["health"]["hp"]);
			var health = PlayFab.Internal.PlayFabServer.State.Accounts[friend.Id].Characters[0].Info["health"];
			Assert.Equal(1000, (int)health["hp"]);
			Assert.False((bool)health["isKnockedOut"]);
		}
	}
}
