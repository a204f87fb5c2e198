/*
 * Names panel and dialog prefabs under a shared base folder. Panel values are bare prefab names,
 * mostly starting with "p". Dialog and debug values include a subfolder.
 */
using Jalrivia.GameSystem.UI;
using UnityEngine;

namespace Jalrivia.GameSystem
{
    /// <summary>
    /// References to the panels used in the game
    /// </summary>
    public class PanelsConstants
    {
        /// <summary>
        /// The trailing slash lets plain concatenation build a full path. PanelsPath + MapPanel
        /// gives "Prefabs/UIPanels/pMap", and PanelsPath + HealFighterDialog gives
        /// "Prefabs/UIPanels/Dialogs/HealFighterDialog".
        /// </summary>
        public const string PanelsPath = "Prefabs/UIPanels/";
        /// <summary>
        /// Values can differ from the constant names, as with pMainMenu (no Panel suffix) or
        /// pLeaderboardPanel for LeaderboardsPanel, so copy the prefab name exactly.
        /// </summary>
        public const string MainMenuPanel = "pMainMenu";
        public const string MapPanel = "pMap";
        public const string BluetoothPanel = "pBluetoothPanel";
        public const string BootPanel = "pBootPanel";
        public const string TransitionPanel = "pTransitionPanel";
        public const string NavigationPanel = "pNavigation";
        public const string AccountInfoPanel = "pAccountInfo";
        public const string CharacterBuilderPanel = "pCharacterBuilder";
        public const string StorePanel = "pStorePanel";
        public const string MatchResultsPanel = "pMatchResults";
        public const string InGameCardsPanel = "pInGameCards";
        public const string InventoryPanel = "pInventoryPanel";
        public const string NetworkInfoPanel = "pNetworkInfoPanel";
        public const string TutorialPanel = "pTutorialPanel";
        public const string BattleUIPanel = "pBattleUI";
        public const string BattleTestPanel = "pBattleTestUI";
        public const string RewardInfoPanel = "pRewardInfoPanel";
        public const string SocialPanel = "pSocialPanel";
        public const string SettingsPanel = "pSettingsPanel";
        public const string LeaderboardsPanel = "pLeaderboardPanel";
        public const string VaultPanel = "pVaultPanel";
        public const string AchievementPanel = "pAchievementPanel";
        public const string LoadingScreenPanel = "pLoadingScreen";
        public const string TermsOfServicePanel = "pTermsOfServicePanel";
        public const string AndroidPermissionPanel = "pAndroidPermissionPanel";

        /// <summary>
        /// The "p" prefix is not used consistently inside Dialogs: this value has none, while
        /// PurchaseItemDialog and GenericDialog do.
        /// </summary>
        public const string HealFighterDialog = "Dialogs/HealFighterDialog";
        public const string PurchaseItemDialog = "Dialogs/pPurchaseItemDialog";
        public const string MasteryTreeSubNodeGridDialog = "Dialogs/MasteryTreeSubNodeGridDialog";
        public const string WelcomeScreenDialog = "Dialogs/WelcomeScreenDialog";
        public const string CloneUIDialog = "Dialogs/CloneUIDialog";
        public const string CreditsDialog = "Dialogs/CreditsDialog";
        /// <summary>
        /// Debug panels sit in their own "Debug/" subfolder, not "Dialogs/".
        /// </summary>
        public const string DebugDataManipulation = "Debug/DebugUserDataManipulationPanel";
        public const string DebugClyde = "Debug/DebugClydePanel";
        public const string GenericDialog = "Dialogs/pGenericDialog";
        public const string VaultConfirmDialog = "Dialogs/VaultConfirmDialog";

        /// <summary>
        /// All three rematch entries point to prefab names starting with Bluetooth, not Rematch.
        /// </summary>
        public const string RematchDialog = "Dialogs/BluetoothRematchDialog";
        public const string RematchWaitDialog = "Dialogs/BluetoothWaitRematchDialog";
        public const string RematchEndDialog = "Dialogs/BluetoothEndDialog";
        public const string MatchResultLevelUpDialog = "Dialogs/MatchResultLevelUpDialog";

    }
}
