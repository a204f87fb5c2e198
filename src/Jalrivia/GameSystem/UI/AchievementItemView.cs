/*
 * Grid cell for one achievement, whose data is the grid object read as AchievementInfo.
 * InitializeAchievement fills the texts, reward sprite, reward amount and progress bar, and shows
 * the claim button only for completed, uncollected achievements. The reward's catalog metadata is
 * looked up by the definition's reward type and cached after a successful lookup. The sprite is
 * also cached, so later redraws reuse both.
 */
using System;
using ZalviDor.Common;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.ServerResource;
using Jalrivia.GameSystem.Sound;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class AchievementItemView : FillableGridItem {
        public AchievementInfo Achievement {
            // Yields null when GridObject is not an AchievementInfo.
            get { return (GridObject as AchievementInfo); }
        }

        public Text ItemName;
        public Text ItemDescription;
        public Image RewardImage;
        public Text RewardAmount;
        public Button ClaimButton;
        public ProgressBar Progress;


        private CatalogMetadataDefinition CatalogMetadataDefinition;

        private Sprite Image;
        
        public override void Initialize ()
        {
            base.Initialize ();
            InitializeAchievement();
        }

        public void InitializeAchievement()
        {
            ItemName.text = Achievement.AchievementDefinition.Title;
            ItemDescription.text = Achievement.AchievementDefinition.Description;
        
            RewardImage.sprite = GetImage();
            // For example, a FirstAmount of 5 shows x5, and a reward type missing from the catalog
            // shows x0.
            RewardAmount.text = string.Format("x{0}", GetRewardAmount());

            // The bar runs from the requirement as maximum to the current progress, e.g. 3 of 10.
            Progress.MaxValue = Achievement.Requirement;
            Progress.Value = Achievement.Progress;

            // Re-evaluated on every call, so calling this after UpdateCollected hides the button.
            ClaimButton.gameObject.SetActiveSafe(Achievement.Completed && !Achievement.Collected);
        }

        private Sprite GetImage () {
            // Once a sprite is found, it is returned on later calls without consulting the catalog
            // again.
            if( Image != null ) return Image;

            Image = UIResourceService.Instance.GetItemImage(GetReward ());
            return Image;
        }

        private string GetReward ()
        {
            if( CatalogMetadataDefinition == null ) {
                // TryGetValue leaves the field null on a miss, so the lookup is tried again on the
                // next call.
                GameDataStore.Instance.CatalogMetaMap.TryGetValue(Achievement.AchievementDefinition.RewardType, out CatalogMetadataDefinition);
            }

            // An unknown reward type yields an empty sprite name.
            return CatalogMetadataDefinition == null ? string.Empty : CatalogMetadataDefinition.SpriteName;
        }

        private int GetRewardAmount ()
        {
            if( CatalogMetadataDefinition == null ) {
                GameDataStore.Instance.CatalogMetaMap.TryGetValue(Achievement.AchievementDefinition.RewardType, out CatalogMetadataDefinition);
            }

            return CatalogMetadataDefinition == null ? 0 : GameDataStore.Instance.CatalogMetaMap[Achievement.AchievementDefinition.RewardType].FirstAmount;
        }

    }

}
