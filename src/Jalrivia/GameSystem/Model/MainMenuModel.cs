/*
 * Holds the main menu's state: flags for first activation and for a pending quit prompt, the
 * featured fighter, and references to the fighting service, the player's info and two sibling
 * controllers. The constructor reads the fighting service singleton once and copies its PlayerInfo
 * reference at that moment. The account info and inventory controllers are looked up lazily
 * through ControllerManager on first read and then cached.
 */
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.GameSystem.Chrono;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using UnityEngine;

using Jalrivia.GameSystem.UI;

namespace Jalrivia.GameSystem.Model
{
    public class MainMenuModel : BaseModel
    {
        /// <summary>
        /// Set by MainMenuController on its first Activate, so live event subscription and syncing
        /// happen once per model.
        /// </summary>
        public bool ActivatedOnce = false;
        /// <summary>
        /// Guards the quit dialog so repeated quit requests don't stack dialogs; cleared when the
        /// dialog answers.
        /// </summary>
        public bool IsTryingToQuit;

        public MainMenuModel()
        {
            FightingService = FightingService.Instance;

            // PlayerInfo is read here only, so a later change to the service's PlayerInfo is not
            // seen unless this property is set again.
            PlayerInfo = FightingService.PlayerInfo;
        }

        public PlayerInfo PlayerInfo { get; set; }

        private FighterInfo featuredFighter;

        private AccountInfoController accountInfo;
        public AccountInfoController AccountInfo
        {
            get
            {
                // Only a null cache triggers the lookup, so a failed lookup is retried on the next
                // read, while a found controller is reused.
                if (accountInfo == null)
                {
                    accountInfo = ControllerManager.Instance.FindControllerOfType<AccountInfoController>();
                }
                return accountInfo;
            }
            set
            {
                accountInfo = value;
            }
        }

        private InventoryController inventoryController;

        public InventoryController InventoryController
        {
            get
            {
                // Same lazy, cached lookup as AccountInfo.
                if (inventoryController == null)
                {
                    inventoryController = ControllerManager.Instance.FindControllerOfType<InventoryController>();
                }
                return inventoryController;
            }
            set
            {
                inventoryController = value;
            }
        }

        public FightingService FightingService { get; set; }

        public FighterInfo FeaturedFighter
        {
            get { return featuredFighter; }
            set { featuredFighter = value; }
        }

    }
}
