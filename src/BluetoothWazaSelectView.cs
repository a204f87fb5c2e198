/*
 * Deck selection page shown before a Bluetooth battle. Its 60-count title frame and its Decide
 * button both lead to GotoBattle. On focus it gets the chosen fighter, either refreshed from the
 * backend in an asynchronous callback or, with dummy data, with a built deck added. It then shows
 * one panel per deck, selects the active deck and fills the card views through
 * UpdateDeckCardPanel. Clicking a panel refills the cards, and GotoBattle stores the chosen deck
 * on the controller and starts the battle.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;
using Jalrivia.Shared.Managers;
using Jalrivia.GameSystem.UI;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.Services;
using ZalviDor.ElbeTo;

public class BluetoothWazaSelectView : BluetoothViewBase
{
	public Text mainDeckTextUI;

	public List<BluetoothDeckPanel> deckPanels;
	/// <summary>
	/// Panel of the deck whose cards are shown; its Index picks the deck out of fighter.Decks.
	/// </summary>
	BluetoothDeckPanel SelectedDeckPanel;

	public GameObject deckCardRoot;
	public GameObject deckButton_on;
	public GameObject deckButton_off;
	public GameObject deckButtonRoot;
	public GameObject cardPrefab;
	/// <summary>
	/// Null until a focus fills it; on the backend path it is set only inside the callback.
	/// </summary>
	FighterInfo fighter = null;
	public GameObject deckPanelRoot;
	
	List<CardView> cardList = new List<CardView>();
	
	
	public override void Initialize(BluetoothController controller)
	{
		base.Initialize(controller);

		// タイトル.
		this.CreateBluetoothFrame ("Deck Select", string.Empty, 60);
				
		// 下部のボタンを作成.
		this.CreateBluetoothBottomButton("Decide", GotoBattle, true);
	}

	public override void OnFocused (int index)
	{
		if(Controller.Model.IsDummyUsed == false)
		{
			FightingService.Instance.UpdateFighterFromBackend(Controller.selectedFighter,
				(callbackFighter) => { 
					fighter = callbackFighter;
					mainDeckTextUI.text = callbackFighter.ActiveDeck.DeckName;

					// Panels beyond the deck count are hidden: with 3 panels and 2 decks, panel 2
					// is turned off.
					for(int i = 0; i < deckPanels.Count; ++i)
					{
						if(callbackFighter.Decks.Count <= i)
						{
							deckPanels[i].gameObject.SetActive(false);
						}
						else
						{
							deckPanels[i].gameObject.SetActive(true);
							deckPanels[i].Setup(i, this, callbackFighter.Decks[i].DeckName, callbackFighter.Decks[i].IsActive);
							if(callbackFighter.Decks[i].IsActive == true)
							{
								// If several decks report active, the last one wins.
								SelectedDeckPanel = deckPanels[i];
							}
						}
					}

					var fighterCardInfos = callbackFighter.ActiveDeck.Cards;

					// リストをUIに更新.
					if(cardList.Count == 0)
					{
						// Card views are created on the first focus, one per card of the
						// active deck, and are reused afterwards.
						foreach (var fighterCardInfo in fighterCardInfos)
						{
							var cardObj = GameObject.Instantiate(cardPrefab) as GameObject;
							cardObj.transform.SetParent(deckCardRoot.transform, false);
							CardView cardView = cardObj.GetComponent<CardView>();
							cardList.Add(cardView);
						}
					}
					UpdateDeckCardPanel();
					// The deck toggle button is only offered when there is more than one deck to
					// choose from.
					deckButtonRoot.SetActive(callbackFighter.Decks.Count > 1);
				},
				(errorMsg) => {});
		}
		else
		{
			fighter = Controller.selectedFighter;
			// The built deck is added to the fighter's own deck list, and the first deck is marked
			// active so the panel loop below selects it.
			fighter.Decks.Add(BattleCoreMain.BuildDeck(fighter.FighterDefinition.InGameId));
			fighter.Decks[0].IsActive = true;
			mainDeckTextUI.text = "Deck1";
			
			var fighterCardInfos = fighter.ActiveDeck.Cards;
			
			for(int i = 0; i < deckPanels.Count; ++i)
			{
				if(fighter.Decks.Count <= i)
				{
					deckPanels[i].gameObject.SetActive(false);
				}
				else
				{
					deckPanels[i].gameObject.SetActive(true);
					deckPanels[i].Setup(i, this, "Deck1", fighter.Decks[i].IsActive);
					if(fighter.Decks[i].IsActive == true)
					{
						SelectedDeckPanel = deckPanels[i];
					}
				}
			}
			
			// リストをUIに更新.
			if(cardList.Count == 0)
			{
				// Same first-focus creation as the backend path. Later focuses reuse these views.
				foreach (var fighterCardInfo in fighterCardInfos)
				{
					var cardObj = GameObject.Instantiate(cardPrefab) as GameObject;
					cardObj.transform.SetParent(deckCardRoot.transform, false);
					CardView cardView = cardObj.GetComponent<CardView>();
					cardList.Add(cardView);
				}
			}
			UpdateDeckCardPanel();
		}

		// On the backend path this runs right after the request is sent, so on a first focus
		// fighter can still be null here and the callback sets the button instead.
		if(fighter != null)
			deckButtonRoot.SetActive(fighter.Decks.Count > 1);
		base.OnFocused(index);
	}

	public void OnDeckPanelClicked(BluetoothDeckPanel selectedDeck)
	{
		for(int i = 0; i < deckPanels.Count; ++i)
		{
			if(deckPanels[i] == selectedDeck)
			{
				deckPanels[i].checkObject.SetActive(true);
				SelectedDeckPanel = deckPanels[i];
				UpdateDeckCardPanel();
			}
			else
			{
				deckPanels[i].checkObject.SetActive(false);
			}
		}
	}

	void UpdateDeckCardPanel()
	{
		// Needs SelectedDeckPanel set. Missing card views are created for the selected deck's
		// cards.
		mainDeckTextUI.text = SelectedDeckPanel.deckTextUI.text;
		
		// リストをUIに更新.
		while(cardList.Count < fighter.Decks[SelectedDeckPanel.Index].Cards.Count)
		{
			var cardObj = GameObject.Instantiate(cardPrefab) as GameObject;
			cardObj.transform.SetParent(deckCardRoot.transform, false);
			cardList.Add(cardObj.GetComponent<CardView>());
		}
		// Only the first Count views get a card. Views are added but never removed, so the list
		// grows to the largest deck shown.
		for(int i = 0; i < fighter.Decks[SelectedDeckPanel.Index].Cards.Count; ++i)
		{
			var cardInfo = fighter.Decks[SelectedDeckPanel.Index].Cards[i];
			cardList[i].GridObject = cardInfo;
			cardList[i].Initialize();
		}

		foreach(var deckPanel in deckPanels)
		{
			// Check marks follow SelectedDeckPanel, so only the panel of the shown deck is marked.
			deckPanel.checkObject.SetActive(deckPanel == SelectedDeckPanel);
		}
	}

	public void GotoBattle()
	{
		// Before the backend callback has filled the page, the fighter's active deck is taken.
		Controller.selectedDeck = fighter != null && SelectedDeckPanel != null ? fighter.Decks[SelectedDeckPanel.Index] : Controller.selectedFighter.ActiveDeck;
		// The countdown is stopped first because its finish callback also leads here through
		// OnCountDownFinished.
		Controller.View.bluetoothFrame.StopCountDown();
		Controller.ShiftBattle();
	}
	
	protected override void OnCountDownFinished()
	{
		this.GotoBattle();
	}

	public void ToggleDeck()
	{
		deckPanelRoot.SetActive(!deckPanelRoot.activeSelf);
		// The on and off buttons read the root's state after the flip, so exactly one of them
		// shows.
		deckButton_on.SetActive(deckPanelRoot.activeSelf);
		deckButton_off.SetActive(!deckPanelRoot.activeSelf);
	}

}
