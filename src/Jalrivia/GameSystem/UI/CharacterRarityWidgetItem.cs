/*
 * One rarity slot that shows either its empty image or its full image, never both.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Base;

namespace Jalrivia.GameSystem.UI
{
	public class CharacterRarityWidgetItem : BaseMonoBehaviour
	{
		public Image EmptyImage;
		public Image FullImage;

		public void SetFull(bool full)
		{	
			EmptyImage.enabled	= !full;
			FullImage.enabled	= full;
		}
	}
}
