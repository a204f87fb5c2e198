namespace Jalrivia.Shared.GameAPIService
{
    /// <summary>
    /// The player figures the backend keeps for analytics events.
    /// </summary>
    public interface IAnalyticsInfo
    {
        int SessionCount { get; }
        int TotalCardsUnlocked { get; }
        string FacebookId { get; }
    }
}
