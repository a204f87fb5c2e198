/*
 * Defines NodeCanvas tasks for tutorial graphs. They toggle back-button messages, check feature
 * unlock and tutorial-start permission, and leave the in-game scene behind a loading screen.
 */
namespace Jalrivia.GameSystem.UI {
	using ZalviDor.Common;
	using Jalrivia.GameSystem.Services;
	using Jalrivia.Shared.Base;
	using Jalrivia.Shared.Extensions;
	using Jalrivia.Shared.Managers;
	using NodeCanvas.Framework;
	using InGameTagDefinition = Jalrivia.GameSystem.Definitions.InGameTagDefinition;
	using UnityEngine;

	public class AllowBackButtonTask : ActionTask {
		public bool Allow = true;

		protected override void OnExecute() {
			base.OnExecute();
			ViewManager.Instance.SendMessageOnBackPressed = Allow;
			// Ends right away, so the graph moves on in the same step.
			EndAction();
		}
	}

	public class CheckFeatureUnlockedCondition : ConditionTask {
		public Jalrivia.GameSystem.Definitions.LevelDefinition.eLevelLockedFeature Feature;

		protected override bool OnCheck() {
			// Returns false instead of throwing when the service is not yet available;
			// CheckStartTutorialCondition does the same.
			return UserAccountService.Instance != null && UserAccountService.Instance.IsFeatureUnlocked(Feature);
		}
	}

	public class CheckStartTutorialCondition : ConditionTask {
		protected override bool OnCheck() {
			return TutorialService.Instance != null && TutorialService.Instance.AllowTutorialStart;
		}
	}

	public class ExitInGameTask : TutorialBaseTask {
		protected override void OnExecute() {
			base.OnExecute();
			ViewManager.Instance.ShowPanel("pLoadingScreen", true, panelObject => {
				var loadingPanel = panelObject.GetComponent<LoadingScreenController>();
				if (loadingPanel != null) {
					loadingPanel.SetParameters(null, null, false);
				}
			});
			// The action ends only in the unload callback, so the graph waits until the fight
			// scene is unloaded.
			BindingService.Instance.UnloadFightScene(false, true, () => { EndAction(); });
		}
	}
}
