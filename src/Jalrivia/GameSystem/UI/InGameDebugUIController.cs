/*
 * Sets up the debug overlay. Awake creates the model, finds the view on the same object and caches
 * the ViewManager singleton; Initialize then hands the model to the view.
 */
using UnityEngine;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Extensions;
using Jalrivia.GameSystem.Model;
using Jalrivia.Shared.Base;

namespace Jalrivia.GameSystem.UI
{
	public class InGameDebugUIController : BaseController
	{
        #region Properties

	    public InGameDebugUIView View { get; private set; }
		public InGameDebugUIModel Model { get; private set; }
        public ViewManager ViewManager { get; private set; }
		#endregion

		#region Private Methods

		private void Awake()
		{
			Model = new InGameDebugUIModel();
            View = GetComponent<InGameDebugUIView>();
            ViewManager = Singleton<ViewManager>.Instance;
		}

        #endregion

        #region BaseController Methods

        /// <summary>
        /// Runs the base setup before passing the model on; Awake must have run so that View and
        /// Model are set.
        /// </summary>
        public override void Initialize()
		{
			base.Initialize();
			View.Initialize(Model);
		}

        #endregion
    }
}
