/*
 * Shows one deck, or an empty add-a-deck slot, as an item in a fillable grid. The deck is the grid
 * object. Each time the object is set, the item switches between the deck's name, stats and
 * default toggle and the empty slot's placeholder. Turning the toggle on reports the item through
 * SelectedAsActive, and a rename saves every deck of the owning fighter.
 */
using System;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Definitions;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Utilities;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI {
	public class DeckBuilderDeckGridItem : FillableGridItem {
		public Action<DeckBuilderDeckGridItem> SelectedAsActive;
		public InputField DeckName;
		public GameObject ValidDeckView;
		public GameObject InvalidDeckView;
		public GameObject DeckStatsObject;
		public GameObject EmptyDeckObject;
		public Toggle DefaultDeckToggle;

		/// <summary>
		/// Null when the grid object is not a DeckInfo, which OnObjectSet shows as the empty slot.
		/// </summary>
		public DeckInfo DeckInfo {
			get {
				return GridObject as DeckInfo;
			}
		}

		/// <summary>
		/// Looked up through the player info on every access rather than stored.
		/// </summary>
		public FighterInfo FighterForDeck {
			get {
				return FightingService.Instance.PlayerInfo.GetFighterInfoFromDeck(DeckInfo);
			}
		}

		public override void Initialize() {
			base.Initialize();
			if (DeckInfo != null) {
				DeckName.text = DeckInfo.DeckName;
			}

			// Only the toggle turning on is passed on; see SetAsActiveDeck.
			DefaultDeckToggle.onValueChanged.AddListener((isOn) => {
				SetAsActiveDeck(isOn);
			});
		}

		/// <summary>
		/// DeckInfo takes the new name before the save and the input field after it succeeds. On failure
		/// both return to the old name.
		/// </summary>
		public void NameChanged(String newName) {
			var fighter = FighterForDeck;
			var oldName = DeckInfo.DeckName;
			DeckInfo.DeckName = newName;
			fighter.PersistDecks(() => {
				DeckName.text = newName;
			}, (error) => {
				DeckInfo.DeckName = oldName;
				DeckName.text = oldName;
				DialogModel.ShowTryAgainLaterDialog(error);
			});
		}

		public void SetAsActiveDeck(bool isOn) {
			if (isOn && SelectedAsActive != null) {
				SelectedAsActive(this);
			}
		}

		protected override void OnObjectSet() {
			var deckInfo = DeckInfo;
			if (deckInfo != null) {
				DeckName.text = deckInfo.DeckName;
				InvalidDeckView.SetActiveSafe(false);
				ValidDeckView.SetActiveSafe(true);
				DefaultDeckToggle.gameObject.SetActiveSafe(true);
				// Unity's toggle raises onValueChanged when isOn actually changes, so showing an
				// active deck here can also report this item through SelectedAsActive.
				DefaultDeckToggle.isOn = deckInfo.IsActive;
				DeckStatsObject.gameObject.SetActiveSafe(true);
				EmptyDeckObject.gameObject.SetActiveSafe(false);
			}
			else {
				DeckName.text = "Add a deck";

				InvalidDeckView.SetActiveSafe(true);
				ValidDeckView.SetActiveSafe(false);
				DefaultDeckToggle.gameObject.SetActiveSafe(false);
				DeckStatsObject.gameObject.SetActiveSafe(false);
				EmptyDeckObject.gameObject.SetActiveSafe(true);
			}
		}
	}
}
