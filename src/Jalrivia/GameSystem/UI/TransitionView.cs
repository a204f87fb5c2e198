using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
	/// <summary>
	/// Simple view containing the transition image.
	/// </summary>
	public class TransitionView : MonoBehaviour
	{
		/// <summary>
		/// Image whose alpha TransitionManager fades from 1 to 0.
		/// </summary>
		public Image Image = null;
	}
}
