/*
 * Holds the settings panel's subviews and hides the debug menu button in non-debug builds when it
 * wakes.
 */
using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.Extensions;

using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
	public class SettingsPanelView : BaseUIView 
	{
		public SettingsView		SettingsSubView;
		public SettingsDebugView DebugSubView;
		public Button 			DebugMenuButton;

		private void Awake()
		{
			DebugMenuButton.gameObject.SetActiveSafe(Debug.isDebugBuild);
		}
	}
}
