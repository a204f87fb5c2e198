/*
 * Displays a live event as a map node. Initialize caches the node's grid object as a LiveEventInfo
 * and fills in reward icons, BuildDetails fills the title, art, description, recommended level and
 * fighter list from the event definition, and UpdateItem refreshes the select button and countdown
 * text. The select button starts disabled and becomes interactable only while the event reports
 * itself active.
 */
using Jalrivia.Shared.EventSystem;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using System;
using ZalviDor.Common;
using ZalviDor.ServiceManager.SmartServer.DataAccess;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
	public class LiveEventNode : MapNode
	{
		#region Fields

		public CharacterInfoWidget CharacterInfo;
		public Image EventBackground;
		public Text TimeRemainingText;
		public Text Description;
		public Text SuggestedPower;
		
		[Header("BaseReward")]
		public Image BaseRewardImage;
		public Text BaseRewardText;
		
		[Header("BonusReward")]
		public Image BonusRewardImage;
		public Text BonusRewardText;
		
		LiveEventInfo liveEvent;

		/// <summary>
		/// Reused by GetTimeRemainingText through ref; BuildDetails resets it to empty.
		/// </summary>
		string timeRemainingTextBuffer = String.Empty;
		#endregion

		#region Properties
		public LiveEventInfo LiveEvent
		{
			// Null when the grid object is not a LiveEventInfo.
			get { return GridObject as LiveEventInfo; }
		}
		#endregion

		#region Methods

		public override void Initialize()
		{
			base.Initialize();
			liveEvent = this.LiveEvent;
			
			// Stays disabled until UpdateItem sets it from the event's IsActive.
			if (SelectItemButton != null)
				SelectItemButton.interactable = false;
			
			// Rewards are filled only when an event is present and both reward images are
			// assigned.
			if (liveEvent != null && BaseRewardImage != null && BonusRewardImage != null)
				InitializeRewards();
		}
		
		public void BuildDetails()
		{
			// Calls the base Initialize rather than this class's, so liveEvent and the rewards are
			// not set up here.
			base.Initialize();
			
			GameDataStore database = GameDataStore.Instance;

			LiveEventDefinition definition = LiveEvent.Definition;

			// Rebuilt from the event's detail entries; the first fighter, if any, is shown in
			// CharacterInfo.
			FightersForNode.Clear();
			
			if (LiveEvent.DetailsList.Count > 0)
			{
				for (int i = 0; i < LiveEvent.DetailsList.Count; ++i)
				{
					FightersForNode.Add(LiveEvent.DetailsList[i].FighterInfo);
				}
			}

			NodeTitle.text = definition.Name;
			EventBackground.sprite = definition.GetImage();
			
			if (CharacterInfo != null && FightersForNode.Count > 0)
			{
				CharacterInfo.FighterInfo = FightersForNode[0];
			}
			
			if (Description != null)
			{
				Description.text = definition.Description;
			}
			
			if (SuggestedPower != null)
			{
				SuggestedPower.text = definition.RecommendedLevel.ToString();
			}
			
			timeRemainingTextBuffer = String.Empty;
		}
		
		public override void UpdateItem()
		{
			base.UpdateItem();
			
			// Nothing is refreshed until Initialize has cached a live event.
			if (liveEvent == null)
				return;
			
			if (SelectItemButton != null)
				SelectItemButton.interactable = liveEvent.IsActive;

			liveEvent.GetTimeRemainingText(ref timeRemainingTextBuffer);
			TimeRemainingText.text = timeRemainingTextBuffer;
		}
		
		void InitializeRewards()
		{
			// Base reward uses the tier above the current one and bonus the current tier: a tier
			// of 2 looks up tier 3 for base and tier 2 for bonus.
			CatalogMetadataDefinition baseReward = LiveEvent.GetRewardDefinitionForTier(LiveEvent.GetRewardTier() +  1);
			CatalogMetadataDefinition bonusReward = LiveEvent.GetRewardDefinitionForTier(LiveEvent.GetRewardTier());
			
			// A missing base reward or sprite hides the base slot and returns early, leaving the
			// bonus slot as it was.
			if (baseReward == null)
			{
				BaseRewardImage.enabled = false;
				BaseRewardText.text = String.Empty;
				return;
			}
			else
			{
				BaseRewardImage.enabled = true;
				Sprite sprite = UIResourceService.Instance.GetItemImage(baseReward.SpriteName);
				
				if (sprite == null)
				{
					BaseRewardImage.enabled = false;
					BaseRewardText.text = String.Empty;
					return;
				}
				else
				{
					BaseRewardImage.sprite = sprite;
					BaseRewardText.text = baseReward.DisplayName;
				}
			}
			
			// The bonus is shown only when it exists and is a different definition object from the
			// base reward.
			if (bonusReward != null && bonusReward != baseReward)
			{
				BonusRewardImage.enabled = true;
				Sprite sprite = UIResourceService.Instance.GetItemImage(bonusReward.SpriteName);
				
				if (sprite == null)
				{
					BonusRewardImage.enabled = false;
					BonusRewardText.text = String.Empty;
				}
				else
				{
					BonusRewardImage.sprite = sprite;
					BonusRewardText.text = bonusReward.DisplayName;
				}
			}
			else
			{
				BonusRewardImage.enabled = false;
				BonusRewardText.text = String.Empty;
			}
		}
		
		#endregion
	}
}
