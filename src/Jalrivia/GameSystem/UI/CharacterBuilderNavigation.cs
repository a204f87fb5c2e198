/*
 * Declares a component with only an empty constructor and no behaviour of its own.
 */
namespace Jalrivia.GameSystem.UI
{
	using Jalrivia.Shared.Base;
	using UnityEngine.UI;
	using Jalrivia.Shared.Extensions.UI;
	
	public class CharacterBuilderNavigation : BaseMonoBehaviour
	{
		public CharacterBuilderNavigation()
		{
		}
	}
}
