using UnityEngine;

namespace Jalrivia.GameSystem.Startup
{
    /// <summary>
    /// Starts the crash-reporting SDK on the CGF object. The SDK is a service of its own that this
    /// build does not carry, so starting it only says so.
    /// </summary>
    public static class HockeyAppLoader
    {
        public static void Init(GameObject cgf)
        {
            D.Log("Crash reporting: no SDK in this build");
        }
    }
}
