/*
 * Performs one editor-configured menu step: it shows or toggles a panel by name through the
 * ViewManager singleton, or it invokes a UnityEvent. Execute is the only entry point and reads the
 * public fields at call time, so they can be changed between calls.
 */
using UnityEngine;

namespace Jalrivia.Shared.Views.Components {
	/// <summary>
	/// Define the kind of menu action that you want to be invoked.
	/// </summary>
    public enum MenuActionType
    {
        MenuAction_ShowPanel,
        MenuAction_TogglePanel,
        MenuAction_CallAction,
    }

    /// <summary>
    /// This script defines a particular menu action that should be performed.
    /// Currently supports showing panels and triggering functions.
    /// </summary>
    public class MenuAction : Shared.Base.BaseMonoBehaviour
    {
        public MenuActionType actionType;
        
        public string panelToShow = string.Empty;
        
        /// <summary>
        /// Passed through to ShowPanel in both the show and toggle cases.
        /// </summary>
        public bool hideOtherPanels;
        
        /// <summary>
        /// Used only by the show action, to skip a panel that is missing or already active.
        /// </summary>
        public bool checkActive;

        public UnityEngine.Events.UnityEvent actionCallback;

		/// <summary>
		/// Executes the menu action as defined in the editor.
		/// </summary>
        public bool Execute() 
        {
            string panelToShowLocal = panelToShow;
            
            switch (actionType) 
            {
                case MenuActionType.MenuAction_ShowPanel:
                    {
                        var showPanel = true;
                        if (checkActive) {
                            var panel = Shared.Base.Singleton<Shared.Managers.ViewManager>.Instance.GetPanel(panelToShowLocal);
                            // With checkActive on, a name the ViewManager cannot find shows
                            // nothing; without it, ShowPanel is called regardless.
                            showPanel = panel != null && !panel.activeSelf;
                        }                        
                        if (showPanel) {
                            Shared.Base.Singleton<Shared.Managers.ViewManager>.Instance.ShowPanel(panelToShowLocal, hideOtherPanels);
                        }
                    }
                    return true;
                    
                case MenuActionType.MenuAction_TogglePanel:
                    {
                        var panel = Shared.Base.Singleton<Shared.Managers.ViewManager>.Instance.GetPanel(panelToShowLocal);
                        // An unknown panel name is ignored, yet the method still reports true.
                        if (panel != null) 
                        {
                        if (panel.activeSelf)
                        {
                            Shared.Base.Singleton<Shared.Managers.ViewManager>.Instance.HidePanel(panelToShowLocal);
                        }
                        else 
                        {
                            Shared.Base.Singleton<Shared.Managers.ViewManager>.Instance.ShowPanel(panelToShowLocal, hideOtherPanels);
                        }
                        }
                    }
                    return true;
                    
                case MenuActionType.MenuAction_CallAction:
                    if (actionCallback != null)
                        actionCallback.Invoke();
                    return true;
            }
            
            // Reached only for a value outside the three defined action types, and reports that
            // nothing was done.
            return false;
        }
    }
}
