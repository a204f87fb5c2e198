/*
 * Tracks a player's progress on one achievement definition. Server responses set Completed,
 * Collected and Progress, and completion is forwarded to the first-party service when the player
 * is signed in there. The definition supplies the requirement target and the first-party ID. Both
 * the definition and the change observable are excluded from JSON.
 */
using System;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Utilities;
using Newtonsoft.Json;

namespace Jalrivia.GameSystem
{
    public class AchievementInfo
    {
        [JsonIgnore]
        public ObservableValue<bool> AchievementDynamicInfoUpdated = new ObservableValue<bool>();

        public AchievementInfo(AchievementDefinition definition)
        {
            AchievementDefinition = definition;
        }

        public bool Collected { get; private set; }

        public bool Completed { get; private set; }

        public int Progress { get; private set; }

        [JsonIgnore]
        public Jalrivia.GameSystem.Definitions.AchievementDefinition AchievementDefinition { get; set; }

        /// <summary>
        /// Chapter-completion achievements need exactly one completion; every other type uses the
        /// definition's ConditionX as its target.
        /// </summary>
        public int Requirement
        {
            get
            {
                switch (AchievementDefinition.Type)
                {
                    case (AchievementCategory.CompleteChapter):
                        return 1;
                    default:
                        return AchievementDefinition.ConditionX;
                }
            }
        }

        public void UpdateAchievement(BeAchievementsResponse.BeAchievementResponse achievement)
        {
            if (achievement != null)
            {
                // Any status at or above Unclaimed counts as completed, and only Claimed also
                // marks it collected. Neither flag is ever cleared here, so a later lower status
                // leaves them set.
                if (achievement.Status >= Jalrivia.GameSystem.Achievement.AchievementStatus.Unclaimed)
                {
                    Completed = true;
                    if (achievement.Status == Jalrivia.GameSystem.Achievement.AchievementStatus.Claimed)
                    {
                        Collected = true;
                    }
                }
                Progress = achievement.Progress;
                // This reports after every non-null update, so an already completed achievement is
                // reported again on each later response.
                FirstPartyReport();
            }
        }

        public void UpdateCollected()
        {
            // This marks the achievement collected locally and leaves Completed and Progress
            // unchanged.
            Collected = true;
        }

        public override string ToString()
        {
            return AchievementDefinition.Id;
        }

        private void FirstPartyReport()
        {
            if (FirstPartyService.Instance.IsPlayerAunthenticated && Completed)
            {
                FirstPartyService.Instance.ReportAchievementUnlocked(AchievementDefinition.FirstPartyID);
            }
        }
    }
}
