using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.GameSystem.Services;

using ZalviDor.GameSystem.FighterCloning;

namespace Jalrivia.GameSystem.UI
{
    /// <summary>
    /// Event version of the fighter picker. The team holds a single fighter, taken from the
    /// player's own roster or borrowed from a friend, and every pick is sent to LiveEventsService
    /// as a one-fighter team.
    /// </summary>
    public class LiveEventSelectFighterView : SelectFighterView
    {
        #region public declarations
        /// <summary>
        /// The background for the current event
        /// </summary>
        public Image EventBackground;

        /// <summary>
        /// The fighters from the current player
        /// </summary>
        public SelectFighterGrid LocalFightersGrid;

        /// <summary>
        /// The fighters from the friend, available for borrow
        /// </summary>
        public SelectFighterGrid BorrowFightersGrid;

        /// <summary>
        /// The SelectFighterView doesn't inherits from an AnimatableView, so we need to have a reference to the
        /// Animatable version of the select fighters page, so we can animate it in response to fighters being selected
        /// </summary>
        public Jalrivia.Shared.Views.Components.AnimatablePanel selectFightersAnimatablePanel;

        /// <summary>
        /// In addition to the above reference, we also have a reference to the select figher details page, so we can aniamte that too
        /// </summary>
        public Jalrivia.Shared.Views.Components.AnimatablePanel selectFightersDetailsViewAnimatablePanel;
        /// <summary>
        /// The button that triggers the local fighters view
        /// </summary>
        public Button LocalFightersButton;
        /// <summary>
        /// The button that triggers the borrow fighters view
        /// </summary>
        public Button BorrowFightersButton;
        /// <summary>
        /// Allow or not to choose a friend fighter
        /// </summary>
        public bool AllowBorrowFighter;
        #endregion

        #region private declarations
        private CharacterInfoWidget fighterToReplace;
        private List<Services.SocialService.Friend> friendsAvailable;
        private Services.SocialService socialService;
        /// <summary>
        /// "LocalFighter" means no friend fighter is in use; otherwise this holds the OwnerId of
        /// the borrowed fighter. A borrow pick is accepted only while it holds this marker, the
        /// slot is empty, or the slot already holds a friend fighter.
        /// </summary>
        private string FriendToBorrow = "LocalFighter";
        #endregion

        #region properties
        /// <summary>
        /// The LiveEvent Node selected by previous interaction with other screens
        /// </summary>
        /// <value>The selected node.</value>
        public LiveEventNode SelectedNode { get; set; }
        /// <summary>
        /// The PlayerInfo of current player (this shouldn't change, so we can reuse it between requests if we just store it)
        /// </summary>
        /// <value>The player info.</value>
        public PlayerInfo PlayerInfo { get; set; }
        /// <summary>
        /// The list of player's fighters
        /// </summary>
        public List<FighterInfo> UserFighters { get; set; }
        /// <summary>
        /// The list of opponents' fighters
        /// </summary>
        public List<FighterInfo> Opponents { get; set; }
        #endregion

        #region mehotds
        //We have to override the widget initializes for FighterGrid_ItemSelected simply so that we can store off the widget
        protected override void Awake()
        {
            base.Awake();

            // Every handler added here is removed in OnDestroy; keep the two lists in step.
            LocalFightersGrid.ItemSelected += LocalFightersGrid_ItemSelected;
            BorrowFightersGrid.ItemSelected += BorrowFightersGrid_ItemSelected;
            BorrowFightersButton.onClick.AddListener(OnShowBorrowFighters);
            LocalFightersButton.onClick.AddListener(OnShowLocalFighters);

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            LocalFightersGrid.ItemSelected -= LocalFightersGrid_ItemSelected;
            BorrowFightersGrid.ItemSelected -= BorrowFightersGrid_ItemSelected;
            BorrowFightersButton.onClick.RemoveListener(OnShowBorrowFighters);
            LocalFightersButton.onClick.RemoveListener(OnShowLocalFighters);
        }


        /// <summary>
        /// Initialize the event select fighters page, based on the Node selected by the user from another page
        /// </summary>
        /// <param name="playerInfo">Player info.</param>
        public override void Initialize(PlayerInfo playerInfo)
        {
            //Set our initial values, including saving off the Player Info
            base.Initialize(playerInfo);

            //Set the sprite for the current event
            if(EventBackground != null) {
                EventBackground.sprite = SelectedNode.LiveEvent.Definition.GetImage();
            }

            //We need to reset the SelectedFighterInfo, as it's never reset when display the LiveEvent version
            UserFighterInfo.FighterInfo = null;

            //Now, populate the team grid and then pass a callback that will setup local defined variables on success
            TeammateGrid.Initialize(UserFighters, 1,
                () =>
                {
                    if(AllowBorrowFighter)
                    {
                        //Initialize the Borrow Fighter List based on what SocialService has cached
                        socialService = Services.SocialService.Instance;
                        // The friends list arrives asynchronously and the cooldown friends come in
                        // a second, nested request. friendsAvailable stays null until the first
                        // reply; PopulateBorrowFighterGrid treats null as an empty list.
                        socialService.AvailableToBorrow(friends =>
                        {
                            friendsAvailable = friends;

                            //Add the Friends that have abilities on Cooldown too
                            socialService.OnCooldownFriends(
                                coolDownFriends =>
                                {
                                    // Friends on cooldown are listed too; whether one may be used
                                    // is decided later by FriendReadyToLock when it is picked.
                                    friendsAvailable.AddRange(coolDownFriends);
                                },
                                error =>
                                {
                                    D.Error(error);
                                });
                        },
                        error =>
                        {
                            D.Error(error);
                        });
                    }

                    //Set the initial opponent used when selecting fighters
                    FriendToBorrow = "LocalFighter";
                    SelectActiveFight(SelectedNode.FightersForNode);

                    // Always opens on the own-fighters tab, even when borrowing is allowed.
                    OnShowLocalFighters();

                    //There's no way to know at this moment there are one or 5 available widgets
                    //for a team, so, set the first one as if was selected, to make PopulateLocalFighterGrid work
                    TeammateGridPopulated();
                },
                Jalrivia.GameSystem.Definitions.ElementDefinition.ElementType.None
            );
        }

        /// <summary>
        /// Called to provide the information needed for the battle
        /// </summary>
        /// <param name="OnSuccess">On success.</param>
        /// <param name="OnFail">On fail.</param>
        protected override void SetContext(System.Action OnSuccess, System.Action<string> OnFail)
        {
            // Read from the slot display, not from UserFighters. If nothing is picked, the battle
            // does not start and neither OnSuccess nor OnFail is called.
            selectedFighter = UserFighterInfo.FighterInfo;
            if (selectedFighter == null)
            {
                DialogModel.ShowGenericOkDialog(
                    "No fighter selected",
                    "You must select a fighter before beginning!", "OK", null);
                return;
            }

            //We only have one stage per event, so we should be able to get it straight off the node
            if (SelectedNode.LiveEvent.ActiveDetails != null)
            {
                // Without active details, a random stage from StageMap is used and the battle
                // duration below falls back to 99.
                StageName = SelectedNode.LiveEvent.ActiveDetails.Definition.StageName;
            }
            else
            {
                StageName = RandomService.Instance.RandomValue(Jalrivia.GameSystem.DataAccess.GameDataStore.Instance.StageMap.Values.ToList()).InGameName;
            }

            //Finally, set the callback for when the SetContext succeeds to also set HPLost on the Player before loading battle
            base.SetContext(
                () =>
                {

                    //Now, populate the context to send to the combat
                    context.BattleDuration = SelectedNode.LiveEvent.ActiveDetails == null ? 99f :
                        SelectedNode.LiveEvent.ActiveDetails.Definition.BattleDuration;
                    context.LiveEvent = SelectedNode.LiveEvent;

                    //Load the correct combat scene
                    context.Origin = BtlCombatRequestContext.Origins.LIVE_EVENTS;

                    //We need to set the player's name for supports
                    context.Fighters[1].DisplayName = context.Fighters[1].Fighter.FighterDefinition.Name;
                    OnSuccess();
                },
                OnFail
            );
        }

        /// <summary>
        /// Used by the LiveEventsView to set up the correct view
        /// </summary>
        /// <param name="selectedEvent">Selected node.</param>
        /// <param name="attackers">Full list of player's previously locked attackers.</param>
        public void Activate(LiveEventNode selectedEvent, List<FighterInfo> attackers)
        {
            // A null list becomes an empty one so Count and Clear need no checks. A non-null list
            // is kept by reference and is later cleared in place by the grid selection handlers.
            if (attackers != null)
            {
                UserFighters = attackers;
            }
            else
            {
                UserFighters = new List<FighterInfo>();
            }

            gameObject.SetActiveSafe(true);
            SelectedNode = selectedEvent;
            Opponents = selectedEvent.FightersForNode.ToList();
            // The opponent is the node's first fighter, restored to full HP on every activation so
            // damage from an earlier fight does not carry over. FightersForNode needs at least one
            // entry.
            selectedOpponent = selectedEvent.FightersForNode[0];
            selectedOpponent.FighterHPCurrent = selectedOpponent.FighterHPMax;

            // PlayerInfo must be assigned before Activate; it goes straight to Initialize.
            Initialize( PlayerInfo );
        }

        protected override void SetAIDifficulty()
        {
            // Clamped to 0..1, e.g. 1.4 becomes 1 and -0.2 becomes 0.
            context.Fighters[1].OutGameDifficultyNormalized = Mathf.Clamp01(SelectedNode.LiveEvent.Definition.AIDifficultyNormalized);
            if (SelectedNode.LiveEvent.ActiveDetails != null)
            {
                context.Fighters[1].AIActionOverride = SelectedNode.LiveEvent.ActiveDetails.Definition.ClassicAIActionId;
                context.Fighters[1].AIManagementOverride = SelectedNode.LiveEvent.ActiveDetails.Definition.ClassicAIManageId;
            }
        }

        /// <summary>
        /// Widget i is paired with DetailsList[i]. DetailsList needs at least as many entries as
        /// there are widgets, and each widget must be a LiveEventDetailsItem.
        /// </summary>
        private void InitializeWidgets(List<CharacterInfoWidget> widgets)
        {
            for (int i = 0; i < widgets.Count; i += 1)
            {
                var widget = widgets[i] as LiveEventDetailsItem;
                widget.Details = SelectedNode.LiveEvent.DetailsList[i].Definition;
            }
        }

        /// <summary>
        /// Populates the local fighter grid, removing any fighters that are selected in the squad from the list.
        /// </summary>
        private void PopulateLocalFighterGrid()
        {
            //Get the list of fighters
            var resultingList = FightingService.Instance.PlayerInfo.Fighters.ToList();

            //Remove any selected fighters from that list.
            var selected = TeammateGrid.Fighters;
            for (int i = 0; i < selected.Count; i += 1)
            {
                if (selected[i] == null)
                {
                    continue;
                }

                // Removes every roster entry sharing the FighterId, so the fighter already in the
                // team is not offered again. Empty slots are skipped.
                resultingList.RemoveAll(x => x.FighterId == selected[i].FighterId);
            }

            //Finally, init the list.
            LocalFightersGrid.Initialize(resultingList, resultingList.Count, () => { }, Jalrivia.GameSystem.Definitions.ElementDefinition.ElementType.None);
        }

        /// <summary>
        /// Populates the friend fighters grid.
        /// </summary>
        private void PopulateBorrowFighterGrid()
        {
            if(AllowBorrowFighter)
            {
                //Get the list of friend fighters
                var resultingList = new List<FighterInfo>();
                if (friendsAvailable != null)
                {
                    for (var i = 0; i < friendsAvailable.Count; i += 1)
                    {
                        var newFighter = friendsAvailable[i].fighter;
                        resultingList.Add(newFighter);
                    }
                }

                //Finally, init the list.
                BorrowFightersGrid.Initialize(resultingList, resultingList.Count, () => { }, Jalrivia.GameSystem.Definitions.ElementDefinition.ElementType.None);
            }
        }

        /// <summary>
        /// Called after the user makes a selection to pick the first available fighters and initialize combat
        /// </summary>
        private void SelectActiveFight(List<FighterInfo> enemyFighters)
        {
             // Slot 0 holds the single event fighter. TeammateGrid.Fighters must be non-empty,
             // though the entry may be null before anything is picked.
             UserFighterInfo.FighterInfo = TeammateGrid.Fighters[0]; //we always want to choose fighter 1 in the first selectFighterGrid widget
            OpponentInfo.FighterInfo = enemyFighters[0];

            //Set fighter comparison if there's fighters to show
            if (UserFighters.Count > 0)
            {
                SetFightersForComparison();
            }
            else
            {
                // With no fighters to compare, the slider sits at the midpoint.
                ComparisonWidget.ComparisonSlider.normalizedValue = .5f;
            }

            //Make sure we assign AN ACTUAL FIGHTERCLONE.
            FighterClone referencedClone = null;
            // If the event's CloneName has no entry in OtherClones, the opponent keeps its current
            // clone.
            if (FighterCloningService.Instance.OtherClones.TryGetValue(SelectedNode.LiveEvent.Definition.CloneName,
                                                                       out referencedClone))
            {
                selectedOpponent.Clone.Value = referencedClone;
                AssignOpponentClone(selectedOpponent);
            }
        }

        /// <summary>
        /// For live events we have to override the FighterGrid_ItemSelected
        /// Why? The views we're using to animate on and off the screen are different then the SelectFighterView
        /// So, when fighters are selected, different animatables need to be displayed.
        /// </summary>
        /// <param name="obj">Object.</param>
        protected override void FighterGrid_ItemSelected(Jalrivia.Shared.Views.Components.FillableGridItem obj)
        {
            var service = LiveEventsService.Instance;

            ShowSelectFighterGrid(obj);
        }

        private void ShowSelectFighterGrid(Jalrivia.Shared.Views.Components.FillableGridItem obj)
        {
            //This will set the selection accordingly
            base.FighterGrid_ItemSelected(obj);

            // Remembers the clicked slot. Both grid selection handlers write the picked fighter
            // into it, so a slot has to be clicked before a fighter is picked.
            fighterToReplace = obj as CharacterInfoWidget;

            //No listeners in this view, so we'll need to custom animate the view according
            //to what sort of widget is selected
            if (selectFightersAnimatablePanel != null)
            {
                // The two panels get opposite values, so for a given selection state only one of
                // them animates on.
                selectFightersAnimatablePanel.Animate(!obj.Selected.Value); //we want to animate to the opposite of what it currently holds
            }
            if (selectFightersDetailsViewAnimatablePanel != null)
            {
                selectFightersDetailsViewAnimatablePanel.Animate(obj.Selected.Value);
            }

            // Both lists are rebuilt on every slot click, so the own-fighters list drops whatever
            // is now in the team.
            PopulateLocalFighterGrid();
            PopulateBorrowFighterGrid();
        }

        private void FightersSelected(FighterInfo aSelectedFighter)
        {
            //The 'back' must be pressed to clear the selected fighters when we switch out
            if (selectFightersAnimatablePanel != null)
            {
                selectFightersAnimatablePanel.Animate(true);
            }
            if (selectFightersDetailsViewAnimatablePanel != null)
            {
                selectFightersDetailsViewAnimatablePanel.Animate(false);
            }

            // Order matters: the service's attackers are cleared first, then a one-fighter team is
            // locked, and only then are the views refreshed from GetAttackers, so the grid shows
            // what the service holds.
            var eventService = LiveEventsService.Instance;

            //This seems a bit roundabout but the only way to refresh the view is to clear the attackers array and then ask live services to lock in a new team.
            eventService.ClearAttackers(() =>
            {
                //Init a fighter list with only our targeted fighter         
                var fightersToBeLocked = new List<FighterInfo>();
                fightersToBeLocked.Add(aSelectedFighter);

                //Reset attackers
                eventService.LockTeam(fightersToBeLocked, SelectedNode.LiveEvent, () =>
                {
                    //Finally, update the views using eventService current attackers 
                    //this makes sure they're in the correct order that we sent them in
                    var lockedFighters = eventService.GetAttackers();
                    // GetAttackers must return at least one fighter here; First throws on an empty
                    // sequence.
                    UserFighterInfo.FighterInfo = lockedFighters.First<FighterInfo>();
                    TeammateGrid.RefreshList(lockedFighters, () =>
                    {
                        // UserFighters is replaced only once the grid refresh completes.
                        UserFighters = lockedFighters;
                    });
                    SetFightersForComparison();
                }, error => 
                {
                    //There's a bug in the service we need to remove up the same fighters
                    eventService.ClearAttackers(() => { }, clearError => { });

                    DialogModel.ShowTryAgainLaterDialog(error);
                });
            }, error =>
            {
                DialogModel.ShowTryAgainLaterDialog(error);
            });
        }

        private void LocalFightersGrid_ItemSelected(Jalrivia.Shared.Views.Components.FillableGridItem obj)
        {
            // Picking an own fighter over a borrowed one resets FriendToBorrow to the marker,
            // which lets borrowing happen again.
            var newFighter = obj as CharacterInfoWidget;

            //Before we try to lock any fighters, we need to check if this fighter is local or from friend
            if (fighterToReplace.FighterInfo != null && fighterToReplace.FighterInfo.OwnerId != "LocalFighter")
            {
                //We clear the value so we don't get null refs
                FriendToBorrow = "LocalFighter";
            }

            var attackService = AttackService.Instance;
            var fighterList = new List<FighterInfo>();
            fighterList.Add(newFighter.FighterInfo);

            // If AttackService rejects the fighter, nothing changes and no dialog is shown.
            if (!attackService.AttackersReadyToLock(fighterList))
            {
                return;
            }
            // The slot and UserFighters take the new fighter before FightersSelected locks it with
            // the service.
            fighterToReplace.FighterInfo = newFighter.FighterInfo;
            UserFighters.Clear();
            UserFighters.Add(newFighter.FighterInfo);
            TeammateGrid.RefreshList(UserFighters, () =>
            {
                FightersSelected(fighterToReplace.FighterInfo);
            });

        }

        private void BorrowFightersGrid_ItemSelected(Jalrivia.Shared.Views.Components.FillableGridItem obj)
        {
            //Check is is posible to use this fighter
            if (FriendToBorrow == "LocalFighter" || fighterToReplace.FighterInfo == null || fighterToReplace.FighterInfo.IsFriendFighter)
            {
                // Reached only when no friend fighter is in use, the slot is empty, or the slot
                // already holds a friend fighter. So one borrowed fighter can be swapped for
                // another, but an own fighter is not replaced while FriendToBorrow names a friend,
                // and no dialog is shown then.
                var replacement = obj as CharacterInfoWidget;

                //Check is posible to use friend fighter an confirm
                var socialService = SocialService.Instance;
                var fighterList = new List<FighterInfo>();
                fighterList.Add(replacement.FighterInfo);

                // A fighter whose owner is on cooldown gets the dialog, and the team stays as it
                // was.
                socialService.FriendReadyToLock(fighterList, canBeLocked =>
                {
                    if (!canBeLocked)
                    {
                        DialogModel.ShowGenericOkDialog("FriendOnCooldown"
                                               , "Can't borrow a Friend Fighter while in Cooldown!"
                                               , "OK"
                                               , null);

                        return;
                    }

                    //Lets go for it
                    fighterToReplace.FighterInfo = replacement.FighterInfo;
                    // Records the lender, so a later own-fighter pick knows a friend fighter was
                    // in use.
                    FriendToBorrow = replacement.FighterInfo.OwnerId;

                    UserFighters.Clear();
                    UserFighters.Add(replacement.FighterInfo);
                    TeammateGrid.RefreshList(UserFighters, () =>
                        {
                            FightersSelected(fighterToReplace.FighterInfo);
                        });

                },
                error =>
                {
                    DialogModel.ShowTryAgainLaterDialog(error);
                });
            }
        }

        /// <summary>
        /// This tab hides its own button and shows the borrow button only when borrowing is
        /// allowed.
        /// </summary>
        public void OnShowLocalFighters()
        {
            LocalFightersGrid.gameObject.SetActiveSafe(true);
            BorrowFightersGrid.gameObject.SetActiveSafe(false);
            LocalFightersButton.gameObject.SetActiveSafe(false);
            BorrowFightersButton.gameObject.SetActiveSafe(AllowBorrowFighter);
        }

        public void OnShowBorrowFighters()
        {
            // With borrowing disabled, this falls back to the own-fighters tab.
            if(AllowBorrowFighter)
            {
                LocalFightersGrid.gameObject.SetActiveSafe(false);
                BorrowFightersGrid.gameObject.SetActiveSafe(true);
                LocalFightersButton.gameObject.SetActiveSafe(true);
                BorrowFightersButton.gameObject.SetActiveSafe(false);
            }
            else
            {
                OnShowLocalFighters();
            }
        }
        #endregion
    }
}
