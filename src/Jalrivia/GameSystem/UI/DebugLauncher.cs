/*
 * Entry script of the launcher scene: Unity's Start call hands control to
 * DebugLauncherUI.Initialize, which sets up persistence, language choice and the launch buttons;
 * the other inspector references are not read here.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Threading;
using UnityEngine;

namespace Jalrivia.GameSystem.UI
{
    using UnityEngine.EventSystems;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    /// <summary>
    /// Launcher scene has very few scripts. 
    /// 
    /// </summary>
    public class DebugLauncher : BaseMonoBehaviour
    {
        public UICanvas UIPrefab = null;

        public MainThreadDispatcher ThreadDispatcher;

        public DebugLauncherUI DebugLauncherUI;

        public Canvas Canvas;

        #region Monobehavior

        void Start()
        {
            this.DebugLauncherUI.Initialize();
        }

        #endregion

    }
}
