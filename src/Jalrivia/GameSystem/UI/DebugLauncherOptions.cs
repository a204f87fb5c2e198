using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    /// <summary>
    /// Scene shortcuts for the launcher option buttons.
    /// </summary>
    public class DebugLauncherOptions : MonoBehaviour
    {
        #region Properties

        /// <summary>
        /// Gets or sets the launcher UI.
        /// </summary>
        /// <value>The launcher UI.</value>
        public DebugLauncherUI LauncherUI
        {
            get;
            set;
        }

        #endregion

        #region Event Handlers

        public void LoadDataManipScene()
        {
            // Scenes load by name in single mode, so the name must match a scene in the build
            // settings.
            UnityEngine.SceneManagement.SceneManager.LoadScene("DebugUserData");
        }


        /// <summary>
        /// Loads the clyde event scene.
        /// </summary>
        public void LoadClydeEventScene()
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("DebugClyde");
        }



        #endregion
    }
}
