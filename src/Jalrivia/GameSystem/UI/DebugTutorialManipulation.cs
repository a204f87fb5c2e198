/*
 * Debug panel for tutorial progress: one toggle per bool variable on the TutorialService
 * blackboard. Toggling writes straight into that blackboard variable, but nothing is saved until
 * UpdateBlackboard serializes the blackboard back through the service and forces a key-value save.
 * ResetTutorialProgress resets through the service and saves, without rebuilding the toggles.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using NodeCanvas.Framework;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Storage;
using Jalrivia.Shared.Utils;
using Jalrivia.GameSystem.Services;

namespace Jalrivia.GameSystem.UI
{
    /// <summary>
    /// Takes the game's tutorial blackboard and allows it to be manipulated
    /// by the various user tools like the launcher. 
    /// </summary>
    public class DebugTutorialManipulation : BaseMonoBehaviour
    {
        #region Properties

        /// <summary>
        /// The generic toggle prefab.
        /// </summary>
        public TutorialToggleGroupItem TogglePrefab;

        public Transform TutorialToggleParent;

        #endregion

        #region members and accessors

        /// <summary>
        /// Taken from TutorialService.BlackBoard in InitializeTutorial; toggle handlers write to it
        /// and UpdateBlackboard serializes it.
        /// </summary>
        private Blackboard blackboard;

        private TutorialService tutorialService;

        /// <summary>
        /// Tutorial toggles, one for each variable in the tutorial
        /// blackboard.
        /// </summary>
        private List<TutorialToggleGroupItem> tutorialToggles = new List<TutorialToggleGroupItem>();
        
        #endregion


        #region Monobehaviour

        private void Start()
        {
            InitializeTutorial();
        }



        #endregion

        #region Button Callbacks

        public void ResetTutorialProgress()
        {
            this.tutorialService.ResetTutorialProgress();
            this.PersistStorage();
        }

        public void UpdateBlackboard()
        {
            // Serializing first and calling ForceSave second means the save runs after the service
            // has received the new state.
            this.tutorialService.SerializeTutorialState(this.blackboard.Serialize());
            KeyValueStorage.ForceSave();
        }

        /// <summary>
        /// Setting isOn fires onValueChanged for each toggle that changes, so each one reaches
        /// TutorialVarToggled.
        /// </summary>
        public void SelectAllChanged(bool value)
        {
            for (int i = 0; i < this.tutorialToggles.Count; i++)
            {
                this.tutorialToggles[i].CompletedToggle.isOn = value;
            }
        }

        #endregion

        private void PersistStorage()
        {
            KeyValueStorage.ForceSave();
        }

        private void InitializeTutorial()
        {
            this.tutorialService = TutorialService.Instance;
            this.blackboard = this.tutorialService.BlackBoard;

            // get tutorial values
            string[] variableNames = blackboard.GetVariableNames(typeof(bool));
            // Only bool variables get rows; each row's label is the variable name, which
            // TutorialVarToggled uses as the lookup key.
            foreach (string var in variableNames)
            {
                bool val = blackboard.GetValue<bool>(var);
                TutorialToggleGroupItem newToggle = Instantiate<TutorialToggleGroupItem>(TogglePrefab);
                this.tutorialToggles.Add(newToggle);
                // isOn is set before OnCompleted is assigned, so showing the stored value does not
                // write it back.
                newToggle.CompletedToggle.isOn = val;
                newToggle.ToggleName.text = var;
                newToggle.transform.SetParent(this.TutorialToggleParent, false);
                newToggle.OnCompleted = TutorialVarToggled;
            }
        }

        #region Event Handlers

        private void TutorialVarToggled(string name, bool value)
        {
            // If no variable is found for the name, the toggle change is dropped.
            Variable<bool> var = this.blackboard.GetVariable<bool>(name);
            if (var != null)
            {
                var.value = value;
            }
        }
        #endregion
    }
}
