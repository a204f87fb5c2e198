using UnityEngine;
using UnityEngine.UI;
using Jalrivia.GameSystem.Definitions;
using ZalviDor.Common;

namespace Jalrivia.GameSystem.UI
{
	public class CardCategoryFilter : Jalrivia.Shared.Base.BaseMonoBehaviour
	{
		public CardDefinition.CardCategory CardCategory;

		public Toggle Toggle;
		
		public Image SelectedBackground;
		public Image UnSelectedBackground;
		public Image SelectedForeground;
		public Image UnSelectedForeground;
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			
			// Removes the listener added in Initialize so a destroyed filter is not called back.
			Toggle.onValueChanged.RemoveListener (OnToggleValueChanged);
		}
		
		public void Initialize ()
		{
			// Set the transition to none for images only since the transition is used for background selection.
			Toggle.toggleTransition = Toggle.ToggleTransition.None;

			// Hook the value changed delegate to set our active / inactive images.
			Toggle.onValueChanged.AddListener (OnToggleValueChanged);
			
			Toggle.isOn = false;
			// Setting isOn to its current value raises no change event, so the images are set
			// directly here.
			OnToggleValueChanged (false);
		}
		
		void OnToggleValueChanged (bool newValue)
		{
			// Set the active foreground and background elements.
			SelectedBackground.enabled = newValue;
			SelectedForeground.enabled = newValue;
			UnSelectedBackground.enabled = !newValue;
			UnSelectedForeground.enabled = !newValue;
		}
	}
}
