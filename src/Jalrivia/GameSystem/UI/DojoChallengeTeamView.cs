/*
 * Switches a team panel between its attacker and defender selection sub-views. Initialize hides
 * both; SelectAttackers or SelectDefenders opens one with the dojo service's current fighters and
 * the dojo team size, and ProcessBackPressed closes the open one by calling its FightersSelected.
 */
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using System.Collections.Generic;
using ZalviDor.ServiceManager.SmartServer.DataAccess;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
	public class DojoChallengeTeamView : Jalrivia.Shared.Base.BaseMonoBehaviour
	{
		#region Fields
		public DojoChallengeSelectAttackersView SelectAttackersView;
		public DojoChallengeSelectDefendersView SelectDefendersView;

		CharacterInfoWidget fighterToReplace;
		DojoService dojoService;
		#endregion

		#region Methods
		
		protected override void OnDestroy()
        {
            base.OnDestroy();
        }
		
		public void Initialize()
		{
			dojoService = DojoService.Instance;
			SelectAttackersView.gameObject.SetActiveSafe(false);
			SelectDefendersView.gameObject.SetActiveSafe(false);
		}
		
		public void SelectAttackers()
		{
			SelectAttackersView.gameObject.SetActiveSafe(true);
			
			// A null result means no attackers are locked yet, so the sub-view starts from an
			// empty list.
			List<FighterInfo> lockedList = Jalrivia.GameSystem.Services.DojoService.Instance.GetAttackers();
			if (lockedList == null)
				lockedList = new List<FighterInfo>();

			SelectAttackersView.Initialize(ref lockedList, DojoInfo.NumFightersForDojo, false);
		}
				
		public void SelectDefenders()
		{
			SelectDefendersView.gameObject.SetActiveSafe(true);

            List<FighterInfo> fightersSelected = Jalrivia.GameSystem.Services.DojoService.Instance.DojoDataModel.DefensiveDojo.Fighters;

            // Passes the defensive dojo's own fighter list by ref, then calls FightersSelected at
            // once, the same call that pressing back makes.
            SelectDefendersView.Initialize(ref fightersSelected, DojoInfo.NumFightersForDojo, true);
            SelectDefendersView.FightersSelected();
		}
		
		public bool ProcessBackPressed()
		{
			bool backProcessed = false;

			// The attackers view is checked first; false is returned when neither sub-view is
			// active so the caller handles back itself.
			if (SelectAttackersView.gameObject.activeSelf)
			{
				backProcessed = true;
				SelectAttackersView.FightersSelected();
			}
			else if (SelectDefendersView.gameObject.activeSelf)
			{
				backProcessed = true;
				SelectDefendersView.FightersSelected();
			}

			return backProcessed;
		}
		
		#endregion
	}
}
