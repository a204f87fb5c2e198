using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Extensions;

namespace Jalrivia.Shared.Views.Components
{
    /// <summary>
    /// LockedButton's run-time state is undefined if the Inspector values
    /// are changed while playing.   
    /// </summary>
    public abstract class LockedButton : Shared.Base.BaseMonoBehaviour
    {
        /// <summary>
        /// If the button is unlocked, the direct child
        /// FeatureAccessor will be set to active.   
        /// </summary>
        public GameObject FeatureAccessor;
        
        /// <summary>
        /// When the button is unlocked, this control will be inactive.   
        /// </summary>
        public Button LockButton;

        /// <summary>
        /// Is this button in a locked state?   
        /// </summary>
        public abstract bool IsLocked();

        /// <summary>
        /// The button was clicked.
        /// </summary>
        public abstract void OnLockClicked();

        /// <summary>
        /// Locks this button and the LockedButton.
        /// </summary>
        public virtual void Lock()
        {
            // The lock button and the feature accessor are always set opposite to each other.
            SetLockButton(true);
            SetFeatureAccessor(false);
        }

        /// <summary>
        /// Unlocks this button and the LockedButton.
        /// </summary>
        public virtual void Unlock()
        {
            SetLockButton(false);
            SetFeatureAccessor(true);
        }

        /// <summary>
        /// Refreshes this button's state given whatever IsLocked() gives us.
        /// </summary>
        public virtual void Refresh()
        {
            // Call again whenever the condition behind IsLocked() changes; nothing here re-checks
            // it on its own.
            if (IsLocked())
            {
                Lock();
            }
            else
            {
                Unlock();
            }
        }

        /// <summary>
        /// Wrapper for LockButton visibility
        /// </summary>
        private void SetLockButton(bool val)
        {
            // A missing LockButton or FeatureAccessor is skipped, so a button may have only one of
            // the two.
            if (LockButton != null)
            {
                LockButton.gameObject.SetActiveSafe(val);
            }
        }
        
        /// <summary>
        /// Wrapper for FeatureAccessor visibility
        /// </summary>
        private void SetFeatureAccessor(bool val)
        {
            if (FeatureAccessor != null)
            {
                FeatureAccessor.SetActiveSafe(val);
            }
        }
        
        /// <summary>
        /// Initialize the LockedButton
        /// </summary>
        protected virtual void Awake()
        {
            // Runs in Awake, so IsLocked() overrides must already work before Start. The listener
            // is added once here and is paired with the removal in OnDestroy.
            Refresh();
            
            // Setup event for LockedButton.
            if (LockButton != null && LockButton.onClick != null)
            {
                LockButton.onClick.AddListener(OnLockClicked);
            }
        }

        /// <summary>
        /// Clean up the LockedButton
        /// </summary>
        protected override void OnDestroy()
        {   
            // Teardown
            if (LockButton != null && LockButton.onClick != null)
            {
                // Must be the same method group added in Awake, or the listener stays attached.
                LockButton.onClick.RemoveListener(OnLockClicked);
            }

            base.OnDestroy();
        }
    }
}
