using Jalrivia.GameSystem.Model;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    /// <summary>
    /// Holds the model passed in by TutorialController. Only a reference is kept, so values the
    /// controller sets afterwards show up here.
    /// </summary>
    public class TutorialView : BaseUIView
    {
        #region Model Properties

        /// <summary>
        /// Main model for reading data related to the TutorialView
        /// </summary>
        public TutorialModel Model { get; private set; }

        #endregion

        /// <summary>
        /// Adds nothing to the base behaviour.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
        }

        /// <summary>
        /// Initailizes the tutorial view with the current model
        /// </summary>
        /// <param name="model"></param>
        public void Initialize(TutorialModel model)
        {
            // Cache model
            Model = model;

            // If debugging, log data binding
            D.Log(string.Format("Initialized {0}", Model.ToString()));
        }
    }
}
