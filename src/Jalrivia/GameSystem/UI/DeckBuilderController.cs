/*
 * Connects the deck builder screen to its model and to the deck and fighting services. Initialize
 * must run before anything else. It creates the model, finds the view and wires the deck selector
 * and name field into Model.ActiveDeck, whose observer updates the view. Adds, deletes and saves
 * go through services and change the model only on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.Analytics;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Definitions;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Utilities;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI {
	public class DeckBuilderController : BaseMonoBehaviour {
		public DeckBuilderView View { 
			get; 
			private set; 
		}
		public DeckBuilderModel Model {
			get; 
			private set; 
		}

		public ViewManager ViewManager { 
			get; 
			private set; 
		}


		/// <summary>
		/// Undoes the name-field listener that Initialize added; View is still null if Initialize
		/// never ran.
		/// </summary>
		protected override void OnDestroy() {
			base.OnDestroy();

			if (View != null) {
				View.ActiveDeckName.onEndEdit.RemoveListener(DeckNameChanged);
			}
		}

		public void Initialize() {		
			Model = new DeckBuilderModel();
			View = GetComponent<DeckBuilderView>();
			ViewManager = Jalrivia.Shared.Base.Singleton<ViewManager>.Instance;
			Model.FightingService = FightingService.Instance;
			Model.PlayerInfo = Model.FightingService.PlayerInfo;
			View.Initialize(Model);
			D.Log("Deck Builder Initialized");

			View.ActiveDeckName.onEndEdit.AddListener(DeckNameChanged);

			// The selector only sets the observable; the connection made below is what updates the
			// view.
			View.DeckSelectPanel.DeckSelector.DeckSelectedCallback = (deckInfo) => {
				Model.ActiveDeck.Value = deckInfo;
			};

			Model.ActiveDeck.Connect(deckInfo => { ActiveDeckChanged(deckInfo); });
		}

		/// <summary>
		/// A new empty deck is named from the fighter name plus the deck count plus one, so fighter
		/// X with 2 decks gets X3. At MaxNumDecks or more nothing is sent.
		/// </summary>
		public void AddDeck() {
			var fighterInfo = Model.ActiveFighter;
			int numDecks = fighterInfo.Decks.Count;

			if (numDecks >= Model.MaxNumDecks) {
				DialogModel.ShowGenericOkDialog("Max Number Decks Reached", "You reached the max number of decks!", "OK", null);
				return;
			}

			string fighterName = Model.ActiveFighter.FighterDefinition.Name;
			var deckRequest = new DeckInfo() {
				DeckName = string.Format("{0}{1}", fighterName, numDecks + 1),
				FighterName = fighterName,
				FighterInstanceId = fighterInfo.FighterInventoryItem.InstanceId,
				Cards = new List<CardInfo>()
			};

			//request for new deck

			DeckService.Instance.AddDeck(Model.ActiveFighter.InstanceId, deckRequest, (newDeckId) => {
				// The old active deck is marked inactive before the new one is built from the
				// returned id, added to the list and made active.
				Model.ActiveFighter.ActiveDeck.IsActive = false;
				//create the deck info!!!
				var deckInfo = DeckService.Instance.GetDeckInfoForFighter(deckRequest.FighterInstanceId,
				                                                          deckRequest.FighterName,
				                                                          newDeckId,
				                                                          fighterInfo.Cards);
				Model.ActiveFighter.Decks.Add(deckInfo);
				Model.ActiveDeck.Value = deckInfo; //make sure that the view get's the correct deck
				DeckUpdateEventBuilder.DeckUpdateEventCLYDE(Model.ActiveFighter, deckInfo);
				View.PopulateViewData();
			}, (error) => {
				DialogModel.ShowTryAgainLaterDialog(error);
			});
		}

		/// <summary>
		/// Refused while the fighter has only one deck; otherwise it waits for a yes in the dialog.
		/// </summary>
		public void DeleteActiveDeck() {
			if (Model.ActiveFighter.Decks.Count > 1) {
				DialogModel.ShowGenericYesNoDialog("Delete Deck?",
				                                   "Are you sure you want to delete this deck? This can not be undone.",
				                                   "YES",
				                                   "NO", (yes) => {
					if (yes) {
						Model.ActiveFighter.DeleteActiveDeck(() => {
							Model.ActiveDeck.Value = Model.ActiveFighter.ActiveDeck;
							// UpdateDeck passes forceRefresh, so the grid is rebuilt even if the
							// same DeckInfo is still active.
							UpdateDeck();
							View.PopulateViewData();
						}, (error) => {
							DialogModel.ShowTryAgainLaterDialog(error);
						});
					}
				}
				);
			}
			else {
				DialogModel.ShowGenericOkDialog("Last deck", "You can't delete the last deck of a fighter", "OK", null);
			}
		}

		/// <summary>
		/// Only the model changes here; nothing is saved until ApplyChanges.
		/// </summary>
		public void ClearDeck() {
			Model.ClearActiveDeck();
			UpdateDeck();
		}

		public void AutoFillDeck() {
			var activeDeck = Model.ActiveDeck.Value;
			if (activeDeck == null) {
				return;
			}
		}

		/// <summary>
		/// Checks the edited grid for duplicate ids, then checks every deck's size. Only after both
		/// pass does it copy the grid into the active deck and persist all of the fighter's decks.
		/// </summary>
		public void ApplyChanges(Action OnSuccess, Action<string> OnFail) {
			if (HasDuplicates()) {
				OnFail("DeckHasDuplicates");
				return;
			}

			if (!AreDecksFull()) {
				OnFail("Decks are not full!");
				return;
			}

			View.SingleDeckView.SetActiveDeckFromView();
			Model.ActiveFighter.PersistDecks(OnSuccess, OnFail);
		}

		public void ApplyChanges() {
			ApplyChanges(() => {
			}, (error) => {
				D.Error(error);
				DialogModel.ShowGenericOkDialog("Error", "There is something wrong with your deck, please try again.", "OK", null);
			});
		}

		/// <summary>
		/// Every deck of the active fighter must hold exactly MaxNumItemsInDeck cards, the deck being
		/// edited as its grid shows it. One short or one over fails the check.
		/// </summary>
		private bool AreDecksFull() {
			var decks = Model.ActiveFighter.Decks;

			foreach (var deck in decks) {
				// The deck being edited is matched by reference and counted from its grid. With a
				// max of 20, a grid holding 19 fails even if the saved list still holds 20.
				int count = deck == View.SingleDeckView.ActiveDeck ? View.SingleDeckView.ActiveDeckCollection.GridItems.Count : deck.Cards.Count;
				if (count != Model.MaxNumItemsInDeck) {
					return false;
				}
			}

			return true;
		}

		private bool HasDuplicates() {
			var cards = View.SingleDeckView.ActiveDeckCollection.GridItems.Select((view) => {
				return view.CardInfo;
			}).ToList();

			// Groups the grid's cards by CardId; any id that appears twice makes the result true.
			int duplicateCount = cards.GroupBy((card) => { return card.CardId; }).Where((group) => { return group.Count() > 1; }).Count();
			if (duplicateCount > 0) {
				return true;
			}
			return false;
		}

		public void UpdateDeck() {
			View.SingleDeckView.Initialize(Model.PlayerInfo, Model.ActiveDeck.Value, true);
		}

		public void OnDeckNextPagePressed() {
		}

		public void OnDeckPreviousPagePressed() {
		}

		// Callbacks

		private void ActiveDeckChanged(DeckInfo deckInfo) {
			View.DeckSelected(deckInfo);
		}

		/// <summary>
		/// A changed name is written to the active deck and saved through ApplyChanges. An unfull
		/// deck or duplicate cards therefore block the rename and restore the old name.
		/// </summary>
		private void DeckNameChanged(String newName) {
			if (Model.ActiveDeck.Value == null) {
				return;
			}


			var oldName = Model.ActiveDeck.Value.DeckName;
			if (newName != oldName) {
				Model.ActiveDeck.Value.DeckName = newName;

				ApplyChanges(() => { View.PopulateViewData();}, (error) => {
					Model.ActiveDeck.Value.DeckName = oldName;
					DialogModel.ShowTryAgainLaterDialog(error);
				});
			}
		}
	}
}
