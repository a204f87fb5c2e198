/*
 * Builds an achievement definition from its data-access row, copying id, conditions, reward,
 * title, description and the first-party id, and turning the stored type string into an
 * AchievementCategory.
 */
using System;
using Jalrivia.GameSystem.DataAccess.DAL;

namespace Jalrivia.GameSystem.Definitions
{
	public class AchievementDefinition
	{
        public string Id { get; set; }
        public AchievementCategory Type { get; set; }
        public int ConditionX { get; set; }
        public int ConditionY { get; set; }
        public string RewardType { get; set; }
        public string Title { get; set; }
        public string FirstPartyID { get; set; }
        public string Description { get; set; }

        public AchievementDefinition(Achievement_DAL dal)
        {
            this.Id = dal.GOOGLEFU_ID;

            // Enum.IsDefined with a string matches enum names only and is case-sensitive, so a
            // number such as "2" or a name in another case falls back to Default instead of
            // reaching Enum.Parse.
            if (!Enum.IsDefined(typeof(AchievementCategory), dal.achievement_type))
            {
                this.Type = AchievementCategory.Default;
            }
            else
            {
                this.Type = (AchievementCategory)Enum.Parse(typeof(AchievementCategory), dal.achievement_type);
            }
            
            this.ConditionX = dal.condition_x;
            this.ConditionY = dal.condition_y;
            this.RewardType = dal.reward_id;
            this.Title = dal.title;
            this.Description = dal.description;

            this.FirstPartyID = dal.brilatec_google_id;
        }
	}
}
