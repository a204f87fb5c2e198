/*
 * A toggle for one element type that switches between selected and unselected background and
 * foreground images as its value changes. Initialize disables the toggle's transition, subscribes
 * the handler and forces the off state, and OnDestroy removes the handler.
 */
using Jalrivia.Shared.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Base;

namespace Jalrivia.GameSystem.UI
{ 
    public class ElementFilter : BaseMonoBehaviour
    {
        public ElementDefinition.ElementType ElementType;

        public Toggle Toggle;
        public Image SelectedBackground;
        public Image UnSelectedBackground;
        public Image SelectedForeground;
        public Image UnSelectedForeground;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
        }

        public void Initialize()
        {
            Toggle.toggleTransition = Toggle.ToggleTransition.None;
            Toggle.onValueChanged.AddListener(OnToggleValueChanged);
            Toggle.isOn = false;
            // This is called directly so the images match the off state even when the toggle was
            // already off, since setting isOn to an unchanged value raises no change event.
            OnToggleValueChanged(false);
        }

        // Toggle On Events:
        private void OnToggleValueChanged(bool newValue)
        {
            // Each image is optional and null ones are skipped, and the selected images show
            // exactly when the unselected ones are hidden.
            if (SelectedBackground != null)
            {
                SelectedBackground.enabled = newValue;
            }

            if (SelectedForeground != null)
            {
                SelectedForeground.enabled = newValue;
            }

            if (UnSelectedBackground != null)
            {
                UnSelectedBackground.enabled = !newValue;
            }

            if (UnSelectedForeground != null)
            {
                UnSelectedForeground.enabled = !newValue;
            }
        }

    }
}
