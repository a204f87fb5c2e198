/*
 * Tutorial condition that is true when a MapController exists and its model's Mode equals the
 * configured FightOrigin, and false when there is no ControllerManager or no controller.
 */
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Managers;
using UnityEngine;

namespace Jalrivia.GameSystem.UI
{
    public class SelectedGameModeConditional : NodeCanvas.Framework.ConditionTask
    {
		public ZalviDor.Common.BattleContext.FightOrigin Mode;

		protected override bool OnCheck()
		{
            MapController controller = ControllerManager.Instance != null ? ControllerManager.Instance.FindControllerOfType<MapController>() : null;
            if(controller == null)
            {
                return false;
            }
            return controller.Model.Mode == Mode;
		}
    }
}
