/*
 * Lists reward summaries: Initialize creates one RewardSummaryItem per entry under Content and
 * hands it to that entry to set up.
 */
using Jalrivia.Shared.Base;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;

namespace Jalrivia.GameSystem.UI
{
	public class RewardSummaryView : BaseMonoBehaviour
	{
		public Transform Content;
		public RewardSummaryItem ItemPrefab;

		/// <summary>
		/// Items are appended, not replaced, so call ClearGrid first when showing a new set.
		/// </summary>
		public void Initialize(List<IRewardSummary> items)
		{
			for(int i = 0; i < items.Count; i++)
			{
				RewardSummaryItem newItem = Instantiate(ItemPrefab);
				newItem.transform.SetParent(Content, false);
				items[i].InitializeSummaryItem(newItem);
			}
		}

		public void ClearGrid()
		{
			Content.transform.DestroyChildren();
		}
	}
}
