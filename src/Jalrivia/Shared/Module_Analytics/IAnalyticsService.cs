namespace Jalrivia.Shared.Module_Analytics
{
    /// <summary>
    /// An analytics service: records events and sends them to its server.
    /// </summary>
    public interface IAnalyticsService
    {
    }
}
