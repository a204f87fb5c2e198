/*
 * Shows a notification text and enables or disables the quit button's component, not its
 * GameObject.
 */
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
	using Jalrivia.Shared.Base;

	public class ForceQuitView : BaseMonoBehaviour
	{
		public Text NotificationMessage;

		public Button QuitButton; 

		public void Initialize(string message, bool quitEnabled)
		{
			NotificationMessage.text = message;
			QuitButton.enabled = quitEnabled;
		}
	}
}
