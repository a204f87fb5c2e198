using ZalviDor.Common;
using UnityEngine.UI;
using Jalrivia.Shared.Views.Components;
using Jalrivia.Shared.Extensions;
using UnityEngine;
using Jalrivia.GameSystem.Services;
using System.Collections.Generic;

namespace Jalrivia.GameSystem.UI
{
    /// <summary>
    /// Team overview for one event node: title, boss, progress and reward, plus the buttons that
    /// switch between choosing a fighter and beginning or continuing the event.
    /// </summary>
    public class LiveEventSelectTeamView : SelectTeamView
    {
        #region public declarations
        /// <summary>
        /// The boss info widget
        /// </summary>
        public CharacterInfoWidget BossInfo;

        /// <summary>
        /// Reference to each element count widget so we can update them when data changes
        /// </summary>
        public List<Text> ElementCounts;

        /// <summary>
        /// Reference to each element image widget so we can update them when data changes
        /// </summary>
        public List<Image> ElementImages;

        /// <summary>
        /// The event title at the top of the page
        /// </summary>
        public Text EventTitle;

        /// <summary>
        /// The game object reference to turn on and off the apply selection button
        /// </summary>
        public GameObject ApplySelectionButton;

        /// <summary>
        /// The game object reference to turn on and off the begin event button
        /// </summary>
        public GameObject BeginEventButton;

        /// <summary>
        /// The game object reference to turn on and off the continue event button
        /// </summary>
        public GameObject ContinueEventButton;

        /// <summary>
        /// The game object reference to turn on and off the abandon event button
        /// </summary>
        public GameObject AbandonEventButton;

        /// <summary>
        /// Reference to the progress bar for the particular event
        /// </summary>
        public ProgressBar EventProgress;

        /// <summary>
        /// The image to display for the node reward
        /// </summary>
        public Image RewardImage;

        /// <summary>
        /// Text to describe the node reward
        /// </summary>
        public Text RewardText;
        #endregion

        #region private declarations
        private const string PacksImagePath = "Images/Packs";
        #endregion

        #region properties
        /// <summary>
        /// The LiveEvent Node that was selected on LiveEventView
        /// </summary>
        /// <value>The selected node.</value>
        public LiveEventNode SelectedEventNode
        {
            get;
            set;
        }
        #endregion

        #region methods
        public override void Initialize(ref List<FighterInfo> team, int requiredCount, bool defending)
        {
            // A non-null team selects the ToggleButtons(true) layout. It is read before
            // base.Initialize, which receives team by ref.
            var firstRun = team != null;

            //Initialize the SelectFighters UI elements and don't animate on.
            base.Initialize(ref team, requiredCount, defending);

            //Set default values across all panels
            EventTitle.text = SelectedEventNode.LiveEvent.Definition.Name;
            // The fighter picker starts hidden.
            SelectFightersGameObject.SetActiveSafe(false);
            ToggleButtons(firstRun);

            //Initialize the dynamic data for determinate team specific values (boss, pct complete, reward)
            UpdateDynamicData();
        }

        public override void FightersSelected()
        {
            //Initialize the data needed to run a live event
            base.FightersSelected();

            //Set the appropriate buttons
            ToggleButtons(false);
        }

        /// <summary>
        /// Ask the Select Fighters page if any further processing needs done for 'back', and return whether
        /// back was processed at this level. Called from the LiveEventsView
        /// </summary>
        public bool ProcessBackPressed()
        {
            //If we're showing the SelectFighters go back to the event
            if (SelectFightersGameObject != null && SelectFightersGameObject.activeSelf)
            {
                // Returning true tells the caller the back press was handled here; false leaves it
                // to the caller.
                selectFightersAnimatablePanel.Animate(true);
                SelectFightersGameObject.SetActiveSafe(false);
                ToggleButtons(false);
                if (selectFightersDetailsViewAnimatablePanel != null)
                {
                    selectFightersDetailsViewAnimatablePanel.Animate(true);
                }
                return true;
            }

            return false;
        }

        protected override void SelectedFightersGrid_ItemSelected(FillableGridItem obj)
        {
            base.SelectedFightersGrid_ItemSelected(obj);

            // Clicking a team slot switches to the Apply/Continue/Abandon layout.
            ToggleButtons(true);
        }

        /// <summary>
        /// Toggles the buttons on the page based on whether or not the select fighters page is showing
        /// </summary>
        /// <param name="activateFightersSelected">If set to <c>true</c> activate fighters selected.</param>
        private void ToggleButtons(bool activateFightersSelected)
        {
            // Begin is always the inverse of the other three: either Begin shows alone, or Apply,
            // Continue and Abandon show together.
            ApplySelectionButton.SetActiveSafe(activateFightersSelected);
            BeginEventButton.SetActiveSafe(!activateFightersSelected);
            ContinueEventButton.SetActiveSafe(activateFightersSelected);
            AbandonEventButton.SetActiveSafe(activateFightersSelected);
        }

        /// <summary>
        /// Show Boss info.
        /// </summary>
        private void UpdateDynamicData()
        {
            // ActiveDetails must be set before this view initializes; there is no fallback here.
            BossInfo.FighterInfo = SelectedEventNode.LiveEvent.ActiveDetails.FighterInfo;

            //Initialize the active detail requirements node
            UpdateCompletedPct();

            //Initialize reward image / text to show player
            UpdateReward();
        }

        /// <summary>
        /// Used to update the completed percent as pvpactions are taken
        /// </summary>
        public void UpdateCompletedPct()
        {
            EventProgress.MaxValue = 100;
            // CompletePct is a fraction of MaxValue 100, e.g. 0.35 shows as 35.
            EventProgress.Value = SelectedEventNode.LiveEvent.CompletePct() * 100;
        }

        private void UpdateReward()
        {
            var reward = SelectedEventNode.LiveEvent.GetRewardDefinition();

            RewardImage.sprite = UIResourceService.Instance.GetItemImage(reward.SpriteName);
            RewardText.text = reward.DisplayName;
        }
        #endregion
    }
}
