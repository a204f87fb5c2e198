/*
 * Tutorial controller that builds the model and finds the view in Awake. Initialize wires the
 * model to the tutorial and fighting services, and Activate allows the tutorial to start.
 */
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Interfaces;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.Views.Components;
using UnityEngine;


namespace Jalrivia.GameSystem.UI
{
    /// <summary>
    /// Main controller for the tutorial.
    /// </summary>
    public class TutorialController : BaseController
    {

        public TutorialView View { get; private set; }
        public TutorialModel Model { get; private set; }
        public ViewManager ViewManager { get; private set; }

        public bool StartTutorial { get; set; }

        // Use this for initialization
        void Awake()
        {
            Model = new TutorialModel();
            View = GetComponent<TutorialView>();
            ViewManager = Singleton<ViewManager>.Instance;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override void Initialize()
        {
            base.Initialize();
            // The view gets the model before its service and player fields are set, so anything
            // the view reads during its own Initialize sees them as null.
            View.Initialize(Model);
            Model.TutorialService = TutorialService.Instance;
            Model.PlayerInfo = FightingService.Instance.PlayerInfo;
        }

        public override void Activate(bool wasInActive)
        {
            base.Activate(wasInActive);

            // This controller only ever sets the flag to true; nothing here clears it.
            TutorialService.Instance.AllowTutorialStart = true;
        }
    }
}
