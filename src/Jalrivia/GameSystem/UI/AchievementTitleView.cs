/*
 * Header row placed above each group of achievements, showing a fixed English label for the
 * achievement's category. Its Initialize replaces the base one without calling it, so only Title
 * is filled and the inherited reward, progress and button fields are left untouched.
 */
using Jalrivia.GameSystem.Definitions;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class AchievementTitleView : AchievementItemView {
        public Text Title;

        public override void Initialize ()
        {
            InitializeTitle();
        }

        public void InitializeTitle()
        {
            Title.text = GetTitle(Achievement.AchievementDefinition.Type);
        }

        private string GetTitle (AchievementCategory category)
        {
            // Any category without a case here maps to an empty string, leaving the title blank.
            switch (category) {
                case AchievementCategory.CompleteChapter:
                    return "Complete Act";
                case AchievementCategory.DoCombo:
                    return "Do Combo";
                case AchievementCategory.WinWithChar:
                    return "Win With Character";
                case AchievementCategory.WinDojoChallenge:
                    return "Win Dojo Challenge";
                case AchievementCategory.OpenTimeLockedChest:
                    return "Open Time Locked Chest";
                case AchievementCategory.ConsumePowerItem:
                    return "Consume Power Item";
                case AchievementCategory.TotalDamage:
                    return "Total Damage";
                case AchievementCategory.HitChain:
                    return "Hit Chain";
                default:
                    return string.Empty;
            }
        }
    }
}
