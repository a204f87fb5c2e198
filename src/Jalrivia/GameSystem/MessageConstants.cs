/*
 * String identifiers for messages, grouped by area: controllers, panels, player info, rewards,
 * match, simulation, input, editing, graphics, vault, store, paging, deck building and story.
 * Values do not always equal the constant names, so match on the string value when tracing a
 * message.
 */
namespace Jalrivia.GameSystem
{
    public class MessageConstants
    {
        // Controller
        public const string InitControllersMsg = "InitControllersMsg";
        public const string LoadControllerStartMsg = "LoadControllerStartMsg";
        public const string LoadControllerDoneMsg = "LoadControllerDoneMsg";
        // Panels
        public const string ShowTransitionScreenMsg = "ShowTransitionScreenMsg";
        public const string HideTransitionScreenMsg = "HideTransitionScreenMsg";
        /// <summary>
        /// The value ends in "Msg" although the constant name does not.
        /// </summary>
        public const string PreLoadPanelsComplete = "PreLoadPanelsCompleteMsg";
        // Player Info
        public const string PlayerInfoLoadedMsg = "PlayerInfoLoadedMsg";

        /// <summary>
        /// Both reward constants leave "Msg" out of the name but keep it in the value.
        /// </summary>
        public const string ModeRewardsPublished = "ModeRewardsPublishedMsg";
        public const string MatchRewardsPublished = "MatchRewardsPublishedMsg";

        public const string MatchResultsPublishedMsg = "MatchResultsPublishedMsg";
        /// <summary>
        /// The reverse case: the name has "Msg" and the value does not.
        /// </summary>
        public const string FragmentRedeemedMsg = "FragmentRedeemed";


        //Fighter Live Events
        public const string MatchPreviousExpPulblishedMsg = "MatchPreviousExpPulblishedMsg";
        public const string PlayerLevelUpMsg = "PlayerLevelUpMsg";
        public const string ActCompleteMsg = "ActCompleteMsg";

        // Match
        // Simulation
        public const string PauseSimulation = "PauseSimulation";
        public const string ResumeSimulation = "ResumeSimulation";
        /// <summary>
        /// The value is "GamePauseMsg", while the two simulation values above have no suffix.
        /// </summary>
        public const string GamePause = "GamePauseMsg";

        // Input
        public const string BackMsg = "BackPressedMsg";

        // Editing
        public const string OnExitObjectFocusMsg = "ExitObjectFocusMsg";
        /// <summary>
        /// "On" appears only in the constant names of this group, and the values start with Exit or
        /// Enter.
        /// </summary>
        public const string OnEnterEditModeMsg = "EnterEditModeMsg";
        public const string OnExitEditModeMsg = "ExitEditModeMsg";

        // Graphics Related
        public const string ShowBGTypeMsg = "ShowBGTypeMsg";

        // UI 
        public const string SelectFighterViewPopulatedMsg = "SelectFighterViewPopulated";

        /// <summary>
        /// This value has no suffix, like SelectFighterViewPopulatedMsg above.
        /// </summary>
        public const string RewardPanelDismissedMsg = "RewardPanelDismissed";

        // Vault Page
        public const string VaultUnlockChestMsg = "UnlockChestMsg";
        /// <summary>
        /// The unlock value above lacks the "Vault" prefix, but the refresh values keep it.
        /// </summary>
        public const string VaultSlotRefreshMsg = "VaultSlotRefreshMsg";
        public const string VaultKeyRefreshMsg = "VaultKeyRefreshMsg";

        // Store Pack Page
        public const string StorePackRefreshMsg = "StorePackRefreshMsg";
        public const string StorePackEnableMsg = "StorePackEnableMsg";

        //ScrollPages
        public const string ScrollRectPageChangedMsg = "ScrollRectPageChangedMsg";

        //Deck Builder/Character Builder
        public const string NewDeckSelectedMsg = "NewDeckSelectedMsg";

        //Story UI messages 
        public const string StoryRewardAcceptedMsg = "StoryRewardAccepted";
    }
}
