using UnityEngine;

namespace Jalrivia.GameSystem.Analytics
{
    /// <summary>
    /// The install attribution service's place on the game object; the game calls nothing on it.
    /// </summary>
    public class AppsFlyerService : MonoBehaviour
    {
    }
}
