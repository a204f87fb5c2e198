/*
 * Shows a fighter's rarity as stars. If predefined items are set, it fills the first rarity+1 of
 * them. Otherwise it rebuilds its star children by cloning StarImage rarity+1 times.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Utilities;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;

namespace Jalrivia.GameSystem.UI
{
	public class CharacterRarityWidget : BaseMonoBehaviour
	{
		public Image							StarImage;
		public RectTransform					StarParent;

		public List<CharacterRarityWidgetItem>	PreDefinedWidgetItems;

		public virtual void SetStars(int rarity)
		{
			if(PreDefinedWidgetItems != null && PreDefinedWidgetItems.Count > 0)
			{
				FillItems(rarity);
			}
			else
			{
				StarParent.transform.DestroyChildren();
				// Rarity is zero-based: rarity 0 gives one star and rarity 2 gives three.
				for(int i = 0; i < rarity+1; i++)
				{
					Image img = GameObject.Instantiate(StarImage);
					img.transform.SetParent(StarParent, false);
				}
			}
		}

		private void FillItems(int rarity)
		{
			for(int i = 0; i < PreDefinedWidgetItems.Count; i++)
			{
				// The comparison i <= rarity fills items 0 through rarity, so rarity 2 fills the
				// first three.
				PreDefinedWidgetItems[i].SetFull(i <= rarity);
			}
		}
	}
}
