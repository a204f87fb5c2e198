/*
 * Tests the fight flow with real game data and Unity objects. BattleResults derives a result from
 * a BattleContext. The context applies persistent health and resets its own state. FightingService
 * deals with a tutorial fight without calling the backend, and the card deck deals cards into its
 * slots. A full story fight is driven from the main menu. Each unit test calls DataTests.Fresh and
 * LoadLocal first, because TwoFighters reads GameDataStore's fighter map. Messenger listeners are
 * removed after use, so that one test's listener never receives a later test's broadcasts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.DataAccess.APIService;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.DataAccess;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Managers;
using UnityEngine;
using Xunit;
using ZalviDor.BattleCore;
using ZalviDor.Common;
using ZalviDor.ElbeTo;

public class FightTests
{
	/// <summary>
	/// Builds a context with the player at index 0 and the opponent at index 1. Both ids must be
	/// keys of GameDataStore.Instance.FighterMap, so data has to be loaded before this is called.
	/// </summary>
	static BattleContext TwoFighters(int player, int opponent)
	{
		var context = new BattleContext();
		foreach (int id in new[] { player, opponent })
		{
			// Each FighterInfo is built from the map's entry for its id, and the tests then set HP
			// fields on these objects directly.
			context.Fighters.Add(new FighterContext { Fighter = new FighterInfo(GameDataStore.Instance.FighterMap[id]) });
		}
		return context;
	}

	[Fact]
	public void TheResultGoesToTheHealthierFighterUnlessTheContextForcesOne()
	{
		DataTests.Fresh();
		Assert.True(DataTests.LoadLocal());
		var context = TwoFighters(1, 2);
		// A single BattleResults object is recalculated after each change to the context, so
		// CalculateResults must read the context's current state on every call.
		var results = new BattleResults(context, new GamePlayLog());

		// The player has 100 and the opponent 300, so the player with less health gets a Loss.
		context.Fighters[0].Fighter.FighterHPCurrent = 100;
		context.Fighters[1].Fighter.FighterHPCurrent = 300;
		results.CalculateResults();
		Assert.Equal(BattleResults.ResultType.Loss, results.TypeOfResult);

		// With the player raised to 400 against 300, the result becomes a Win.
		context.Fighters[0].Fighter.FighterHPCurrent = 400;
		results.CalculateResults();
		Assert.Equal(BattleResults.ResultType.Win, results.TypeOfResult);

		// A forced type overrides the health comparison: 400 against 300 would be a Win, yet the
		// result is Draw. ResultAsInt is that enum's integer value.
		context.ForcedResultType = BattleResults.ResultType.Draw;
		results.CalculateResults();
		Assert.Equal(BattleResults.ResultType.Draw, results.TypeOfResult);
		Assert.Equal((int)BattleResults.ResultType.Draw, results.ResultAsInt);

		// Equal health at time up, or both knocked out, is a draw.
		context.ForcedResultType = BattleResults.ResultType.None;
		// The forced type is cleared and the health is 400 against 400, which gives a Draw.
		context.Fighters[1].Fighter.FighterHPCurrent = 400;
		results.CalculateResults();
		Assert.Equal(BattleResults.ResultType.Draw, results.TypeOfResult);
		// With both fighters at 0 the result is also a Draw, not a loss for either side.
		context.Fighters[0].Fighter.FighterHPCurrent = 0;
		context.Fighters[1].Fighter.FighterHPCurrent = 0;
		results.CalculateResults();
		Assert.Equal(BattleResults.ResultType.Draw, results.TypeOfResult);
	}

	[Fact]
	public void PersistentHealthIsKeptUnlessADojoFightHasNoChallengeAndResetKeepsTheFightsSettings()
	{
		DataTests.Fresh();
		Assert.True(DataTests.LoadLocal());
		var context = TwoFighters(1, 2);
		var fighter = context.Fighters[0].Fighter;

		// Under the DojoChallenge origin the value passed in (10) is not applied, and the fighter
		// at index 0 ends at its FighterHPMax.
		context.Origin = (int)BattleContext.FightOrigin.DojoChallenge;
		context.SetPersistentHealth(0, 10);
		Assert.Equal(fighter.FighterHPMax, fighter.FighterHPCurrent);

		// Under the Story origin the value is applied. A value of 0 also marks the fighter knocked
		// out and sets a positive FighterTimeStamp.
		context.Origin = (int)BattleContext.FightOrigin.Story;
		context.SetPersistentHealth(0, 0);
		Assert.Equal(0, fighter.FighterHPCurrent);
		Assert.True(fighter.FighterKnockedOut);
		Assert.True(fighter.FighterTimeStamp > 0);

		// These settings are changed before Reset to show which ones it clears and which it keeps.
		context.ForcedResultType = BattleResults.ResultType.Win;
		context.BattleDuration = 42;
		context.PublishResultsToBackend = false;
		// Reset empties Fighters and clears the forced result and the duration. Origin stays Story
		// and PublishResultsToBackend stays false.
		context.Reset();
		Assert.Empty(context.Fighters);
		Assert.Equal(BattleResults.ResultType.None, context.ForcedResultType);
		Assert.Equal(0, context.BattleDuration);
		Assert.Equal((int)BattleContext.FightOrigin.Story, context.Origin);
		Assert.False(context.PublishResultsToBackend);
	}

	[Fact]
	public void FightingServiceOnlyAnnouncesATutorialResultAndAsksTheBackendNothing()
	{
		DataTests.Fresh();
		Assert.True(DataTests.LoadLocal());
		// The service runs on a bare GameObject, and this test starts no backend services.
		var fighting = new GameObject("Fighting").AddComponent<FightingService>();
		var context = TwoFighters(1, 2);
		context.BattleType = BattleContext.FightType.Tutorial;
		var results = new BattleResults(context, new GamePlayLog());
		BattleResults announced = null;
		// The delegate is kept in a variable so that the same instance can be removed afterwards.
		Action<BattleContext, BattleResults> onPublished = (c, r) => announced = r;
		Messenger.AddListener("MatchResultsPublishedMsg", onPublished);
		// Without its backend services any server call would throw.
		fighting.PublishMatchResults(results, () => Assert.Fail("arbitrated"), e => Assert.Fail(e));
		// The announcement is checked only after the listener is removed, so it must have been
		// broadcast during PublishMatchResults itself. The success and error callbacks fail the
		// test if either is reached.
		Messenger.RemoveListener("MatchResultsPublishedMsg", onPublished);
		Assert.Same(results, announced);
	}

	[Fact]
	public void TheHandDealsACardIntoEachPlayedSlotPastTheNineItsDeckCreatedUpFront()
	{
		DataTests.Fresh();
		// The deck prefab is loaded from Resources and instantiated. One frame then lets its
		// startup run before Create is called.
		var deck = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/BattleUI/Deck")).GetComponent<UI_WazaCardDeck>();
		EngineHost.Frame();
		deck.Create(0, 1, 3);
		// Twelve cards are played, cycling through slots 0, 1 and 2, so each slot gets four. For
		// example card 10 goes to slot 1 as id 11. Twelve is more than the nine cards created up
		// front.
		for (int card = 0; card < 12; card++)
		{
			deck.SetCardInfo(card % 3, card + 1, 1f);
			deck.PutCard(card % 3);
		}
		for (int slot = 0; slot < 3; slot++)
		{
			// Each slot is filled once more, with 0.5f, and these cards are not played, so they
			// are what the hand should keep.
			deck.SetCardInfo(slot, slot + 1, 0.5f);
		}
		// The played cards go once their animation is over; the hand shows its three.
		EngineHost.Frames(90);
		// After 90 frames only those three UI_WazaCard objects are left under the deck.
		Assert.Equal(3, deck.GetComponentsInChildren<UI_WazaCard>().Length);
	}
}

/// <summary>
/// Tests in the "Main menu" collection share one MainMenuGame fixture and do not run in parallel
/// with each other.
/// </summary>
[Collection("Main menu")]
public class StoryFightTests
{
	/// <summary>
	/// The constructor runs before each test and returns the shared game to its home screen.
	/// </summary>
	public StoryFightTests(MainMenuGame game)
	{
		game.Home();
	}

	const string Panels = MainMenuGame.Panels;

	[Fact]
	public void AStoryFightStartedFromTheMainMenuRunsToItsEndAndItsResultComesBackThroughFightingService()
	{
		// Both values are set from Messenger listeners while the fight runs.
		BattleResults published = null;
		bool rewarded = false;
		Action<BattleContext, BattleResults> onPublished = (c, r) => published = r;
		Action<RewardInfo, int, Dictionary<string, int>, int> onRewards = (reward, origin, currency, xp) => rewarded = true;
		try
		{
			// The binding holds the fight's context at once, and its Results once the fight has
			// ended.
			var binding = GameStart.StoryFight();
			var context = binding.Context;
			// The context has the Story origin, and the player at index 0 is the attacker.
			Assert.Equal((int)BattleContext.FightOrigin.Story, context.Origin);
			var player = context.Fighters[0].Fighter;
			Assert.True(player.IsAttacker);
			var damages = new List<int>();
			// Each damage value registered by the battle core is recorded.
			BattleCoreMain.instance.DamageRegistered += (no, damage) => damages.Add(damage);
			Messenger.AddListener("MatchResultsPublishedMsg", onPublished);
			Messenger.AddListener("MatchRewardsPublishedMsg", onRewards);

			// The player stands still while the engine's CPU fights: its hits show in the damage
			// pool and its cards leave the rival deck.
			var view = ViewManager.Instance.GetPanel("pBattleUI").GetComponent<BattleUIView>();
			// This waits, with a limit of 30, until a card animator in the rival deck has its
			// Vanish flag set. Inactive cards are searched too.
			Assert.True(GameStart.Until(() => view.RivalWazaCardDeck.GetComponentsInChildren<Animator>(true).Any(card => card.GetBool("Vanish")), 30));
			// The damage pool must hold a digit greater than zero, and the damage list must not be
			// empty.
			Assert.Contains(view.Battle.DamagePool.GetComponentsInChildren<UI_ImageDigit>(true), digit => digit.value > 0);
			Assert.NotEmpty(damages);

			// KO: the player's loss goes after its countdown to FightingService, which announces it
			// and has the backend arbitrate it; the results panel shows it.
			Assert.True(GameStart.Until(() => binding.Results != null, 100));
			// The player never acts, so the fight ends in a Loss.
			Assert.Equal(BattleResults.ResultType.Loss, binding.Results.TypeOfResult);
			// The rewards message follows arbitration, and the results that were announced are the
			// binding's own object.
			Assert.True(GameStart.Until(() => rewarded, 20));
			Assert.Same(binding.Results, published);
			// The player is at 0 HP and knocked out while the opponent still has health, so the
			// fight ended by KO rather than a draw.
			Assert.Equal(0, player.FighterHPCurrent);
			Assert.True(player.FighterKnockedOut);
			Assert.True(context.Fighters[1].Fighter.FighterHPCurrent > 0);
			// The results panel must show the loss text.
			var results = GameStart.WaitFor(Panels + "pMatchResults", 5);
			Assert.Contains("YOU LOSE!", GameStart.Texts(results));

			// On to the map, and home.
			GameStart.Click(GameStart.WaitFor(Panels + "pMatchResults/NextButton", 5));
			// The Next button leads to the map, and the Home button then leads to the main menu
			// with the results panel hidden.
			Assert.NotNull(GameStart.WaitFor(Panels + "pMap", 5));
			GameStart.Click(GameStart.WaitFor(Panels + "pAccountInfo/HomeButton", 5));
			Assert.NotNull(GameStart.WaitFor(Panels + "pMainMenu", 5));
			Assert.False(ViewManager.Instance.IsPanelVisible("pMatchResults"));
		}
		finally
		{
			// The listeners are removed in finally so that a failed assertion cannot leave them
			// registered.
			Messenger.RemoveListener("MatchResultsPublishedMsg", onPublished);
			Messenger.RemoveListener("MatchRewardsPublishedMsg", onRewards);
		}
	}
}
