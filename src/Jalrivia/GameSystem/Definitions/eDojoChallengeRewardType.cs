namespace Jalrivia.GameSystem.Definitions
{
    /// <summary>
    /// The _type column of the DojoChallengeRewards table, by name.
    /// </summary>
    public enum eDojoChallengeRewardType
    {
        tiny,
        small,
        medium,
        large
    }
}
