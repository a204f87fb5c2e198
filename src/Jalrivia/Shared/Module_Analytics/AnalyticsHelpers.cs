using UnityEngine;

namespace Jalrivia.Shared.Module_Analytics
{
    public static class AnalyticsHelpers
    {
        /// <summary>
        /// Exponential back-off: the seconds to wait before the given attempt, 2^retryCount.
        /// </summary>
        public static float DoEBA(int retryCount)
        {
            return Mathf.Pow(2, retryCount);
        }
    }
}
