/*
 * Holds the reward display's buttons, of which RewardDisplayController wires only ContinueButton.
 */
using UnityEngine;
using Jalrivia.Shared.MVC.Views;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
	public class RewardDisplayView : MonoBehaviour
	{
		public Button ContinueButton;

		public Button DebugDupeButton;
		public Button DebugNewButton;
	}
}
