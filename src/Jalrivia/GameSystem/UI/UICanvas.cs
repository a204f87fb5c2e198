namespace Jalrivia.GameSystem.UI
{
	using Jalrivia.Shared.Base;
	using Jalrivia.Shared.Extensions;
	using Jalrivia.Shared.Managers;
	using Jalrivia.Shared.Storage;
    using UnityEngine;
    using UnityEngine.UI;

	/// <summary>
	/// UI Canvas. Contains the container for all game panels
	/// </summary>
	public class UICanvas : BaseMonoBehaviour
	{
		/// <summary>
	    /// Panel Container.
	    /// </summary>
		public Transform PanelParent;

	    public Canvas Canvas;
		public RectTransform RectTransform;
		public CanvasScaler Scaler;
        private Canvas backgroundEffectCanvas;

		public GameObject PerformanceOverlay = null;

		/// <summary>
		/// Set in Awake, so it is null before any UICanvas wakes and holds the last one that woke.
		/// </summary>
		private static UICanvas instance = null;
		public static UICanvas Instance
		{
			get
			{
				return instance;
			}
		}

		public PersistentValue<bool> DisplayPerformanceInfo {get; set;}

		private void Awake()
		{
			instance = this;
			// Replaces any inspector values with components taken from Canvas.
			RectTransform = Canvas.GetComponent<RectTransform>();
			Scaler = Canvas.GetComponent<CanvasScaler>();

			// Persisted in the PlayerPrefs store and false by default. It is applied to the
			// overlay on startup.
			DisplayPerformanceInfo = new PersistentValue<bool>(DataStore.PlayerPrefsStore, StorageKeys.DisplayPerformanceInfo, false);
			if (PerformanceOverlay != null)
				PerformanceOverlay.SetActiveSafe(DisplayPerformanceInfo.Value);
		}

		/// <summary>
		/// Adds the panel provided to the canvas.
        /// Should not be called outside of ViewManager
		/// </summary>
		/// <param name="panelTransform">Panel to add.</param>
		public void AddPanel(Transform panelTransform)
		{
			panelTransform.SetParent(PanelParent, false);
		}

        /// <summary>
        /// Delete all panels.
        /// </summary>
        public void DeleteAllPanels()
        {
            // Destroy is deferred to the end of the frame, so the children stay under PanelParent
            // while this loop runs.
            foreach (Transform t in PanelParent)
            {
                Destroy(t.gameObject);
            }
        }

		/// <summary>
		/// Toggles the debug performance overlay for profiling.
		/// </summary>
		/// <param name="setActive">Enables and disables the performance overlay.</param>
		public void SetPerformanceOverlay( bool setActive )
		{
			// The choice is saved even when there is no overlay to show.
			DisplayPerformanceInfo.Value = setActive;
			if (PerformanceOverlay != null)
				PerformanceOverlay.SetActiveSafe(setActive);
		}


        /// <summary>
        /// Initialize the specified aBackgroundEffectCanvas.
        /// </summary>
        /// <param name="aBackgroundEffectCanvas">Background effect references</param>
        public void Initialize(GameObject aBackgroundEffectCanvas)
        {
            //Setup Background effect canvas
            if (aBackgroundEffectCanvas != null)
            {
                // Until this runs with a non-null object, ShowBackground does nothing.
                this.backgroundEffectCanvas = aBackgroundEffectCanvas.GetComponent<Canvas>();
                EffectCanvas effectCanvas = backgroundEffectCanvas.GetComponent<EffectCanvas>();
                if (effectCanvas != null)
                {
                    effectCanvas.Initialize(ViewManager.Instance.GUICamera);
                }
            }
        }

        /// <summary>
        /// Toggles showing and hiding background effect.
        /// </summary>
        /// <param name="show">set to true to show the background effect</param>
        public void ShowBackground(bool show)
        {
            if(backgroundEffectCanvas)
				backgroundEffectCanvas.gameObject.SetActiveSafe(show);
        }
	}
}
