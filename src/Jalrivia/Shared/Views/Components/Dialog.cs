using UnityEngine;

namespace Jalrivia.Shared.Views.Components
{
    /// <summary>
    /// Calling Dismiss twice is allowed: OnDismiss fires at most once, and the destroy step runs
    /// each time.
    /// </summary>
    public class Dialog : Shared.Base.BaseMonoBehaviour
    {
		/// <summary>Callback to be triggered before actual destruction.</summary>
		public System.Action<Dialog> OnDismiss;

		/// <summary>
		/// Debugging use: Determine the sort order of the dialog, amongst its siblings.
		/// Bigger sort order means in front.
		/// </summary>
		public int SiblingSortOrder;

        /// <summary>
        /// Removes dialog from view.
        /// </summary>
        public virtual void Dismiss()
        {
			if (OnDismiss != null) {
				OnDismiss(this);
				// Cleared so a repeated Dismiss does not invoke the callback again.
				OnDismiss = null;
			}

            if (gameObject != null) {
                Destroy(gameObject);
            }
        }
    }
}
