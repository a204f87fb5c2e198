/*
 * Wraps a Unity Toggle for one story difficulty, swapping the selected and unselected images as it
 * turns on or off. It calls ToggledOnCallback only when it turns on. Initialize must run once
 * before use; it adds the listener that OnDestroy removes.
 */
namespace Jalrivia.GameSystem.UI
{
	using System;
	using Jalrivia.GameSystem.Definitions;
	using Jalrivia.Shared.Base;
	using UnityEngine;
	using UnityEngine.UI;

	public class DifficultyToggle : BaseMonoBehaviour
	{
		public Action<DifficultyToggle> ToggledOnCallback;

		public StoryDifficultyDefinition.eDifficultyType DifficultyType;

		public Toggle Toggle;
		public Image SelectedBackground;
		public Image UnSelectedBackground;
		public Image SelectedForeground;
		public Image UnSelectedForeground;

		public bool IsLocked { get; set; }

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
			// Setting isOn to false does not raise onValueChanged when the toggle is already off,
			// so the images are set explicitly here.
			OnToggleValueChanged(false);
		}
		
		public void SetLocked(bool isLocked)
		{
			// Locking hides only the selected background; the toggle still responds to clicks.
			SelectedBackground.enabled = !isLocked;
		}

		private void OnToggleValueChanged(bool newValue)
		{
			UnSelectedBackground.enabled = !newValue;
			SelectedForeground.enabled = newValue;
			UnSelectedForeground.enabled = !newValue;

			if (ToggledOnCallback != null)
			{
				if (newValue)
				{
					ToggledOnCallback(this);
				}
			}
		}
	}
}
