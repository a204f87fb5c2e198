namespace Jalrivia.GameSystem.Definitions
{
    /// <summary>
    /// The achievement_type column of the Achievements table, by name.
    /// </summary>
    public enum AchievementCategory
    {
        Default,
        CompleteChapter,
        DoCombo,
        WinWithChar,
        WinDojoChallenge,
        OpenTimeLockedChest,
        ConsumePowerItem,
        TotalDamage,
        HitChain
    }
}
