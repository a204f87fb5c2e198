/*
 * Prepares the fighter selection screen for a story chapter node. Initialize sets the node's
 * fighter as the opponent and applies a stored clone whose name matches the node's clone name. It
 * then fills the teammate grid from StoryService's attackers. The overrides set the AI tuning for
 * Fighters[1]. They also add the story origin and node once the base has built the battle context.
 */
namespace Jalrivia.GameSystem.UI
{
	using System;
	using ZalviDor.Common;
	using ZalviDor.GameSystem.FighterCloning;
	using Jalrivia.GameSystem.DataAccess;
	using Jalrivia.GameSystem.Definitions;
	using Jalrivia.GameSystem.Services;
	using Jalrivia.Shared;
	using Jalrivia.Shared.Managers;
	using Jalrivia.Shared.Views.Components;
	using UnityEngine;

	public class StorySelectFighterView : SelectFighterView
	{
		public ChapterGraphNode SelectedNode { get; set; }
		public ChapterInfo ChapterInfo { get; set; }

		public override void Initialize(PlayerInfo playerInfo)
		{
			base.Initialize(playerInfo);

			selectedOpponent = SelectedNode.NodeInfo.FighterInfo;

			FighterClone cloneData;
			// Looks the clone up by the definition's clone name; with no match the opponent has no
			// clone.
			if (FighterCloningService.Instance.OtherClones.TryGetValue(SelectedNode.NodeInfo.Definition.CloneName, out cloneData))
			{
				selectedOpponent.Clone.Value = cloneData;
				AssignOpponentClone(selectedOpponent);
			}
			
			OpponentInfo.FighterInfo = selectedOpponent;
			OpponentInfo.Initialize();

			TeammateGrid.RefreshList(
				StoryService.Instance.GetAttackers(), () =>
				{
					// The first healthy fighter becomes the default pick; unhealthy fighters
					// become unselectable and their overlays update.
					UserFighterInfo.FighterInfo = null;
					for (int i = 0; i < TeammateGrid.FighterWidgets.Count; ++i)
					{
						var item = TeammateGrid.FighterWidgets[i];
						item.IsSelectable = item.FighterInfo.IsHealthy;
						if (item.IsSelectable && UserFighterInfo.FighterInfo == null)
						{
							UserFighterInfo.FighterInfo = item.FighterInfo;
							TeammateGrid.SetSelectedItemFromObject(item.FighterInfo);
						}

						item.UpdateDisabledOverlay();
					}

					TeammateGridPopulated();
					SetFightersForComparison();
				});
		}

		protected override void SetAIDifficulty()
		{
			// The chapter's AI difficulty is multiplied by the node's modifier and clamped to 0–1,
			// so 0.8 × 1.5 = 1.2 becomes 1.
			context.Fighters[1].OutGameDifficultyNormalized = Mathf.Clamp01(ChapterInfo.Definition.AIDifficulty * SelectedNode.NodeInfo.Definition.AIChapterDifficultyModifier);
			context.Fighters[1].AIActionOverride = SelectedNode.NodeInfo.Definition.ClassicAIActionId;
			context.Fighters[1].AIManagementOverride = SelectedNode.NodeInfo.Definition.ClassicAIManageId;
		}
		
		protected override void SetContext(Action OnSuccess, Action<string> OnFail)
		{
			// Falls back to the first teammate widget when nothing was picked.
			if (selectedFighter == null)
			{
				selectedFighter = TeammateGrid.FighterWidgets[0].FighterInfo;
			}
			StageName = SelectedNode.NodeInfo.Definition.StageName;
			// Story fields are written only on the success path, after the base has built the
			// context.
			base.SetContext(
				() =>
				{
					context.ChapterNode = SelectedNode.NodeInfo;
					context.Origin = (int)BattleContext.FightOrigin.Story;
					context.Fighters[1].DisplayName = context.Fighters[1].Fighter.FighterDefinition.Name;
					OnSuccess();
				}, OnFail);
		}

		protected override void FighterGrid_ItemSelected(FillableGridItem obj)
		{
			base.FighterGrid_ItemSelected(obj);
			SetFightersForComparison();
		}
	}
}
