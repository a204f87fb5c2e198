/*
 * Runs team selection with three grids: the team's slots, the player's own fighters and fighters
 * borrowed from friends. Initialize fills the slots, optionally loads friends through
 * SocialService, then fills both pick lists. Tapping a slot stores it in fighterToReplace and
 * opens the picker. Picking from either list writes that fighter into the slot, and
 * FightersSelected then reports the team through OnFightersSelected, closes the picker and
 * rebuilds both lists. A slot must be tapped before any list pick, since both pick handlers write
 * into fighterToReplace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.GameSystem.Definitions;
using ZalviDor.Common;

namespace Jalrivia.GameSystem.UI
{
	public class SelectTeamView : BaseMonoBehaviour
	{
		#region Properties

		public SelectFighterGrid SelectedFightersGrid;
		public SelectFighterGrid LocalFightersGrid;
		public SelectFighterGrid BorrowFightersGrid;
		public Button BorrowFightersButton;
		public Button LocalFightersButton;
		public DojoChallengeTeamStrengthView TeamStrengthView;
		public GameObject SelectFightersGameObject;
        public GameObject SelectFightersDetailsView;
		/// <summary>
		/// When false, no friend requests are made and the borrow grid and its toggle button stay
		/// hidden.
		/// </summary>
		public bool AllowBorrowFighter;

		/// <summary>
		/// Slot widget last tapped in the selected grid; it is set only in
		/// SelectedFightersGrid_ItemSelected and is kept after a pick.
		/// </summary>
		private CharacterInfoWidget fighterToReplace;
		private System.Action<List<FighterInfo>> onFighterSelected;
		protected Jalrivia.Shared.Views.Components.AnimatablePanel selectFightersAnimatablePanel;
        protected Jalrivia.Shared.Views.Components.AnimatablePanel selectFightersDetailsViewAnimatablePanel;
		private bool IsDefenders;
		/// <summary>
		/// The value "LocalFighter" means no friend's fighter is borrowed; the same value is the
		/// OwnerId compared against to tell the player's own fighters from borrowed ones.
		/// </summary>
		private string FriendToBorrow = "LocalFighter"; //id of the friend that i wanna borrow

		private List<SocialService.Friend> friendsAvailable;
		/// <summary>
		/// After both requests succeed, friendsAvailable also holds the cooldown friends, so they
		/// are listed but refused when picked because their owner is in this list.
		/// </summary>
		private List<SocialService.Friend> friendsOnCooldown;

		private SocialService socialService;

		public System.Action<List<FighterInfo>> OnFightersSelected {
			get{ return onFighterSelected;}
			set{ onFighterSelected = value;}
		}

		#endregion

		#region Monobehaviours

		protected virtual void Awake()
		{
			this.SelectedFightersGrid.ItemSelected += this.SelectedFightersGrid_ItemSelected;
			this.LocalFightersGrid.ItemSelected += this.LocalFightersGrid_ItemSelected;
			this.BorrowFightersGrid.ItemSelected += this.BorrowFightersGrid_ItemSelected;
			this.BorrowFightersButton.onClick.AddListener(this.OnShowBorrowFighters);
			this.LocalFightersButton.onClick.AddListener(this.OnShowLocalFighters);

			// Both panels are optional; when their objects are not assigned the panels stay null
			// and every open or close step below skips them.
			this.selectFightersAnimatablePanel = this.SelectFightersGameObject == null ? null : this.SelectFightersGameObject.GetComponent<AnimatablePanel>();
            this.selectFightersDetailsViewAnimatablePanel = this.SelectFightersDetailsView == null ? null : this.SelectFightersDetailsView.GetComponent<AnimatablePanel>();

			DeactivateGridSelectionButtons();
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			if (this.selectFightersAnimatablePanel != null)
			{
				this.selectFightersAnimatablePanel.Animate(true);
				this.SelectFightersGameObject.SetActiveSafe(false);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			this.SelectedFightersGrid.ItemSelected -= this.SelectedFightersGrid_ItemSelected;
			this.LocalFightersGrid.ItemSelected -= this.LocalFightersGrid_ItemSelected;
			this.BorrowFightersGrid.ItemSelected -= this.BorrowFightersGrid_ItemSelected;
			this.BorrowFightersButton.onClick.RemoveListener(this.OnShowBorrowFighters);
			this.LocalFightersButton.onClick.RemoveListener(this.OnShowLocalFighters);
		}

		#endregion

		#region Methods

		/***
		 * To generate a fighters team
		 */
		public virtual void Initialize(ref List<FighterInfo> team, int requiredCount, bool defending)
		{
            this.TeamStrengthView.Team = team;
            this.IsDefenders = defending;

            // Initialize the grids...
			this.SelectedFightersGrid.Initialize(team, requiredCount, () =>
            {
				if (AllowBorrowFighter)
				{
					socialService = SocialService.Instance;
					// Two chained requests; the grids are filled once they end. An error is logged
					// and leaves out the friends that its request would have brought.
					socialService.AvailableToBorrow(friends => //get every friend of the player that is available to borrow
					{
						// friendsAvailable holds the list passed back by the service, and the
						// cooldown friends are then appended to that same list.
						friendsAvailable = friends;
						socialService.OnCooldownFriends(coolDownFriends => 
						{
							friendsAvailable.AddRange(coolDownFriends);
							friendsOnCooldown = coolDownFriends;
		                    this.PopulateLocalFighterGrid();
		                    this.PopulateBorrowFighterGrid();
							// FightersSelected rebuilds both grids again and reports the starting
							// team to OnFightersSelected.
							FightersSelected();
						}, error =>
						{
							D.Error(error);
							// When only the cooldown request fails, no friend counts as on
							// cooldown, and the borrow grid still lists the available friends
							// because FightersSelected rebuilds it.
							friendsOnCooldown = new List<SocialService.Friend>();
							this.PopulateLocalFighterGrid();
							FightersSelected();
							return;
						});
					}, error => 
					{
						D.Error(error);
						friendsAvailable = new List<SocialService.Friend>();
						friendsOnCooldown = new List<SocialService.Friend>();
						this.PopulateLocalFighterGrid();
						FightersSelected();
						return;
					});
				}
				else
				{
					this.PopulateLocalFighterGrid();
					FightersSelected();
				}
            }, ElementDefinition.ElementType.None);

			// These two lines run as soon as SelectedFightersGrid.Initialize returns, which may be
			// before the friend requests answer.
			this.FriendToBorrow = "LocalFighter";
			this.BorrowFightersButton.gameObject.SetActiveSafe(!this.IsDefenders && AllowBorrowFighter);
		}

		/// <summary>
		/// Actual function that does all the resettings of things and is always accessible.
		/// </summary>
		public virtual void FightersSelected()
		{
			if (this.OnFightersSelected != null)
			{
                this.OnFightersSelected(this.SelectedFightersGrid.Fighters);
			}

            // Animate(true) goes with hiding a panel and Animate(false) with showing it, the same
            // pairing used throughout this class.
            if (this.selectFightersAnimatablePanel != null)
            {
                this.selectFightersAnimatablePanel.Animate(true);
                this.SelectFightersGameObject.SetActiveSafe(false);
            }

            if (this.selectFightersDetailsViewAnimatablePanel != null)
            {
                this.selectFightersDetailsViewAnimatablePanel.Animate(false);
            }

            // Rebuilding after every change keeps the local list free of fighters already placed
            // in a slot.
            this.PopulateBorrowFighterGrid();
            this.PopulateLocalFighterGrid();

			this.DeactivateGridSelectionButtons();
		}

        /// <summary>
        /// Toggle heal fighter dialog if not populated.
        /// </summary>
        public void HealFighterSelected()
        {
            // The dialog opens only when at least one slot is filled; it heals the fighter in the
            // slot last tapped, or else the first entry of the slot list.
            if (this.SelectedFightersGrid.Fighters.Any(Fighter => Fighter != null))
            {
				ViewManager.Instance.ShowDialog("Dialogs/HealFighterDialog", dialog =>
				{
                    var healFighterView = dialog.GetComponent<HealFighterView>();
                    healFighterView.gameObject.SetActiveSafe(true);
                    healFighterView.Initialize(
						this.fighterToReplace == null ? this.SelectedFightersGrid.Fighters.FirstOrDefault() // Fighter Currently selected
                        : this.fighterToReplace.FighterInfo, //Fighter selected to swap
                        this.SelectedFightersGrid, // The grid from which we draw the fighter
                        this.SelectedFightersGrid.Fighters); // All the members
				});
			}
		}

		/// <summary>
		/// Handles whenver a SelectteamGIridItem is selected (different item)
		/// </summary>
		/// <param name="obj"></param>
		protected virtual void SelectedFightersGrid_ItemSelected(FillableGridItem obj)
		{
			// The "no more fighters" dialog needs borrowing allowed and both lists empty. With
			// borrowing off and an empty local list, the next branch calls OnShowBorrowFighters,
			// which falls back to the local list.
			if (this.LocalFightersGrid.Fighters.Count == 0 && AllowBorrowFighter && this.BorrowFightersGrid.Fighters.Count == 0)
			{
				DialogModel.ShowGenericOkDialog("NO MORE FIGHTERS", "You have no more fighters to swap in", "OK");
			} 
			else if (obj.Selected.Value)
			{
				if (this.LocalFightersGrid.Fighters.Count == 0)
				{
					this.OnShowBorrowFighters();
				}
				else
				{
                    this.OnShowLocalFighters();
				}

				//Fighter removal button
                this.fighterToReplace = obj as CharacterInfoWidget;

                if (this.selectFightersAnimatablePanel != null)
                {
                    this.SelectFightersGameObject.SetActiveSafe(true);
                    this.selectFightersAnimatablePanel.Animate(false);
                }

                if (this.selectFightersDetailsViewAnimatablePanel != null)
                {
                    this.selectFightersDetailsViewAnimatablePanel.Animate(true);
                }
			}
			else
			{
                this.FightersSelected();
			}
		}

		/// <summary>
		/// Will populate the local fighter grid...
		/// </summary>
		private void PopulateLocalFighterGrid()
		{
			// ToList gives a separate list, so removing the placed fighters below leaves
			// PlayerInfo.Fighters untouched. For owned fighters A, B and C with slots holding B
			// and nothing, the grid gets A and C.
			List<FighterInfo> fighterInfos = Jalrivia.GameSystem.Services.FightingService.Instance.PlayerInfo.Fighters.ToList();

			List<FighterInfo> selected = this.SelectedFightersGrid.Fighters;
			for (int i = 0; i < selected.Count; ++i)
			{
				if (selected[i] == null)
				{
					continue;
				}

				// Matching is by FighterId, so every copy of a placed fighter is removed; empty
				// slots are skipped.
				fighterInfos.RemoveAll(x => x.FighterId == selected[i].FighterId);
			}

			this.LocalFightersGrid.Initialize(fighterInfos, fighterInfos.Count, () => { }, ElementDefinition.ElementType.None);
		}

		private void PopulateBorrowFighterGrid()
		{
			// Defending teams and views without borrowing leave the borrow grid as it was.
			if (AllowBorrowFighter && !IsDefenders){
                var fighterInfos = new List<FighterInfo>();
				// Each friend adds exactly one fighter, so the grid holds as many entries as
				// friendsAvailable.
				for (int i = 0; i < friendsAvailable.Count; ++i){
					FighterInfo fighter = friendsAvailable[i].fighter;
                    fighterInfos.Add(fighter);
				}
				this.BorrowFightersGrid.Initialize(fighterInfos, fighterInfos.Count, () => { }, ElementDefinition.ElementType.None);
			}
		}

		private void DeactivateGridSelectionButtons()
		{
			this.LocalFightersButton.gameObject.SetActiveSafe(false);
			this.BorrowFightersButton.gameObject.SetActiveSafe(false);
		}

		/// <summary>
		/// Swaps one of the player's own fighters into the last tapped slot. If that slot held a
		/// borrowed fighter, FriendToBorrow resets so another friend can be borrowed; the reset
		/// comes before the lock check, so it stays even when a locked fighter is refused and the
		/// slot keeps its fighter.
		/// </summary>
		private void LocalFightersGrid_ItemSelected(FillableGridItem obj)
		{
			// This appears to swap fighters here as it removes the fighter that was previously in the slot
			CharacterInfoWidget replacement = obj as CharacterInfoWidget;

			//Handle multiple borrowed fighter
			if (this.fighterToReplace.FighterInfo != null && this.fighterToReplace.FighterInfo.OwnerId != "LocalFighter")
			{
				this.FriendToBorrow = "LocalFighter";
			}

			if (replacement.FighterInfo.IsLockedFighter)
			{
				DialogModel.ShowGenericOkDialog("Already Locked", "This fighter is aleardy locked in a mode. Finish the attack first", "OK");
				return;
			}

			this.fighterToReplace.FighterInfo = replacement.FighterInfo;
			this.TeamStrengthView.Team = this.SelectedFightersGrid.Fighters;
			this.FightersSelected();
		}

		/// <summary>
		/// Allows at most one borrowed fighter: a pick goes through when no friend is borrowed,
		/// when the slot is empty, or when the slot already holds a borrowed fighter. With
		/// FriendToBorrow set to a friend's id and the slot holding the player's own fighter, the
		/// pick is ignored.
		/// </summary>
		private void BorrowFightersGrid_ItemSelected(FillableGridItem obj)
		{
			//Filter by which friends can be borrowed
			if (this.FriendToBorrow == "LocalFighter" || this.fighterToReplace.FighterInfo == null 
			    || this.fighterToReplace.FighterInfo.OwnerId != "LocalFighter")
			{
				CharacterInfoWidget replacement = obj as CharacterInfoWidget;

				//if fighter to be borrowed is in cooldown then, not available
				if (!this.friendsOnCooldown.Any(x => x.fighter.OwnerId == replacement.FighterInfo.OwnerId))
				{
					// Only a friend whose owner id matches no cooldown entry is placed, and others
					// are ignored with no message; the new owner id is then recorded so later
					// borrow picks follow the one-friend rule above.
					this.fighterToReplace.FighterInfo = replacement.FighterInfo;
					this.FriendToBorrow = replacement.FighterInfo.OwnerId;
					this.TeamStrengthView.Team = this.SelectedFightersGrid.Fighters;
					this.FightersSelected();
				}
			}
		}

		public void OnShowLocalFighters(){
			this.LocalFightersGrid.gameObject.SetActiveSafe(true);
			this.BorrowFightersGrid.gameObject.SetActiveSafe(false);
			this.LocalFightersButton.gameObject.SetActiveSafe(false);
			this.BorrowFightersButton.gameObject.SetActiveSafe(this.AllowBorrowFighter);
		}

		public void OnShowBorrowFighters(){
			if (this.AllowBorrowFighter){
				this.LocalFightersGrid.gameObject.SetActiveSafe(false);
				this.BorrowFightersGrid.gameObject.SetActiveSafe(true);
				this.LocalFightersButton.gameObject.SetActiveSafe(true);
				this.BorrowFightersButton.gameObject.SetActiveSafe(false);
			}else{
				this.OnShowLocalFighters();
			}
		}

		#endregion
	}
}
