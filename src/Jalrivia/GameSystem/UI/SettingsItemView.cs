/*
 * Fills one settings row with a label and its value text.
 */
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
	using Jalrivia.Shared.Base;

	public class SettingsItemView : BaseMonoBehaviour
	{
		public Text Label;

		public Text Value;

		public void Initialize(string label, string value)
		{
			Label.text = label;
			Value.text = value;
		}
	}
}
