/*
 * Shows the details of one reward. ShowCallToAction hides every section except the call-to-action
 * line. ShowInfo records the duplicate and hide flags, sets the prompt, and then lets the reward
 * object fill the rest through InitializeRewardDisplay.
 */
using UnityEngine;
using Jalrivia.Shared.Base.Components;
using UnityEngine.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;

namespace Jalrivia.GameSystem.UI
{
	public class RewardItemInfoSubView : BaseMonoBehaviour
	{
		[Header("General")]
		public Text ItemName;
		public Text ItemCount;
		public Text DuplicateText;
		public Text CallToActionText;
		public Text RarityText;
		public Text RewardCount;

		[Header("Fighter")]
		public CharacterInfoScrollView CharacterScrollView;

		/// <summary>
		/// Rarity labels, ordered from common to rarest.
		/// </summary>
		public string[] RarityStrings = new string[]{
			"COMMON",
			"RARE",
			"VERY RARE",
			"SUPER RARE"
		};
		public Color[] RarityColors;
		public bool CurrentItemIsDuplicate;
		public bool HideInfo;

		[Header("Containers")]
		public GameObject NameContainer;
		public GameObject RarityContainer;
		public GameObject ItemCountContainer;
		public GameObject RewardCountContainer;
		public GameObject CallToActionContainer;

		public void ShowCallToAction(string action)
		{
			NameContainer.SetActiveSafe(false);
			ItemCountContainer.SetActiveSafe(false);
			CallToActionContainer.SetActiveSafe(true);
			DuplicateText.gameObject.SetActiveSafe(false);
			RarityContainer.SetActiveSafe(false);
			CharacterScrollView.gameObject.SetActiveSafe(false);
			RewardCountContainer.SetActiveSafe(false);
			CallToActionText.text = action;
		}

		public void ShowInfo(IRewardDisplay itemInfo, bool isDuplicate, bool shouldHideInfo)
		{
			CurrentItemIsDuplicate = isDuplicate;
			HideInfo = shouldHideInfo;
			DuplicateText.gameObject.SetActiveSafe(CurrentItemIsDuplicate);

			// Non-duplicates get the claim prompt and duplicates get the convert prompt.
			CallToActionText.text = !CurrentItemIsDuplicate ? "TAP TO CLAIM" : "TAP TO CONVERT TO {0}";

			CallToActionContainer.SetActiveSafe(true);

			// Called last, so the reward sees CurrentItemIsDuplicate and HideInfo already set and
			// can override the texts and containers set above.
			itemInfo.InitializeRewardDisplay(this);
		}
	}
}
