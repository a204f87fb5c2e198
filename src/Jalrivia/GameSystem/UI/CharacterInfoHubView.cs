/*
 * Shows the selected fighter's details: lock state, fragment progress and level-up controls.
 * FighterSet rebuilds the whole layout from FighterInfo and the player's fragment list. It runs
 * when the panel filter activates this panel, after a fragment redemption and after a level-up.
 * Initialize must run first to supply the callbacks for switching panels, reporting an updated
 * fighter and asking for a fighter to be made active. RedeemFragment exchanges fragments and
 * refreshes the fighter from the backend, then waits for the reward panel to close before
 * redrawing and playing the unlock effect.
 */
namespace Jalrivia.GameSystem.UI
{
	using Jalrivia.GameSystem.Model;
	using Jalrivia.GameSystem.Services;
	using Jalrivia.Shared;
	using Jalrivia.Shared.Base;
	using Jalrivia.Shared.EventSystem;
	using Jalrivia.Shared.Extensions;
	using Jalrivia.Shared.Managers;
	using Jalrivia.Shared.Views.Components;
	using Jalrivia.GameSystem.Definitions;
	using UnityEngine;
	using UnityEngine.UI;
	using System;
	using System.Linq;
	
	public class CharacterInfoHubView : BaseMonoBehaviour, IAnimatablePanelFilterItem
	{
		public CanvasGroup CanvasGroup;
		public CharacterInfoWidget SelectedFighterInfo_01;
		public CharacterInfoScrollView InfoScroll;
		public Text MasteriesLabel;
		public Text WazaLabel;
		public Image LockImage;
		public Image MasteriesLock;
		public Image WazaLock;
		public GameObject StoreButtonParent;
        public GameObject FragementButtonParent;
		public GameObject FragmentParent;
		public Text FragmentCount;
		public Material DesaturateMaterial;
		public Button WazaButton;
		public Button MasteriesButton;
		public CharacterInfoLevelUpView LevelUpView;
		public ParticleSystem UnlockCharacterVFX;
		public ParticleSystem LevelUpVFX;

		public FighterInfo FighterInfo { get; set;}
		public FighterFragmentInfo FragmentInfo { get; set; }
		public Player PlayerInfo { get; set; }
		
		private CharacterBuilderModel CharacterBuilderModel;
		
		private Action<CharacterBuilderModel.eBuilderState> ChangeStateAction;
		private Action<FighterInfo> OnFighterUpdatedAction;
		private Action<FighterInfo> OnRequestNewFighterAction;
		
		protected override void OnEnable()
		{
			base.OnEnable();
		}
		
		protected override void OnDisable()
		{
			base.OnDisable();
		}
		
		public void Initialize(Action<CharacterBuilderModel.eBuilderState> changeState, Action<FighterInfo> onFighterUpdated, Action<FighterInfo> onRequestNewFighter)
		{
			ChangeStateAction = changeState;
			OnFighterUpdatedAction = onFighterUpdated;
			OnRequestNewFighterAction = onRequestNewFighter;
		}
		
		public void FighterSet()
		{
			// Removes the redemption listener, so the listener added in RedeemFragment fires once.
			// OnRedeemedFragment calls back into this method.
			Messenger.RemoveListener("RewardPanelDismissed", OnRedeemedFragment);

			//Setting up for references in model
			SelectedFighterInfo_01.FighterInfo = FighterInfo;
			InfoScroll.FighterInfo = FighterInfo;

			// Ownership means the fighter has an inventory item. The buttons and their locks are
			// exact opposites: the buttons appear only for an owned fighter that is not locked.
			bool owns = FighterInfo.InventoryItem != null;

			MasteriesButton.gameObject.SetActiveSafe(owns && FighterInfo.IsLockedFighter == false);
			WazaButton.gameObject.SetActiveSafe(owns && FighterInfo.IsLockedFighter == false);

			MasteriesLock.gameObject.SetActiveSafe(owns == false || FighterInfo.IsLockedFighter);
			WazaLock.gameObject.SetActiveSafe(owns == false || FighterInfo.IsLockedFighter);

			// Everything is hidden and the portrait material is reset, so nothing from the
			// previous fighter remains before the branches below turn parts back on.
			LockImage.gameObject.SetActiveSafe(false);
			FragmentParent.gameObject.SetActiveSafe(false);
			FragementButtonParent.gameObject.SetActiveSafe(false);
			StoreButtonParent.SetActiveSafe(false);

			SelectedFighterInfo_01.LargePortrait.material = null;

			int fighterId = FighterInfo.FighterId;
			// FragmentInfo is looked up again by FighterId in the player's list, which replaces
			// any value the controller set. It is null when the fighter has no fragments.
			FragmentInfo = FightingService.Instance.PlayerInfo.FighterFragments.Find(frag => frag.FighterInfo.FighterId == fighterId);

			if (FragmentInfo != null)
			{
				var current = (int)FragmentInfo.Count;
				var required = FragmentInfo.FragmentDefinition.Count;

				// An owned fighter shows its count and the fragment button only when it holds at
				// least one fragment.
				if (owns)
				{
					if (current > 0)
					{
						FragmentParent.gameObject.SetActiveSafe(true);
                        FragementButtonParent.gameObject.SetActive(true);
						FragmentCount.text = current.ToString();
					}
				}
				else
				{
					SelectedFighterInfo_01.LargePortrait.material = DesaturateMaterial;
					LockImage.gameObject.SetActiveSafe(true);

					// With 12 fragments of 10 required, the label reads 10/10 and the redeem
					// button shows. With 3 of 10, it reads 3/10 and the store button shows
					// instead.
					if (current >= required)
					{
						FragmentCount.text = string.Format("{0}/{1}", required, required);
						FragmentParent.gameObject.SetActive(true);
						FragementButtonParent.gameObject.SetActive(true);
					}
					else
					{
						StoreButtonParent.SetActiveSafe(true);
						FragmentCount.text = string.Format("{0}/{1}", current, required);
						FragmentParent.gameObject.SetActive(true);
					}
				}
			}
			else
			{
				FragmentParent.gameObject.SetActiveSafe(false);
                FragementButtonParent.gameObject.SetActive(false);
			}

			LevelUpView.gameObject.SetActiveSafe(owns);
			if (owns)
			{
				LevelUpView.UpdateFighterInfo(FighterInfo, OnLevelUp);
			}
			else
			{
                // For a fighter the player does not own, the store button appears whenever the
                // fragment button is not active in the hierarchy, including when no fragment info
                // exists.
                StoreButtonParent.SetActiveSafe(!FragementButtonParent.activeInHierarchy);

                SelectedFighterInfo_01.LargePortrait.material = DesaturateMaterial;
				LockImage.gameObject.SetActiveSafe(true);
			}

			// The waza label counts every card on the fighter, whether or not it is owned.
			WazaLabel.text = string.Format("WAZA CARDS ({0})", FighterInfo.Cards.Count);
		}

		//Button Actions
		public void GoToStore()
		{
			Singleton<ViewManager>.Instance.ShowPanel("pStorePanel", true);
		}
		
		public void RedeemFragment()
		{
			var fightingService = FightingService.Instance;
			// The success callback runs only after the exchange completes. Failures show a retry
			// dialog.
			fightingService.FragmentsExchange(FragmentInfo.ProductID, () => 
			{
				int fighterId = this.FighterInfo.FighterId;
				// The fighter is found by id in the player's refreshed list, and the method stops
				// with a dialog if it is absent.
				var existingFighter = fightingService.PlayerInfo.Fighters.Find(fighter => fighter.FighterId == fighterId);
                if (existingFighter == null)
                {
                    DialogModel.ShowTryAgainLaterDialog("We redeemed fragments for non existing fighter?!");
                    return;
                }

                fightingService.UpdateFighterFromBackend(existingFighter, fighter =>
				{
					FighterInfo = fighter;

					if (OnFighterUpdatedAction != null)
					{
						OnFighterUpdatedAction(fighter);
					}

					Messenger.Broadcast("FragmentRedeemed", "");
					// The listener is added after the broadcast, so the redraw and unlock effect
					// wait until the reward panel is dismissed.
					Messenger.AddListener("RewardPanelDismissed", OnRedeemedFragment);
					
				}, error => DialogModel.ShowTryAgainLaterDialog(error), true);
				
			}, error => DialogModel.ShowTryAgainLaterDialog(error));
		}

		public void GoToMasteries()
		{
			// ChangeStateAction is set only by Initialize, which must run before any button
			// action.
			ChangeStateAction(CharacterBuilderModel.eBuilderState.MasteryTree);
		}

		public void GoToWazaCards()
		{
			//If the fighter is the active fighter, let's just navigate to Waza Cards immediatly
			var fighterPreviewService = FighterPreviewService.Instance;
			// When the active preview already shows this fighter, the deck builder opens without
			// requesting a new fighter.
			if (fighterPreviewService.ActivePreview != null && fighterPreviewService.ActivePreview.Preview.FighterContext.Fighter.FighterId == FighterInfo.FighterId)
			{
				ChangeStateAction(CharacterBuilderModel.eBuilderState.DeckBuilder);
				return;
			}

			//Otherwise, let's request the new fighter to be loaded up
			if (OnRequestNewFighterAction != null)
			{
				// In the builder this is the controller's ActiveFighterSet.
				OnRequestNewFighterAction(FighterInfo);
			}

			//Go to the Waza Card screen
			ChangeStateAction(CharacterBuilderModel.eBuilderState.DeckBuilder);
		}
		
		public bool OnBackPressed()
		{
			// Because this always returns false, pressing back on the hub always returns the
			// builder to the fighter grid.
			return false;
		}
		
		private void OnRedeemedFragment()
		{
			FighterSet();
			UnlockCharacterVFX.Play();
		}
		
		private void OnLevelUp()
		{
			// Mastery effects are recalculated from the current nodes before the layout is
			// redrawn.
			FighterInfo.MasteriesEffectCalculator.UpdateEffectsMath(FighterInfo.MasteryNodes.Values.ToList());

			LevelUpVFX.Play();

			FighterSet();
		}
		
		
		#region IAnimatablePanelFilterItem
		
		public int FilterType { get; set; }
		public AnimatablePanel AnimatablePanel { get; set; }

		public void InitializeItem()
		{
		}
	
		public void Activated()
		{
			// The layout is rebuilt before input is allowed, so the panel never accepts clicks
			// while showing the previous fighter.
			FighterSet();
			CanvasGroup.interactable = true;
			CanvasGroup.blocksRaycasts = true;
		}
	
		public void Deactivated()
		{
			// Blocking raycasts as well keeps a hidden panel from catching clicks meant for the
			// panel shown over it.
			CanvasGroup.interactable = false;
			CanvasGroup.blocksRaycasts = false;
		}
	
		public void Animate(int state)
		{	
			// state is an eBuilderState value cast to int. For example, with FilterType 3
			// (CharacterInfoHub), a switch to DeckBuilder (0) makes isOn false and deactivates the
			// panel.
			bool isOn = state == FilterType;
			
			if(isOn)
			{
				Activated();
			}
			else
			{
				Deactivated();
			}
			AnimatablePanel.Animate(!isOn, null);
		}
	#endregion
	}
}
