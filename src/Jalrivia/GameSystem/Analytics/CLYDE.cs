using Jalrivia.Shared.Base;
using Jalrivia.Shared.Client;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Module_Analytics;

namespace Jalrivia.GameSystem.Analytics
{
    /// <summary>
    /// The game's analytics service: starts the analytics server API beside it and begins
    /// recording.
    /// </summary>
    public class CLYDE : ClientSideAnalytics
    {
        public void InitializeCLYDE(string analyticsUrl, bool isDevelopment)
        {
            ServiceLocator.Add(gameObject.GetOrAddComponent<AnalyticsAPIService>());
            InitAnalytics(analyticsUrl, isDevelopment);
        }
    }
}
