using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[Collection("Main menu")]
public class HealAndPackOpeningTests
{
	const string Panels = MainMenuGame.Panels;

	readonly MainMenuGame Game;

	public HealAndPackOpeningTests(MainMenuGame game)
	{
		Game = game;
		game.Home();
	}

	[Fact]
	public void APotionBoughtForGemsInTheHealDialogHealsAFighterUpToItsMaxHp()
	{
		// The fighter comes out of a fight with 500 HP, as the server arbitrates it.
		var fighter = FightingService.Instance.PlayerInfo.Fighters[0];
		var health = BackendTests.CloudScript<JObject>("arbitrateAttacker", new { origin = 0, instanceId = fighter.InstanceId, savedHP = 500 });
		fighter.FighterHPCurrent = (int)health["SavedHP"];
		fighter.FighterKnockedOut = (bool)health["IsKnockedOut"];
		fighter.FighterTimeStamp = (double)health["TimeStamp"];

		// The heal dialog on that fighter, as a fighter grid's heal button opens it.
		HealFighterView heal = null;
		ViewManager.Instance.ShowDialog("Dialogs/HealFighterDialog", dialog => heal = dialog.GetComponent<HealFighterView>());
		Assert.True(GameStart.Until(() => heal != null, 5));
		heal.Initialize(fighter, null, new List<FighterInfo> { fighter });
		ConsumableView potion = null;
		Assert.True(GameStart.Until(() => (potion = heal.HealthItemGrid.GridItems.FirstOrDefault()) != null, 5));
		Assert.Equal("Potion", potion.ItemName.text);
		Assert.Equal("15", potion.PurchasePrice.text);
		try
		{
			// Buy: the refill fills the three health slots, for 15 gems each.
			uint gems = UserAccountService.Instance.Wallet.HardCurrency;
			GameStart.Click(potion.transform.Find("BuyButton").gameObject);
			GameStart.Click(GameStart.WaitFor(Panels + "pPurchaseItemDialog/HardCurrencyButton", 5));
			Assert.True(GameStart.Until(() => potion.ItemCount.text == "3/3", 20));
			Assert.Equal(gems - 45, UserAccountService.Instance.Wallet.HardCurrency);

			// Two potions, +600 HP, capped at the max of 1000, as the server keeps it.
			GameStart.Click(potion.transform.Find("AddButton").gameObject);
			GameStart.Click(potion.transform.Find("AddButton").gameObject);
			GameStart.Click(potion.transform.Find("UseButton").gameObject);
			Assert.True(GameStart.Until(() => potion.ItemCount.text == "1/3", 20));
			Assert.Equal(1000, fighter.FighterHPCurrent);
			var sheet = PlayFab.Internal.PlayFabServer.Me.Characters.Single(c => c.CharacterId == fighter.InstanceId).Info;
			Assert.Equal(1000, (int)sheet["health"]["hp"]);
		}
		finally { heal.Dismiss(); }
	}

	[Fact]
	public void APackBoughtInThePacksTabOpensOnTheUsersTapsToItsSummary()
	{
		// The store's Packs tab, tapped, and its card pack, bought for coins.
		GameStart.Click(GameObject.Find(Panels + "pMainMenu/StoreButton"));
		GameStart.Click(GameStart.WaitFor(Panels + "pStorePanel/PackToggle", 5));
		var cell = GameStart.WaitFor(Panels + "pStorePanel/ItemGrid/GridTransform/BundleItemPrefab(Clone)", 5).GetComponent<StoreItem>();
		Assert.Equal("Card Pack", cell.ItemName.text);
		cell.OnSoftCurrencyButtonPressed();
		GameStart.Click(GameStart.WaitFor(Panels + "pPurchaseItemDialog/SoftCurrencyButton", 5));

		// The pack opening: only its state graph moves the director on, and the chest waits for its tap.
		PackOpeningDirector director = null;
		Assert.True(GameStart.Until(() => (director = UnityEngine.Object.FindObjectOfType<PackOpeningDirector>()) != null && director.PackRoot.childCount == 1, 20));
		var view = ViewManager.Instance.GetPanel("pRewardInfoPanel").GetComponent<PackOpeningView>();
		Assert.Equal("TAP TO OPEN", view.ItemInfoSubPanel.CallToActionText.text);
		EngineHost.Frames(5 * 60);
		Assert.Equal(1, director.PackRoot.childCount);
		director.PackRoot.GetChild(0).gameObject.SendMessage("OnMouseUpAsButton");

		// Each of the three cards lands and waits for its tap; the last one leads to the summary.
		var shown = new List<string>();
		PackRewardItemView card = null;
		for (int i = 1; i <= 3; i++)
		{
			var tapped = card;
			Assert.True(GameStart.Until(() => director.RewardDisplayController.CurrentItemInstances != null
				&& (card = director.RewardDisplayController.CurrentItemInstances.FirstOrDefault()) != tapped && card != null && card.boxCollider.enabled, 10));
			Assert.Equal("ITEMS\n " + i + "/3", view.ItemInfoSubPanel.RewardCount.text);
			shown.Add(((CardInfo)card.ItemInfo).CardDefinition.Name);
			card.gameObject.SendMessage("OnMouseUpAsButton");
		}
		Assert.True(GameStart.Until(() => view.RewardSummarySubpanel.gameObject.activeSelf, 5));
		Assert.Equal(shown, view.RewardSummarySubpanel.Content.GetComponentsInChildren<RewardSummaryItem>().Select(item => item.ItemName.text));

		// Closing the summary goes back to the store.
		GameStart.Click(GameStart.WaitFor(Panels + "pRewardInfoPanel/RewardSummarySubpanel/CloseButton", 5));
		Assert.True(GameStart.Until(() => ViewManager.Instance.IsPanelVisible("pStorePanel") && !ViewManager.Instance.IsPanelVisible("pRewardInfoPanel"), 5));
	}

	[Fact]
	public void APackFromAContainerBundleIsListedByTheDialogsOkAndTheStoresButtonAlsoAfterARestartAndATapOpensIt()
	{
		// The bundles tab's pack bundle, bought twice for coins: a dialog for each purchase.
		GameStart.Click(GameObject.Find(Panels + "pMainMenu/StoreButton"));
		GameStart.Click(GameStart.WaitFor(Panels + "pStorePanel/BundleToggle", 5));
		var store = GameObject.Find(Panels + "pStorePanel").GetComponent<StoreView>();
		StoreItem cell = null;
		Assert.True(GameStart.Until(() => (cell = store.ItemGrid.GridItems.FirstOrDefault(c => c.ItemName.text == "Pack Bundle")) != null, 5));
		// The store shows the grid's items alone, not the templates it copies.
		Assert.All(store.GetComponentsInChildren<StoreItem>(), item => Assert.Contains(item, store.ItemGrid.GridItems));
		for (int i = 1; i <= 2; i++)
		{
			GameStart.Click(cell.transform.Find("SoftCurrencyButton").gameObject);
			GameStart.Click(GameStart.WaitFor(Panels + "pPurchaseItemDialog/SoftCurrencyButton", 5));
			Assert.True(GameStart.Until(() => ViewManager.Instance.GetActiveDialogs().Count(d => d.name == "VaultConfirmDialog") == i, 20));
		}

		// OK in the first dismisses it and lists the pack, two of it; its tap opens one.
		GameStart.Click(ViewManager.Instance.GetActiveDialogs()[0].transform.Find("OkButton").gameObject);
		Assert.Single(ViewManager.Instance.GetActiveDialogs(), d => d != null && d.name == "VaultConfirmDialog");
		Assert.Equal("SEALED PACK 2", OpenListedPack(store));

		// Back in the store, the list closed: the store's own button lists the pack left.
		Assert.True(GameStart.Until(() => ViewManager.Instance.IsPanelVisible("pStorePanel") && !store.PacksContainer.activeSelf, 5));
		GameStart.Click(GameObject.Find(Panels + "pStorePanel/PacksButton"));
		Assert.Equal("1", Assert.Single(store.VaultPackItemGrid.GridItems).QuantityText.text);

		// After a restart too, and its tap opens it.
		GameStart.Boot(Game.Device);
		GameStart.Click(GameStart.WaitFor(Panels + "pMainMenu/StoreButton", 60));
		GameStart.Click(GameStart.WaitFor(Panels + "pStorePanel/PacksButton", 5));
		store = GameObject.Find(Panels + "pStorePanel").GetComponent<StoreView>();
		Assert.Equal("SEALED PACK 1", OpenListedPack(store));
	}

	/// <summary>The pack list's only row tapped: the chest's tap, then each of its three cards', to the summary, closed. The row's name and count.</summary>
	static string OpenListedPack(StoreView store)
	{
		var pack = Assert.Single(store.VaultPackItemGrid.GridItems);
		Assert.True(pack.gameObject.activeInHierarchy);
		string shown = pack.ChestNameText.text + " " + pack.QuantityText.text;
		GameStart.Click(pack.transform.Find("PackButton").gameObject);
		PackOpeningDirector director = null;
		Assert.True(GameStart.Until(() => (director = UnityEngine.Object.FindObjectOfType<PackOpeningDirector>()) != null && director.PackRoot.childCount == 1, 20));
		director.PackRoot.GetChild(0).gameObject.SendMessage("OnMouseUpAsButton");
		PackRewardItemView card = null;
		for (int i = 0; i < 3; i++)
		{
			var tapped = card;
			Assert.True(GameStart.Until(() => director.RewardDisplayController.CurrentItemInstances != null
				&& (card = director.RewardDisplayController.CurrentItemInstances.FirstOrDefault()) != tapped && card != null && card.boxCollider.enabled, 10));
			card.gameObject.SendMessage("OnMouseUpAsButton");
		}
		var view = ViewManager.Instance.GetPanel("pRewardInfoPanel").GetComponent<PackOpeningView>();
		Assert.True(GameStart.Until(() => view.RewardSummarySubpanel.gameObject.activeSelf, 5));
		Assert.Equal(3, view.RewardSummarySubpanel.Content.GetComponentsInChildren<RewardSummaryItem>().Length);
		GameStart.Click(GameStart.WaitFor(Panels + "pRewardInfoPanel/RewardSummarySubpanel/CloseButton", 5));
		return shown;
	}
}
