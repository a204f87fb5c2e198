/*
 * Holds the achievement screen's data: the player's info and a list of achievement item views.
 * AchievementItems returns the live list itself, so callers share the same instance that the add
 * and clear methods change.
 */
using System.Collections.Generic;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.DataAccess.Sql;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;

namespace Jalrivia.GameSystem.Model
{
    public class AchievementModel : BaseModel {
        private List<AchievementItemView> achievementItems = new List<AchievementItemView> ();
        
        #region Public Properties
        public List<AchievementItemView> AchievementItems { get { return achievementItems; } }
        /// <summary>
        /// Assigned by AchievementController in Awake from the fighting service's player info.
        /// </summary>
        public PlayerInfo PlayerInfo { get; set; }
        #endregion
        #region Public Methods
        public void AddAchievementItem (AchievementItemView item) {
            achievementItems.Add (item);
        }

        public void ClearAchievementItems() {
            achievementItems.Clear();
        }
        #endregion
    }
}
