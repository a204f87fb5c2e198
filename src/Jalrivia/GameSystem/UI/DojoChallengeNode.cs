/*
 * Draws one dojo challenge on the map: portraits of its defenders, its title, the level derived
 * from the team's power rating, a possible reward picked from game data, and a rank summary from
 * DojoChallengeRankWidget. Initialize builds all of this from the bound DojoChallengeInfo.
 * ToggleButtons, called at the end of Initialize and again from UpdatePostMatch, decides from the
 * dojo service's active challenge which of the select and continue buttons are visible.
 */
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Extensions;
using ZalviDor.Common;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class DojoChallengeNode : MapNode
    {
        public CharacterInfoWidget FighterInfoWidgetPrefab;

        public Transform PortraitParent;

        public Text DojoLevel;
        public DojoChallengeRankWidget RankWidget;
        public Image PotentialRewardImage;
        public Button ContinueButton;

        /// <summary>
        /// The DojoChallengeInfo that the NodeWidget is representing (the grid object)
        /// </summary>
        public DojoChallengeInfo ChallengeInfo
        {
            get { return GridObject as DojoChallengeInfo; }
        }

        protected override void Awake()
        {
            base.Awake();

            if (SelectItemButton != null)
            {
                ContinueButton.onClick.AddListener(ItemSelected);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the listener added in Awake so the destroyed node does not keep receiving
            // clicks.
            if (ContinueButton != null) { ContinueButton.onClick.RemoveListener(ItemSelected); }
        }

        public override void Initialize()
        {
            base.Initialize();

            // Clears portraits from any earlier Initialize so re-initializing does not duplicate
            // them.
            PortraitParent.DestroyChildren();

            for (int x = 0; x < ChallengeInfo.Defenders.Count; x++)
			{
                // One portrait per defender, shown but not selectable.
                var widget = Instantiate(FighterInfoWidgetPrefab);
                widget.transform.SetParent(PortraitParent, false);
				widget.FighterInfo = ChallengeInfo.Defenders[x];
				widget.IsSelectable = false;
			}

			NodeTitle.text = ChallengeInfo.ChallengeName;

			int nextLeve = 0;
			int currentLevel = 0;
            int fightersTotalPowerRating = FighterInfo.GetTeamPowerRating(ChallengeInfo.Defenders);
			// Only currentLevel is read afterwards; it fills the level text.
			FighterInfo.GetMaxPowerRatingFromCurrent(fightersTotalPowerRating, ref nextLeve, ref currentLevel);

			DojoLevel.text = currentLevel.ToString();

			// Set fightersForNode otherwise we can't go to FighterSlot view from the checkbox of the BaseNodeWidget
			FightersForNode = ChallengeInfo.Defenders;

            var gameData = GameDataStore.Instance;

            // Keeps rewards whose range strictly contains the challenge rating, so a rating equal
            // to LevelStart or LevelEnd does not match that entry; the nearest entry is then the
            // lowest RateDifferenceStart.
            var rewardsFilteredBasedOnDojoLevel = gameData.DojoChallengeRewardsMap.Values.Where(r => r.LevelStart < ChallengeInfo.Rating && r.LevelEnd > ChallengeInfo.Rating);
            var sortedByClosestPowerRatingFirst = rewardsFilteredBasedOnDojoLevel.OrderBy(r => r.RateDifferenceStart);
            var sortedList = sortedByClosestPowerRatingFirst.ToList();

			// With no matching reward the image keeps whatever sprite it already had.
			if (sortedList.Count > 0)
			{
				var potentialReward = sortedList[0].GetCatalogDefinition();
				PotentialRewardImage.sprite = UIResourceService.Instance.GetItemImage(potentialReward.SpriteName);
			}

            RankWidget.Refresh(ChallengeInfo.CurrentTeamDefendingFights, ChallengeInfo.DefensiveWins, ChallengeInfo.CurrentTeamDefendingDmg, fightersTotalPowerRating);

            ToggleButtons();
        }

        public void UpdatePostMatch()
        {
            ToggleButtons();
        }

        void ToggleButtons()
        {
            var activeChallenge = Jalrivia.GameSystem.Services.DojoService.Instance.DojoDataModel.ActiveChallenge;

            // Selecting is offered only when no dojo challenge is active at all; continuing only
            // on the node whose active challenge is the one the dojo service holds.
            SelectItemButton.gameObject.SetActiveSafe(activeChallenge == null);
			ContinueButton.gameObject.SetActiveSafe(ChallengeInfo.ChallengeActive && activeChallenge == ChallengeInfo);
        }
    }
}
