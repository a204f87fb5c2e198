/*
 * Runs the three card grids of the deck editor: the deck's cards, the fighter's other owned cards
 * and the fighter's not-yet-owned cards for crafting. Initialize binds a deck and gives all three
 * grids one damage modifier. It fills the deck grid first, because the inventory list is worked
 * out from that grid. Selections go out through CardSelectedCallback, tagged with the grid and a
 * builder state. SetActiveDeckFromView copies the grid back into the deck before saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Utilities;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI {
	public class DeckBuilderSingleDeckView : BaseMonoBehaviour {
		public DeckBuilderCardCollection InventoryCollection;
		public DeckBuilderCardCollection ActiveDeckCollection;
		public DeckBuilderCardCollection CraftingCollection;
		public Button ToCraftingButton;
		public Button FromCraftingButton;
		public Text SelectedCardText;
		public Text SelectedCardCoolDownText;
		public Text SelectedCardRarityText;
		public Text EmptyInventoryText;

		public List<CardInfo> SelectedItems = new List<CardInfo>();
		private FighterInfo fighterInfo;

		public DeckInfo ActiveDeck { get; set; }

		public PlayerInfo PlayerInfo { get; set; }

		/// <summary>
		/// Must be set before any item is selected, since all three selection handlers call it
		/// directly.
		/// </summary>
		public Action<CardView, DeckBuilderCardCollection, DeckBuilderModel.eDeckBuilderState> CardSelectedCallback { get; set; }

		/// <summary>
		/// The handlers are attached here and removed in OnDestroy, so the collections stop calling
		/// this view once it is destroyed.
		/// </summary>
		private void Awake() {
			InventoryCollection.ItemSelected += InventoryCardSelected;
			ActiveDeckCollection.ItemSelected += ActiveDeckCardSelected;
			CraftingCollection.ItemSelected += CraftingCardSelected;
		}

		protected override void OnDestroy() {
			base.OnDestroy();

			InventoryCollection.ItemSelected -= InventoryCardSelected;
			ActiveDeckCollection.ItemSelected -= ActiveDeckCardSelected;
			CraftingCollection.ItemSelected -= CraftingCardSelected;
		}

		public void Initialize(PlayerInfo playerInfo, DeckInfo activeDeck, bool forceRefresh = false) {
			// Returns without rebuilding when asked for the deck already shown, unless
			// forceRefresh is set.
			if (ActiveDeck == activeDeck && !forceRefresh) {
				return;
			}

			ActiveDeck = activeDeck;
			PlayerInfo = playerInfo;
			fighterInfo = playerInfo.GetFighterInfoFromDeck(activeDeck);

			var filteredCards = GetActiveDeck();

			// Calculate the waza damage modifier for the deck
			float wazaDamageModifier = 1.0f;
			// Each AllWazaAtk node adds its value minus one to a base of 1, so nodes of 1.1 and
			// 1.2 give 1.3. With no such nodes the modifier stays 1.
			var rarityTierMasteries = fighterInfo.RarityTierMasteryNodes.FindAll((node) => {
				return node.Definition.EffectCategory == MasteryNodeDefinition.eEffectCategory.AllWazaAtk;
			});

			for (int i = 0; i < rarityTierMasteries.Count; ++i) {
				wazaDamageModifier += rarityTierMasteries[i].Definition.EffectValue - 1.0f;
			}

			ActiveDeckCollection.WazaDamageModifier = wazaDamageModifier;
			ActiveDeckCollection.Initialize(GetActiveDeck);
			InventoryCollection.WazaDamageModifier = wazaDamageModifier;
			InventoryCollection.Initialize(GetInventoryCards);
			CraftingCollection.WazaDamageModifier = wazaDamageModifier;
			CraftingCollection.Initialize(GetCraftingCards);
			// The inventory and crafting lists are filled in the deck grid's refresh callback,
			// because GetInventoryCards reads that grid's items.
			ActiveDeckCollection.RefreshList(filteredCards, () => {
				var inventoryCards = GetInventoryCards();
				InventoryCollection.RefreshList(inventoryCards, () => {
				});

				// The empty-inventory text shows only when every owned card id is in the deck.
				EmptyInventoryText.gameObject.SetActive(inventoryCards.Count() == 0);

				CraftingCollection.RefreshList(GetCraftingCards(), () => {
				});

				ToCraftingButton.onClick.AddListener(ShowCraftingInventory);
				FromCraftingButton.onClick.AddListener(ShowInventory);
			});
		}

		/// <summary>
		/// Rebuilds the deck's card list in grid order, so cards moved between grids become part of
		/// the DeckInfo.
		/// </summary>
		public void SetActiveDeckFromView() {
			if (ActiveDeck == null) {
				return;
			}
			ActiveDeck.Cards.Clear();
			for (int i = 0; i < ActiveDeckCollection.GridItems.Count; ++i) {
				ActiveDeck.AddCard(ActiveDeckCollection.GridItems[i].CardInfo);
			}
		}

		private void ShowCraftingInventory() {
			if (CraftingCollection.ItemCount > 0) {
				CraftingCardSelected(CraftingCollection.GridItems[0]);
			}
		}

		/// <summary>
		/// Falls back to the first deck card when the inventory grid is empty.
		/// </summary>
		private void ShowInventory() {
			if (InventoryCollection.ItemCount > 0) {
				InventoryCardSelected(InventoryCollection.GridItems[0]);
			}
			else {
				ActiveDeckCardSelected(ActiveDeckCollection.GridItems[0]);
			}
		}

		private void ActiveDeckCardSelected(FillableGridItem obj) {
			CardSelectedCallback(obj as CardView, ActiveDeckCollection, DeckBuilderModel.eDeckBuilderState.ActiveDeckCardSelected);
		}

		private void InventoryCardSelected(FillableGridItem obj) {
			CardSelectedCallback(obj as CardView, InventoryCollection, DeckBuilderModel.eDeckBuilderState.InventoryCardSelected);
		}

		private void CraftingCardSelected(FillableGridItem obj) {
			CardSelectedCallback(obj as CardView, CraftingCollection, DeckBuilderModel.eDeckBuilderState.CraftingCardSelected);
		}

		private List<CardInfo> GetActiveDeck() {
			return ActiveDeck.Cards;
		}

		/// <summary>
		/// Keeps owned cards whose CardId is not in the deck grid. Because it matches by id, every
		/// owned copy of an id already in the deck is dropped.
		/// </summary>
		private List<CardInfo> GetInventoryCards() {
			var activeCards = ActiveDeckCollection.GridItems.Select((view) => {
				return view.CardInfo;
			}).ToList();

			return fighterInfo.Cards.Where((inventoryCard) => {
				return !activeCards.Any((activeCard) => {
					return inventoryCard.CardId == activeCard.CardId;
				});
			}).ToList();
		}

		/// <summary>
		/// Takes displayed card definitions with the fighter's RarityOneFighterId whose id is not
		/// among the owned cards, and wraps each in a new CardInfo. If three such definitions exist
		/// and one is owned, two are returned.
		/// </summary>
		private List<CardInfo> GetCraftingCards() {
			var allCards = GameDataStore.Instance.CardMap.Values
				.Where((CardDefinition card) => {
					return card.FighterId == fighterInfo.RarityOneFighterId && card.IsDisplayed &&
					!fighterInfo.Cards.Any((inventoryCard) => {
					return inventoryCard.CardId == card.Id;
				});
			}).ToList();

			var craftingCards = new List<CardInfo>();
			for (int i = 0; i < allCards.Count; ++i) {
				craftingCards.Add(new CardInfo(allCards[i]));
			}

			return craftingCards;
		}
	}
}
