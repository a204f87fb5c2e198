/*
 * Shows the named panel, hiding the others when HideOthers is set, and ends right away without
 * waiting for the panel to load.
 */
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Jalrivia.GameSystem.UI
{
    public class ShowPanelTask : TutorialBaseTask
    {
        public string PanelName;
        public bool HideOthers = true;

        protected override void OnExecute()
        {
            ViewManager.Instance.ShowPanel(PanelName, HideOthers);
            EndAction();
        }
    }
}
