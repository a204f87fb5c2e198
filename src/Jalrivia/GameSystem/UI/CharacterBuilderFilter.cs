/*
 * Tags a child object with the builder state it stands for and lets its label be replaced.
 * CharacterBuilderFilterSet looks filters up by FilterType.
 */
namespace Jalrivia.GameSystem.UI
{
	using Jalrivia.GameSystem.Model;
	using Jalrivia.Shared.Base;
	using UnityEngine.UI;
	using Jalrivia.Shared;
	
	public class CharacterBuilderFilter : BaseMonoBehaviour
	{
		public CharacterBuilderModel.eBuilderState FilterType;
		public Text FilterName;
		
		public CharacterBuilderFilter()
		{
		}
		
		public void SetName(string newName)
		{
			FilterName.text = newName;
		}
	}
}
