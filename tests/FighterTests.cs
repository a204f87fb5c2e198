using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.Store;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A fighter's work (cards, decks, levels, masteries, fragments) through the services its screens
/// call, against the backend stand-in, with the player's data loaded as the boot chain loads it.
/// </summary>
public class FighterTests : IDisposable
{
	// The game's own backend (achievements, analytics), at the settings' address.
	public FighterTests() { GameBackend.GameBackendServer.Start(GameStart.BackendPort); }
	public void Dispose() { GameBackend.GameBackendServer.Stop(); }

	// The fighter's screen opens once its decks, cards and masteries are loaded.
	static FighterInfo Open(FighterInfo fighter)
	{
		return BackendTests.Await<FighterInfo>(done => FightingService.Instance.UpdateFighterFromBackend(fighter, done, e => Assert.Fail(e), true));
	}

	static string Call(Action<Action, Action<string>> call)
	{
		string error = null;
		bool done = false;
		call(() => done = true, e => { error = e; done = true; });
		Assert.True(GameStart.Until(() => done, 10));
		return error;
	}

	static uint Wallet(string code)
	{
		return UserAccountService.Instance.Wallet.Currencies[code];
	}

	// The store's chest bundle, its chest opened with its key as the vault opens it: the title's
	// source of shards, essence and fragments (also a story boss node's reward).
	static void OpenChest()
	{
		var offer = new Offer(ServiceLocator.Get<ICatalog>().FindProductWithId<Product>("CBNDL-1"), new Pricepoints(new Dictionary<string, uint> { { "SC", 300 } }));
		BackendTests.Await<List<GrantResponse>>(done => FightingService.Instance.PurchaseOffer(offer, "SC", RewardInfo.RewardOrigin.Store, true, done, e => Assert.Fail(e), "store"));
		var inventory = FightingService.Instance.PlayerInfo.Inventory.Value;
		string chest = inventory.FindByType<TimeLockedContainerInventoryItem>()[0].InstanceId, key = inventory.FindByType<KeyContainerInventoryItem>()[0].InstanceId;
		Assert.Null(Call((ok, fail) => FightingService.Instance.OpenChest(chest, key, "CHEST-1", ok, fail)));
	}

	[Fact]
	public void CraftingACardPaysItsCostAndPutsItInTheFightersCollection()
	{
		var aiko = Open(BackendTests.StartServices().PlayerInfo.Fighters.Single());
		Assert.Equal(new[] { 1, 2, 7 }, aiko.Cards.Select(c => c.CardId).OrderBy(id => id));
		Assert.Equal(aiko.Cards.Count, aiko.ActiveDeck.Cards.Count);

		Assert.Null(Call((ok, fail) => FightingService.Instance.CraftWaza(aiko.InventoryItem.InstanceId, "CARD-5", ok, fail)));
		// The wallet and the fighter's inventory as the answer's side data left them.
		Assert.Equal(50u, Wallet("CC"));
		Assert.Contains(aiko.Inventory.FindByType<CardInventoryItem>(), c => c.ProductId == "CARD-5");

		Assert.Contains("Insufficient funds", Call((ok, fail) => FightingService.Instance.CraftWaza(aiko.InventoryItem.InstanceId, "CARD-8", ok, fail)));
		Assert.Equal(50u, Wallet("CC"));
	}

	[Fact]
	public void DecksAreSavedAddedAndDeletedWithOneActiveDeck()
	{
		var aiko = Open(BackendTests.StartServices().PlayerInfo.Fighters.Single());
		var deck = aiko.ActiveDeck;
		// A name typed into the deck's grid item is the one saved.
		var item = new GameObject("Deck").AddComponent<DeckBuilderDeckGridItem>();
		item.DeckName = item.gameObject.AddComponent<InputField>();
		item.DefaultDeckToggle = new GameObject("Active").AddComponent<Toggle>();
		item.DeckStatsObject = new GameObject("Stats");
		item.EmptyDeckObject = new GameObject("Empty");
		item.GridObject = deck;
		item.NameChanged("Blaze Deck");
		Assert.True(GameStart.Until(() => item.DeckName.text == "Blaze Deck", 10));
		Assert.Equal("Blaze Deck", (string)((Newtonsoft.Json.Linq.JArray)PlayFab.Internal.PlayFabServer.Me.Script["decks"])[0]["name"]);
		deck.DeckName = "Ember Deck";
		Assert.Null(Call(aiko.PersistDecks));

		int newId = 0;
		DeckService.Instance.AddDeck(aiko.InstanceId, new DeckInfo { DeckName = "Aiko2", FighterName = "Aiko", FighterInstanceId = aiko.InstanceId, Cards = new List<CardInfo>() }, id => newId = id, e => Assert.Fail(e));
		Assert.True(GameStart.Until(() => newId != 0, 10));
		var stored = (Newtonsoft.Json.Linq.JArray)PlayFab.Internal.PlayFabServer.Me.Script["decks"];
		Assert.Equal(new[] { "Ember Deck", "Aiko2" }, stored.Select(d => (string)d["name"]));
		Assert.Equal("Aiko2", (string)Assert.Single(stored, d => (bool)d["active"])["name"]);

		// The new deck, active, is deleted: the first one is left, active.
		aiko.ActiveDeck.IsActive = false;
		aiko.Decks.Add(DeckService.Instance.GetDeckInfoForFighter(aiko.InstanceId, "Aiko", newId, aiko.Cards));
		Assert.Null(Call(aiko.DeleteActiveDeck));
		stored = (Newtonsoft.Json.Linq.JArray)PlayFab.Internal.PlayFabServer.Me.Script["decks"];
		var left = Assert.Single(stored);
		Assert.Equal("Ember Deck", (string)left["name"]);
		Assert.True((bool)left["active"]);
	}

	[Fact]
	public void LevelsArePaidInTheFightersShardsAndRaiseItsMaxHealth()
	{
		var aiko = Open(BackendTests.StartServices().PlayerInfo.Fighters.Single());
		Assert.Contains("Insufficient funds: FC 0 < 100", Call((ok, fail) => FighterProgressionService.Instance.UnlockFighterLevel(aiko, ok, fail)));

		OpenChest();
		Assert.Equal(250u, Wallet("FC"));
		Assert.Null(Call((ok, fail) => FighterProgressionService.Instance.UnlockFighterLevel(aiko, ok, fail)));
		Assert.Null(Call((ok, fail) => FighterProgressionService.Instance.UnlockFighterLevel(aiko, ok, fail)));
		Assert.Equal(3, aiko.FighterLevel);
		Assert.Equal(3, aiko.SkillPoints);
		// Rarity 1 reads the second HP tier: level 3's 1.06.
		Assert.Equal(1060, aiko.FighterHPMax);
		Assert.Equal(0u, Wallet("FC"));
		Assert.Contains("FC 0 < 200", Call((ok, fail) => FighterProgressionService.Instance.UnlockFighterLevel(aiko, ok, fail)));
	}

	[Fact]
	public void AMasteryNodeCostsASkillPointAndARespecCostsShards()
	{
		var aiko = Open(BackendTests.StartServices().PlayerInfo.Fighters.Single());
		Assert.Equal(new[] { "1", "2" }, BackendTests.Await<string[]>(done => MasteryTreeService.Instance.UnlockMasteryNodePair(1, 2, aiko, done, e => Assert.Fail(e))));
		Assert.Equal(0, aiko.SkillPoints);

		string error = null;
		MasteryTreeService.Instance.UnlockMasteryNodePair(3, 4, aiko, r => Assert.Fail("granted"), e => error = e);
		Assert.True(GameStart.Until(() => error != null, 10));
		Assert.Contains("Not enough skill points", error);

		// Power's other sub node takes Quick Hands' place for its cost in fire shards, no skill point.
		OpenChest();
		uint shards = Wallet("FC");
		Assert.Equal(new[] { "1", "5" }, BackendTests.Await<string[]>(done => MasteryTreeService.Instance.UnlockMasteryNodePair(1, 5, aiko, done, e => Assert.Fail(e))));
		Assert.Equal(shards - 50, Wallet("FC"));
		Assert.Equal(0, aiko.SkillPoints);
	}

	[Fact]
	public void AMasteryNodesNextLevelCostsASkillPointAndRaisesItsEffect()
	{
		var aiko = Open(BackendTests.StartServices().PlayerInfo.Fighters.Single());
		BackendTests.Await<string[]>(done => MasteryTreeService.Instance.UnlockMasteryNodePair(1, 2, aiko, done, e => Assert.Fail(e)));
		OpenChest();
		Assert.Null(Call((ok, fail) => FighterProgressionService.Instance.UnlockFighterLevel(aiko, ok, fail)));
		var ids = BackendTests.Await<string[]>(done => MasteryTreeService.Instance.UnlockMasteryNodePair(1, 2, aiko, done, e => Assert.Fail(e)));
		Assert.Equal(new[] { "1", "2", "1", "2" }, ids);
		Assert.Equal(0, aiko.SkillPoints);
		// Each level adds the node's effect once more: Power's 2, Quick Hands' 10%.
		aiko.BuildMasteryInfos(ids.ToList());
		Assert.Equal(2, aiko.MasteryNodes[2].Count);
		Assert.Equal(4, aiko.MasteriesEffectCalculator.MasteryEffectMap[Jalrivia.GameSystem.Definitions.MasteryNodeDefinition.eEffectCategory.AllBasicAtk].Addition);
		Assert.Equal(1.2f, aiko.MasteriesEffectCalculator.MasteryEffectMap[Jalrivia.GameSystem.Definitions.MasteryNodeDefinition.eEffectCategory.TapBasicAtk].Multiplication, 3);

		// A re-spec keeps the levels.
		Assert.Equal(new[] { "1", "5", "1", "5" }, BackendTests.Await<string[]>(done => MasteryTreeService.Instance.UnlockMasteryNodePair(1, 5, aiko, done, e => Assert.Fail(e))));
	}

	[Fact]
	public void FragmentsUnlockTheirFighterWithItsDeck()
	{
		var player = BackendTests.StartServices().PlayerInfo;
		Assert.Contains("Not enough fragments", Call((ok, fail) => FightingService.Instance.FragmentsExchange("FRAG-2", ok, fail)));
		OpenChest();
		var fragments = Assert.Single(player.FighterFragments);
		Assert.Equal(10, (int)fragments.Count);
		Assert.Null(Call((ok, fail) => FightingService.Instance.FragmentsExchange("FRAG-2", ok, fail)));
		var brann = Open(Assert.Single(player.Fighters, f => f.FighterDefinition.Name == "Brann"));
		Assert.Equal(3, brann.ActiveDeck.Cards.Count);
		Assert.Empty(player.FighterFragments);
	}
}

/// <summary>
/// The fighter's screens from a first start's main menu, through their buttons (a fighter of the
/// shared start may be locked in a story team, which hides its deck and masteries).
/// </summary>
public class FighterScreenTests
{
	const string Panels = MainMenuGame.Panels;
	const string Builder = Panels + "pCharacterBuilder/";
	const string Hub = Builder + "CharacterInfoHubContainer/CharacterInfoHubView(Clone)/";
	const string Decks = Builder + "DeckBuilderContainer/DeckBuilderView(Clone)/";
	const string Tree = Builder + "MasteryTreeContainer/MasteryTreeView(Clone)/";

	static Text TextAt(string path)
	{
		return GameStart.WaitFor(path, 5).GetComponent<Text>();
	}

	static void Click(string path)
	{
		GameStart.Click(GameStart.WaitFor(path, 5));
	}

	// The generic dialog shows the text (a dialog's answer may open the next one a frame later).
	static void Shows(string text)
	{
		Assert.True(GameStart.Until(() => GameObject.Find(Panels + "pGenericDialog") is GameObject dialog && GameStart.Texts(dialog).Contains(text), 5), text);
	}

	[Fact]
	public void AikosHubRefusesALevelUpForItsCostCraftsACardAndBuysAMasteryNode()
	{
		GameBackend.GameBackendServer.Start(GameStart.BackendPort);
		try
		{
			GameStart.FirstStart(GameStart.NewDevice());
			GameStart.Click(GameStart.WaitFor(Panels + "pNavigation/FightersButton", 15));
			Click(Builder + "SelectFighterGrid/GridTransform/CharacterGrid_Aiko_1/SelectItemButton");
			var aiko = FightingService.Instance.PlayerInfo.Fighters.Single();
			// The backend calls pace by the clock (the main menu's own calls go first).
			Assert.True(GameStart.Until(() => TextAt(Hub + "WazaLabel").text == "WAZA CARDS (3)", 30));

			// The level's own cost, in the fighter's element shards, of which it holds none.
			Click(Hub + "LevelUpView/LevelUpButton");
			Assert.Contains("You need 100 Fire Shards to level up", GameStart.Texts(GameStart.WaitFor(Panels + "pGenericDialog", 5)));
			Click(Panels + "pGenericDialog/Ok");

			// The deck builder: the first craftable card, bought with essence.
			Click(Hub + "WazaButton");
			var crafting = GameStart.WaitFor(Decks + "SingleDeckView/CraftingCollection", 5).GetComponent<DeckBuilderCardCollection>();
			Assert.True(GameStart.Until(() => crafting.GridItems.Count(c => c.CardInfo != null) == 2, 5));
			// A new deck, filled by dragging three of the fighter's cards into it, is saved.
			Click(Decks + "AddDeckButton");
			var single = GameStart.WaitFor(Decks + "SingleDeckView", 5).GetComponent<DeckBuilderSingleDeckView>();
			Assert.True(GameStart.Until(() => single.ActiveDeckCollection.GridItems.Count == 0 && single.InventoryCollection.GridItems.Count(c => c.CardInfo != null) == 3, 15));
			EngineHost.Frames(5);
			foreach (var card in single.InventoryCollection.GridItems.Take(3).ToList())
				EngineHost.Drag(card.gameObject, single.ActiveDeckCollection.GridTransform.gameObject);
			Click(Decks + "SaveButton");
			var decks = (Newtonsoft.Json.Linq.JArray)PlayFab.Internal.PlayFabServer.Me.Script["decks"];
			Assert.True(GameStart.Until(() => decks.Count == 2 && decks.All(d => d["cards"].Count() == 3), 30));

			Click(Decks + "SingleDeckView/ToCraftingButton");
			var essence = TextAt(Decks + "CardDetailsView/TotalCraftingCurrency");
			Assert.Equal("100", essence.text);
			// The details' next card (Blaze Kick, 150) is the one the buy button asks for.
			Click(Decks + "CardDetailsView/NextCardButton");
			Click(Decks + "CardDetailsView/BuyButton");
			Shows("NOT ENOUGH CRAFTING CURRENCY");
			Click(Panels + "pGenericDialog/Ok");
			Click(Decks + "CardDetailsView/PreviousCardButton");
			Click(Decks + "CardDetailsView/BuyButton");
			Assert.True(GameStart.Until(() => essence.text == "50", 30));
			Assert.NotNull(GameStart.WaitFor(Decks + "SingleDeckView/InventoryCollection/ScrollRect/Viewport/GridTransform/WazaCard_Ember Rush_Ember Rush", 5));

			// Back to the hub, then the mastery tree's first tier: its node for the skill point.
			Click(Panels + "pAccountInfo/BackButton");
			Click(Hub + "MasteriesButton");
			Click(Tree + "MainPanel/Graph/Depth0");
			Click(Tree + "DecisionScreen/SubNodeView/GridTransform/MasteryTreeSubNodeItem(Clone)/PurchaseButton");
			Click(Panels + "pGenericDialog/Yes");
			Assert.True(GameStart.Until(() => TextAt(Tree + "DecisionScreen/SkillPoints").text == "0", 30));
			Assert.Equal(new[] { 1, 2 }, aiko.MasteryNodes.Keys.OrderBy(id => id));
			// Its next level needs another point.
			Click(Tree + "DecisionScreen/SubNodeView/GridTransform/MasteryTreeSubNodeItem(Clone)/UpgradeButton");
			Click(Panels + "pGenericDialog/Yes");
			Shows("Not enough Skill Points");
			Click(Panels + "pGenericDialog/Ok");
			// Back closes the decision screen, then leaves the tree for the hub.
			Click(Panels + "pAccountInfo/BackButton");
			Assert.True(GameStart.Until(() => GameObject.Find(Tree + "DecisionScreen") == null, 5));
			Click(Panels + "pAccountInfo/BackButton");
			Assert.True(GameStart.Until(() => TextAt(Hub + "LevelUpView/AvailablePoints").text == "0", 5));
		}
		finally
		{
			GameBackend.GameBackendServer.Stop();
		}
	}
}
