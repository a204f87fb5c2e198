namespace Jalrivia.GameSystem.Achievement
{
    /// <summary>
    /// The server's status number of an achievement; the order counts (Unclaimed and above are
    /// completed).
    /// </summary>
    public enum AchievementStatus
    {
        InProgress,
        Unclaimed,
        Claimed
    }
}
