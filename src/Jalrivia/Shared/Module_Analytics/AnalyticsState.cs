namespace Jalrivia.Shared.Module_Analytics
{
    /// <summary>
    /// The analytics server session: logging in, logged in, or given up.
    /// </summary>
    public enum AnalyticsState
    {
        AttemptingToConnect,
        LoggedIn,
        Offline
    }
}
