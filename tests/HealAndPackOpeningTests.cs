using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.GameAPIService.RemoteCodeAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalviDor.Common;

public class HealAndPackOpeningTests
{
	// A new player as the boot loads it: the backend and its account, the local game data, the
	// services the screens use, then FightingService with the player's catalog, offers, wallet,
	// inventory and fighters. The game's rate limiter paces the backend calls in real time.
	static PlayerInfo NewPlayer()
	{
		BackendTests.Fresh();
		GameDataStore.Instance.FormulaMap.Clear();
		BackendTests.Start();
		Assert.True(DataTests.LoadLocal());
		EngineHost.RealTime = true;
		new GameObject("UICamera").AddComponent<Camera>();
		var services = new GameObject("Services");
		foreach (var type in new[] { typeof(ElbeToApplicationInfoService), typeof(UIResourceService), typeof(ModelService), typeof(TaskService),
			typeof(StoryService), typeof(LiveEventsService), typeof(DojoService), typeof(DeckService), typeof(AttackService), typeof(AchievementService),
			typeof(UserAccountService), typeof(AudioService), typeof(CameraService), typeof(ThirdDimensionUIService), typeof(FighterPreviewService),
			typeof(ZalviDor.GameSystem.FighterCloning.FighterCloningService), typeof(Jalrivia.GameSystem.Analytics.CLYDE), typeof(FightingService) })
		{
			ServiceLocator.Add(services.AddComponent(type));
		}
		// The game's own backend (analytics) is not started here: its sends fail and are kept.
		services.GetComponent<Jalrivia.GameSystem.Analytics.CLYDE>().InitializeCLYDE("http://127.0.0.1:" + GameStart.BackendPort + "/analytics/", true);
		var bundles = services.AddComponent<Jalrivia.Shared.AssetBundleAPI.AssetBundleService>();
		ServiceLocator.Add(bundles);
		bundles.InitializeLocal(() => { }, () => { }, error => { }, (name, done, count) => { }, (name, done, count) => { });
		foreach (var sound in new[] { "CriAtom", "AudioController", "BGMController" })
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/CriWare/" + sound)).name = sound;
		EngineHost.Frames(1);
		AudioService.Instance.Initialize();
		var ui = new GameObject("UI", typeof(RectTransform));
		ui.SetActive(false);
		var canvas = ui.AddComponent<UICanvas>();
		canvas.Canvas = ui.AddComponent<Canvas>();
		canvas.PanelParent = ui.transform;
		ui.SetActive(true);

		var fighting = FightingService.Instance;
		fighting.Initialize(true);
		var player = fighting.PlayerInfo;
		player.Catalog = ServiceLocator.Get<ICatalog>();
		ServiceLocator.Get<IStoreAPI>().GetOffers(offers => player.Offers = offers, e => Assert.Fail(e.ErrorMessage), null);
		bool account = false, inventory = false;
		UserAccountService.Instance.Initialize(player, () => account = true, Assert.Fail);
		fighting.UpdateInventory(() => inventory = true, Assert.Fail);
		Assert.True(EngineHost.RunUntil(() => player.Offers != null && account && inventory, 20 * 60));
		return player;
	}

	static void Click(Component view, string button)
	{
		view.transform.Find(button).GetComponent<Button>().onClick.Invoke();
	}

	[Fact]
	public void APotionBoughtForGemsInTheHealDialogHealsTheFighterUpToItsMaxHp()
	{
		try { HealWithAPotion(); }
		finally { EngineHost.RealTime = false; }
	}

	static void HealWithAPotion()
	{
		var player = NewPlayer();
		// The fighter comes out of a fight with 500 HP, as the server arbitrates it.
		var fighter = player.Fighters[0];
		bool arbitrated = false;
		ServiceLocator.Get<IRemoteCode>().Execute(new PlayfabCloudScript.ExecuteParams("arbitrateAttacker", new { origin = 0, instanceId = fighter.InstanceId, savedHP = 500 }), result =>
		{
			var health = Newtonsoft.Json.Linq.JObject.Parse(result.ToString());
			fighter.FighterHPCurrent = (int)health["SavedHP"];
			fighter.FighterTimeStamp = (double)health["TimeStamp"];
			arbitrated = true;
		}, e => Assert.Fail(e.ErrorMessage));
		Assert.True(EngineHost.RunUntil(() => arbitrated, 10 * 60));
		HealFighterView heal = null;
		ViewManager.Instance.ShowDialog("Dialogs/HealFighterDialog", dialog => heal = dialog.GetComponent<HealFighterView>());
		Assert.True(EngineHost.RunUntil(() => heal != null, 60));
		heal.Initialize(fighter, null, new List<FighterInfo> { fighter });
		EngineHost.Frames(10);
		var potion = heal.HealthItemGrid.GridItems.Single();
		Assert.Equal("Potion", potion.ItemName.text);
		Assert.Equal("30", potion.PurchasePrice.text);

		// Buy: the refill fills the three health slots for 3 x 30 gems.
		Click(potion, "BuyButton");
		Assert.True(EngineHost.RunUntil(() => ViewManager.Instance.GetDialog("Dialogs/pPurchaseItemDialog") != null, 60));
		Click(ViewManager.Instance.GetDialog("Dialogs/pPurchaseItemDialog"), "HardCurrencyButton");
		Assert.True(EngineHost.RunUntil(() => potion.ItemCount.text == "3/3", 10 * 60));
		Assert.Equal(10u, UserAccountService.Instance.Wallet.HardCurrency);

		// Two potions: +600 HP, capped at the max of 1000, as the server keeps it.
		Click(potion, "AddButton");
		Click(potion, "AddButton");
		Click(potion, "UseButton");
		Assert.True(EngineHost.RunUntil(() => potion.ItemCount.text == "1/3", 10 * 60));
		Assert.Equal(1000, fighter.FighterHPCurrent);
		var sheet = PlayFab.Internal.PlayFabServer.State.Accounts.Values.Single().Characters.Single().Info;
		Assert.Equal(1000, (int)sheet["health"]["hp"]);
	}

	[Fact]
	public void APackBoughtInTheStoreOpensOnTheUsersTapsToItsSummary()
	{
		Action<RewardInfo> onRewards = null;
		try { OpenAPack(out onRewards); }
		finally
		{
			EngineHost.RealTime = false;
			Messenger.RemoveListener("ModeRewardsPublishedMsg", onRewards);
		}
	}

	static void OpenAPack(out Action<RewardInfo> onRewards)
	{
		var player = NewPlayer();
		// The store's purchase of the Packs tab's card pack for coins, whose rewards the store
		// hands to the pack opening.
		RewardInfo rewards = null;
		onRewards = reward => rewards = reward;
		Messenger.AddListener("ModeRewardsPublishedMsg", onRewards);
		var pack = player.Offers.Single(o => o.Product.ProductId == "PACK-1");
		Assert.IsType<Bundle>(pack.Product);
		FightingService.Instance.PurchaseOffer(pack, "SC", RewardInfo.RewardOrigin.Store, true, granted => { }, Assert.Fail, "purchase");
		Assert.True(EngineHost.RunUntil(() => rewards != null, 20 * 60));
		Assert.Equal(3, rewards.Cards.Count);
		PackOpeningController.ShowPackOpening(rewards, () => { });

		// Only the state graph moves the director on from here: the chest waits for its tap.
		EngineHost.RealTime = false;
		var director = UnityEngine.Object.FindObjectOfType<PackOpeningDirector>();
		Assert.True(EngineHost.RunUntil(() => director.PackRoot.childCount == 1, 5 * 60));
		var view = ViewManager.Instance.GetPanel("pRewardInfoPanel").GetComponent<PackOpeningView>();
		Assert.Equal("TAP TO OPEN", view.ItemInfoSubPanel.CallToActionText.text);
		EngineHost.Frames(5 * 60);
		Assert.Equal(1, director.PackRoot.childCount);
		director.PackRoot.GetChild(0).gameObject.SendMessage("OnMouseUpAsButton");

		// Each card lands and waits for its tap; the last one leads to the summary.
		var shown = new List<string>();
		PackRewardItemView card = null;
		for (int i = 1; i <= 3; i++)
		{
			var tapped = card;
			Assert.True(EngineHost.RunUntil(() => director.RewardDisplayController.CurrentItemInstances != null
				&& (card = director.RewardDisplayController.CurrentItemInstances.FirstOrDefault()) != tapped && card != null && card.boxCollider.enabled, 10 * 60));
			Assert.Equal("ITEMS\n " + i + "/3", view.ItemInfoSubPanel.RewardCount.text);
			shown.Add(((CardInfo)card.ItemInfo).CardDefinition.Name);
			card.gameObject.SendMessage("OnMouseUpAsButton");
		}
		Assert.True(EngineHost.RunUntil(() => view.RewardSummarySubpanel.gameObject.activeSelf, 5 * 60));
		var summary = view.RewardSummarySubpanel.Content.GetComponentsInChildren<RewardSummaryItem>().Select(item => item.ItemName.text);
		Assert.Equal(rewards.Cards.Select(c => c.CardDefinition.Name), summary);
		Assert.Equal(shown, summary);
	}
}
