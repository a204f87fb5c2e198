/*
 * Extends the team selection screen for story chapters. On Initialize it fills the chapter text,
 * per-element node counts, boss, level comparison, explored percentage and reward from
 * SelectedChapter. SelectedChapter and ChapterItem must both be assigned before Initialize, since
 * both are read there. ToggleButtons shows or hides the Begin Chapter button as fighters are
 * picked. LockTeam validates the chosen fighters with AttackService and SocialService before
 * asking StoryService to begin the chapter.
 */
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;
using ZalviDor.Common;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    /// <summary>
    /// A custom version of the SelectTeamView for the story/adventure mode
    /// </summary>
    public class StorySelectTeamView : SelectTeamView
    {
        // This is the color of the difficulty bar
        public Color DisadvantageColor;
        public Color AdvantageColor;
        public Image DisadvantageBar;

        public CharacterInfoWidget BossInfo;

        /// <summary>
        /// Indexed by element value 0 to 3 in UpdateDynamicData, so both lists need at least four
        /// entries in element order.
        /// </summary>
        public List<Text> ElementCounts;
        public List<Image> ElementImages;

        // ~~~ MISSION NAME
        public Text ChapterTitle;

        // ~~~ BEGIN MISSION
        public GameObject BeginChapterButton;

        // ~~~ Recommended Level + User's team level
        public Text RecommendedLevelText;
        public Text UserTeamLevelText;

        // ~~~ MISSION DESCRIPTION
        public Text ChapterDescription;

        public ProgressBar ChapterProgress;

        // ~~~ Reward Info
        public Image RewardImage;
        public Text RewardText;

        // ~~~ Explored

        public Text ExploredText;

        public ChapterGridItem ChapterItem { get; set; }
        public ChapterInfo SelectedChapter { get; set; }

        private const string PacksImagePath = "Images/Packs";

        public override void Initialize(ref List<FighterInfo> team, int requiredCount, bool defending)
        {
            // Taken before the base call, which receives team by ref, and used to set the initial
            // state of the Begin Chapter button.
            bool usingFightersFromUser = team != null;
            base.Initialize(ref team, requiredCount, defending);

            // ~~~ Set Mission Name
            ChapterTitle.text = SelectedChapter.Definition.Name;

            // ~~~ Set Mission Description
            ChapterDescription.text = SelectedChapter.Definition.Description;

            SelectFightersGameObject.SetActiveSafe(false);

            ToggleButtons(usingFightersFromUser);
            UpdateDynamicData();
        }

        /// <summary>
        /// With false, ToggleButtons shows the Begin Chapter button unless StoryService already has
        /// locked attackers. The team level is then recomputed for the new selection.
        /// </summary>
        public override void FightersSelected()
        {
            base.FightersSelected();
            ToggleButtons(false);
            UpdateLevelText();
        }

        /// <summary>
        /// Returns without calling either callback when AttackService rejects the fighters. The
        /// friend check is asynchronous: a cooldown refusal shows an OK dialog, an error shows a
        /// try-again dialog, and neither calls OnFail. OnSuccess runs only after StoryService
        /// begins the chapter and the button state is refreshed.
        /// </summary>
        public void LockTeam(System.Action OnSuccess, System.Action<string> OnFail)
        {
            List<FighterInfo> selectedFighters = SelectedFightersGrid.Fighters;
            var attackService = AttackService.Instance;
            if (!attackService.AttackersReadyToLock(selectedFighters))
            {
                return;
            }

            Jalrivia.GameSystem.Services.SocialService.Instance.FriendReadyToLock(selectedFighters, (bool canBeLocked) => {
                if (canBeLocked) {
                    StoryService.Instance.BeginChapter(
                            selectedFighters,
                            SelectedChapter,
                            () =>
                            {
                                ToggleButtons(false);
                                OnSuccess();
                            },
                            OnFail
                        );
                }
                else {
                    DialogModel.ShowGenericOkDialog("FriendOnCooldown", "Can't borrow a Friend Fighter while in Cooldown!", "OK", null);
                }
            }, (string error) => {
                DialogModel.ShowTryAgainLaterDialog(error);
            });
        }

        /// <summary>
        /// While the picker is open, back confirms the current selection and returns true so the
        /// caller stays on this screen. Otherwise it returns false.
        /// </summary>
        public bool ProcessBackPressed()
        {
            if (SelectFightersGameObject != null && SelectFightersGameObject.activeSelf)
            {
                FightersSelected();
                ToggleButtons(false);
                return true;
            }

            return false;
        }

        protected override void SelectedFightersGrid_ItemSelected(FillableGridItem obj)
        {
            base.SelectedFightersGrid_ItemSelected(obj);
            ToggleButtons(obj.Selected.Value);
        }

        /// <summary>
        /// The button is visible only when no attackers are locked and either picking mode is off
        /// or both the local and borrowed grids are empty. Example: picking on with two local
        /// fighters hides it, and locked attackers hide it in every case.
        /// </summary>
        private void ToggleButtons(bool activateFightersSelected)
        {
            bool noFightersSelected = LocalFightersGrid.Fighters.Count == 0 && BorrowFightersGrid.Fighters.Count == 0;
            bool hasAttackers = StoryService.Instance.GetAttackers() != null;

            BeginChapterButton.SetActiveSafe((!activateFightersSelected || noFightersSelected) && !hasAttackers);
        }

        private void UpdateLevelText()
        {
            int userTeamLevel = FighterInfo.GetTeamPowerRating(SelectedFightersGrid.Fighters);
            // Read through ChapterItem rather than SelectedChapter, so ChapterItem must be set
            // before Initialize or FightersSelected.
            int recommendedLevel = ChapterItem.ChapterInfo.Definition.RecommendedLevel;

            RecommendedLevelText.text = recommendedLevel.ToString();
            UserTeamLevelText.text = userTeamLevel.ToString();
            // Disadvantage color the StatGo if the user level is not above the recommended level, advantage color if it's higher
            DisadvantageBar.color = userTeamLevel <= recommendedLevel ? DisadvantageColor : AdvantageColor;
        }

        private void UpdateDynamicData()
        { 
            List<ChapterNodeInfo> nodes = SelectedChapter.Nodes;
            int[] elements = new int[4];
            for (int i = 0; i < nodes.Count; ++i)
            {
                // The element enum value is used directly as the index. Example: nodes of elements
                // 0, 0 and 2 show x2, x0, x1, x0, with the images for elements 1 and 3 grayed.
                elements[(int)(nodes[i].FighterInfo.FighterDefinition.Element)] += 1;
            }

            for (int i = 0; i < elements.Length; ++i)
            {
                ElementCounts[i].text = string.Format("x{0}", elements[i]);
                ElementImages[i].color = elements[i] <= 0 ? Color.gray : ElementImages[i].color;
            }

            // Update the boss
            BossInfo.FighterInfo = nodes.Last().FighterInfo;

            UpdateLevelText();
            UpdateCompletedPct();
            UpdateReward();
        }

        public void UpdateCompletedPct()
        {
            // Scaled by 100, and the 0 format rounds to a whole number, so 0.456 shows as 46%
            // Explored.
            ExploredText.text = string.Format("{0:0}% Explored", SelectedChapter.CompletePct() * 100.0f);
        }

        private void UpdateReward()
        {
            CatalogMetadataDefinition reward = SelectedChapter.GetRewardDefinition();
            RewardImage.sprite = UIResourceService.Instance.GetItemImage(reward.SpriteName);
            RewardText.text = reward.DisplayName;
        }
    }
}
