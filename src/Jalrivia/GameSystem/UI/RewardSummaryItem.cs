/*
 * Holds the UI references for one entry in the reward summary. RewardSummaryView creates each
 * entry and hands it to InitializeSummaryItem of the matching IRewardSummary.
 */
using Jalrivia.Shared.Base.Components;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.GameSystem.AssetCache;
using Jalrivia.Shared.Views.Components;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;

namespace Jalrivia.GameSystem.UI
{
	public class RewardSummaryItem : BaseMonoBehaviour
	{
		[Header("General")]
		public Text ItemName;
		public Text ItemCount;
		public Image ItemImage;
		public GameObject ItemNameContainer;

		[Header("Card")]
		public CardView CardView;

		[Header("Fighter")]
		public CharacterBuilderSelectFighterWidget CharacterPrefab;
		public Transform CharacterAnchor;
		public CharacterBuilderSelectFighterWidget CharacterWidget;
	}
}
