/*
 * Grid item that exposes an image and a name field for a reward entry.
 */
using ZalviDor.Common;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
	public class MatchResultsReward : FillableGridItem
	{
		public MatchResultsReward()
		{
		}

		public Image  RewardImage;
		public Text   RewardName;
	}
}
