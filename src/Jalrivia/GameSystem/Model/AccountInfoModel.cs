/*
 * Holds the account panel's state and references: player info, menu flags, the services it reads
 * from, and a lazily found social controller.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;

namespace Jalrivia.GameSystem.Model
{
	public class AccountInfoModel : BaseModel
	{
		public bool ActivatedOnce = false;

		public AccountInfoModel()
		{
			
		}
	
		// Player Info
		public PlayerInfo PlayerInfo { get; set; }

		// MenuState
		public bool BackButtonActive {get; set; }
		public bool SettingsInitialized {get; set;}

		// Service References
		public FightingService FightingService {get; set;}
		public UserAccountService AccountService { get; set;}

		// Controller References
		SocialPanelController socialController;
		public SocialPanelController SocialController
		{
			get
			{
				// Looked up through ControllerManager on first read and then cached. If the lookup
				// returns null, it is repeated on the next read.
				if (socialController == null)
				{
					socialController = Singleton<ControllerManager>.Instance.FindControllerOfType<SocialPanelController>();
				}
				return socialController;
			}
			set { socialController = value; }
		}
	}
}
