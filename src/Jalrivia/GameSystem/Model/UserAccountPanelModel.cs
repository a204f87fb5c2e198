/*
 * Holds the account panel's state: the shown player, back-button and settings flags, the two
 * services it reads, and a flag the controller uses to subscribe to service changes only once.
 */
using UnityEngine;
using Jalrivia.Shared;

namespace Jalrivia.GameSystem.Model
{
	public class UserAccountPanelModel : BaseModel
	{
		public bool ActivatedOnce = false;

		public PlayerInfo PlayerInfo
		{
			get;
			set;
		}

		public bool BackButtonActive
		{
			get;
			set;
		}

		public bool SettingsInitialized
		{
			get;
			set;
		}

		public Services.FightingService FightingService
		{
			get;
			set;
		}

		public Services.UserAccountService AccountService
		{
			get;
			set;
		}
	}
}
