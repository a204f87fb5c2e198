/*
 * Shows one live event detail entry as a character widget with its fight duration, greying the
 * widget out when the shown result is a loss.
 */
using ZalviDor.Common;
using Jalrivia.Shared.Extensions;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
	public class LiveEventDetailsItem : CharacterInfoWidget
	{
	
		#region Editor
		public Text FightDuration;
		#endregion
		

		#region Properties

		public LiveEventDetailsDefinition Details
		{
			get { return details; }
			set
			{
				details = value;
				OnDetailsSet();
			}
		}
		#endregion

		#region Internal

		public override void OnResultSet(BattleResults.ResultType resultType, bool isInit)
		{	
			// Every other result passes false, so the flag follows the latest result.
			SetDisabled((resultType == BattleResults.ResultType.Loss));
		}
		
		private void OnDetailsSet()
		{
			// A BattleDuration of 45 reads "45 sec"; the setter formats right away, so Details
			// must not be set to null.
			FightDuration.text = string.Format("{0} sec", details.BattleDuration.ToString());
		}

		LiveEventDetailsDefinition details;		

		#endregion
	}
}
