using UnityEngine;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.MVC.Controllers;

namespace Jalrivia.Shared.Views.Components
{
    /// <summary>
    /// Links a panel object to its BaseController and broadcasts show and hide messages carrying
    /// the panel name.
    /// </summary>
    public class PanelInfo : Shared.Base.BaseMonoBehaviour
    {
        public const string ForceDismissMessage = "PanelInfo.ForceDismiss";

        #region Notification Messages
        
        // panel is shown
        public const string PanelShown = "PanelShown";
        
        // panel is hidden
        public const string PanelHidden = "PanelHidden";
        
        #endregion
        
        #region Data
        
        public string localizerTitle;
        
        public bool isDismissable;
        
        public bool isHideableInLayer;
        
        /// <summary>
        /// This panel should trigger a transition screen when
        /// it is hidden.
        /// </summary>
        public bool ShowTransitionOnHide;
        
        /// <summary>
        /// This panel should trigger a transition screen when
        /// it is activated.
        /// </summary>
        public bool ShowTransitionOnActivate;

        /// <summary>
        /// Trigger animations by category. Takes priority over Controller.Animator.
        /// </summary>
        public AnimatablePanelChoreographer Choreographer;
        
		public System.Action ChoreographerCallback;

        #endregion

        #region Private variables
        
        private BaseController Controller;
        
        #endregion
        
        #region Public Methods
        
        /// <summary>
        /// Initialize the panel Controller
        /// </summary>
        private void Awake()
        {
            string panelName = gameObject.name;

            // Unity appends "(Clone)" to instantiated objects. It is stripped so messages carry
            // the plain name, e.g. "Shop(Clone)" becomes "Shop".
            if (panelName.EndsWith("(Clone)")) 
            {
                panelName = panelName.Substring(0, panelName.Length - ("(Clone)".Length));
            }

            name = panelName;

            // Runs after the rename, so any name read during registration is already stripped.
            Messenger.Broadcast("RegisterPanel", gameObject);
            
            Controller = GetComponent<BaseController>();
        }

        /// <summary>
        /// Announce that the panel is visible.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            // This sends "PanelVisible", not PanelShown; PanelShown comes only from ActivatePanel.
            Messenger.Broadcast("PanelVisible", name);
        }

        /// <summary>
        /// Cleanup
        /// </summary>
        protected override void OnDisable()
        {
            // Listeners of PanelHidden can receive it both here and from DeactivatePanel for a
            // single hide.
            Messenger.Broadcast(PanelHidden, name);
            base.OnDisable();
        }
        
        /// <summary>
        /// Cleanup
        /// </summary>
        protected override void OnDestroy()
        {
            Messenger.Broadcast("UnRegisterPanel", gameObject);
            
            base.OnDestroy();
        }

        /// <summary>
        /// Initialize the underlying Controller. May override behaviour if necessary. 
        /// </summary>
        public void Initialize()
        {
            if (Controller != null) 
            {
                Controller.Initialize();
            }
        }
        
        /// <summary>
        /// Activate the panel through its corresponding Controller. May override behaviour if necessary.
        /// </summary>
        /// <param name="stateChanged">If the panel is becoming active and it was previously inactive.</param>
        public void ActivatePanel(bool stateChanged)
        {
            // With no BaseController the panel still broadcasts and animates.
            if (Controller != null) 
            {
                Controller.Activate(stateChanged);
            }

            // When stateChanged is false, only the controller is told; no message, transition or
            // animation follows.
            if (stateChanged) 
            {
                Messenger.Broadcast(PanelShown, name);

                if (ShowTransitionOnActivate){
                    Messenger.Broadcast("ShowTransitionScreenMsg");
                }  

                if (Choreographer != null) 
                {
                    if (ChoreographerCallback != null)
                    {
                        Choreographer.Animate(false, ChoreographerCallback);
                    }
                    else
                    {
                        Choreographer.Animate(false, null);
                    }
                }
            }
        }

        /// <summary>
        /// Deactivate the panel through its corresponding Controller. May override behaviour if necessary.
        /// </summary>
        public void DeactivatePanel(bool stateChanged)
        {
            if (Controller != null) {
                Controller.Deactivate(stateChanged);
            }

            if (stateChanged) {
                Messenger.Broadcast(PanelHidden, name);

                if (ShowTransitionOnHide){
                    Messenger.Broadcast("ShowTransitionScreenMsg");
                }

                // true plays the animation reversed, from end values back to start values.
                if (Choreographer != null) {
                    if (ChoreographerCallback != null)
                    {
						Choreographer.Animate(true, ChoreographerCallback);
                    }
                    else 
                    {
                        Choreographer.Animate(true, null);
                    }
                }
            }
        }

        /// <summary>
        /// Update panel through its corresponding Controller. May override behaviour if necessary.
        /// </summary>
        public void UpdatePanel()
        {
            if (Controller != null) {
                Controller.UpdateController();
            }
        }

        /// <summary>
        /// Indicate that it is okay to hide this.  
        /// </summary>
        public void ForceDismiss()
        {
            // Broadcast before hiding, so listeners run while the panel is still active.
            Shared.EventSystem.Messenger.Broadcast(ForceDismissMessage, name);
            Singleton<ViewManager>.Instance.HidePanel(gameObject);
        }

        #endregion                     
    }
}
