/*
 * Tutorial row: besides the base button, its CompletedToggle reports the row label and new value
 * through OnCompleted, which stays silent until a handler is assigned.
 */
using System;
using Jalrivia.GameSystem.Services;
using UnityEngine;

namespace Jalrivia.GameSystem.UI
{
    using UnityEngine.UI;
    using UnityEngine.Events;

    public class TutorialToggleGroupItem : DebugToggleGroupItem
    {
        public Toggle CompletedToggle;

        public Action<string, bool> OnCompleted;

        protected override void Awake()
        {
            base.Awake();

            this.CompletedToggle.onValueChanged.AddListener((on) => { CompletedValueChanged(on); });
        }

        private void CompletedValueChanged(bool value)
        {
            if(this.OnCompleted != null)
            {
                this.OnCompleted(this.ToggleName.text, value);
            } 
        }
    }
}
