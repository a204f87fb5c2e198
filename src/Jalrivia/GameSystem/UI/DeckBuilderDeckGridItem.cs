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
	/// <summary>
	/// A grid item whose GridObject is null acts as the "Add a deck" placeholder slot.
	/// </summary>
	public class DeckBuilderDeckGridItem : FillableGridItem {
		public Action<DeckBuilderDeckGridItem> SelectedAsActive;
		public InputField DeckName;
		public GameObject ValidDeckView;
		public GameObject InvalidDeckView;
		public GameObject DeckStatsObject;
		public GameObject EmptyDeckObject;
		public Toggle DefaultDeckToggle;

		public DeckInfo DeckInfo {
			get {
				return GridObject as DeckInfo;
			}
		}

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

			// Only the toggle turning on reports this deck upward. Turning it off does nothing.
			DefaultDeckToggle.onValueChanged.AddListener((isOn) => {
				SetAsActiveDeck(isOn);
			});
		}

		/// <summary>
		/// DeckInfo and the input field take the new name only after the save succeeds. On failure
		/// both keep the old name.
		/// </summary>
		public void NameChanged(String newName) {
			FighterForDeck.PersistDecks(() => {
				DeckInfo.DeckName = newName;
				DeckName.text = newName;
			}, (error) => {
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
				// The toggle mirrors the deck's IsActive flag. Setting isOn through the Toggle
				// raises onValueChanged.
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
