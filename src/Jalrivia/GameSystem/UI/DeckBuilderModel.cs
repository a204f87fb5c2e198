/*
 * Holds the deck builder's state: the player, the chosen fighter, the observable active deck and
 * the current selection mode. Setting ActiveFighter or DeckBuilderState raises the matching event.
 * FighterSet then moves ActiveDeck to that fighter's active deck. Both limits are read from the
 * game constants on each access.
 */
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Utilities;

namespace Jalrivia.GameSystem.UI {
	public class DeckBuilderModel {
		public enum eDeckBuilderState {
			InventoryCardSelected,
			ActiveDeckCardSelected,
			CraftingCardSelected,
			Default
		}
		public event System.Action<eDeckBuilderState> BuilderStateChanged;
		public event System.Action<FighterInfo> BuilderFighterSet;

		// Services
		public PlayerInfo PlayerInfo { get; set; }
		public FightingService FightingService { get; set; }
		private eDeckBuilderState deckBuilderState = eDeckBuilderState.Default;

		public DeckBuilderModel() {
			ActiveDeck = new ObservableValue<DeckInfo>();
		}

		private FighterInfo activeFighter;

		public FighterInfo ActiveFighter {
			get {
				return activeFighter;
			}
			set {
				activeFighter = value;
				if (BuilderFighterSet != null) {
					BuilderFighterSet(activeFighter);
				}
			}
		}
		
		public FighterInfo FighterForDeck { 
			get {
				return ActiveDeck.Value != null ? FightingService.Instance.PlayerInfo.GetFighterInfoFromDeck(ActiveDeck.Value) : null;
			}
		}

		public ObservableValue<DeckInfo> ActiveDeck { get; set; }

		public int MaxNumItemsInDeck {
			get {
				// The constant is a float cast to int, so a fractional value is truncated; 20.9
				// gives 20.
				return (int)GameDataStore.Instance.ConstantsFloatMap["MAX_NUM_CARDS_IN_DECK"].Value;
			}
		}

		public int MaxNumDecks {
			get {
				return (int)GameDataStore.Instance.ConstantsFloatMap["MAX_NUM_DECKS"].Value;
			}
		}

		public eDeckBuilderState DeckBuilderState {
			get {
				return deckBuilderState;
			}
			set {
				deckBuilderState = value;
				if (BuilderStateChanged != null) {
					BuilderStateChanged(deckBuilderState);
				}
			}
		}

		public void FighterSet() {
			// With no fighter the active deck becomes null, which ClearActiveDeck treats as
			// nothing to clear.
			ActiveDeck.Value = activeFighter != null ? activeFighter.ActiveDeck : null;
		}

		/// <summary>
		/// Clears the list in place, so every holder of this DeckInfo sees it empty; nothing is
		/// persisted.
		/// </summary>
		public void ClearActiveDeck() {
			if (ActiveDeck.Value == null) {
				return;
			}
			ActiveDeck.Value.Cards.Clear();
		}
	}
}
