/*
 * String names for music scenes and sound cues used by menus, rewards, story, dojo, character
 * actions and chest screens. Being const, the values are copied into callers at compile time, so a
 * changed value needs a rebuild of the code that uses it.
 */
namespace Jalrivia.GameSystem
{
    public class AudioConstants
    {
        /// <summary>
        /// Shares the "rm_Bgm_" prefix with CharSelectScreen below, while the scene names that
        /// follow have no prefix.
        /// </summary>
        public const string BGM = "rm_Bgm_menu";

        #region Music Game Scene Names

        public const string MusicSceneMenu = "menu";
        public const string MusicSceneCharasele = "charasele";
        public const string MusicSceneTutorial = "tutorial";
        public const string MusicSceneCustomize = "customize";
        public const string MusicSceneShop = "shop";
        #endregion

        #region Menu Tap Sounds
        
        /// <summary>
        /// Positive tap sounds
        /// </summary>
        public const string PositiveTap = "ps_tap_01";
        /// <summary>
        /// Positive taps use "ps_" with two-digit numbers. The first constant has no numeric
        /// suffix, but its value still ends in "_01".
        /// </summary>
        public const string PositiveTap2 = "ps_tap_02";
        public const string PositiveTap3 = "ps_tap_03";

        /// <summary>
        /// Neutral Tap sounds
        /// </summary>
        public const string NeutralTap = "nt_tap_01";
        /// <summary>
        /// Neutral taps follow the same pattern with "nt_".
        /// </summary>
        public const string NeutralTap2 = "nt_tap_02";
        public const string NeutralTap3 = "nt_tap_03";

        /// <summary>
        /// Negative Tap Sounds
        /// </summary>
        public const string NegativeTap = "ng_tap_01";
        /// <summary>
        /// The negative group has two variants, not three.
        /// </summary>
        public const string NegativeTap2 = "ng_tap_02";
        #endregion

        #region Reward Acquired Sounds

        /// <summary>
        /// Crystal and coin rewards each have four numbered cues.
        /// </summary>
        public const string CrystalEarn_1 = "crystal_01";
        public const string CrystalEarn_2 = "crystal_02";
        public const string CrystalEarn_3 = "crystal_03";
        public const string CrystalEarn_4 = "crystal_04";
        public const string CoinEarn_1 = "coin_01";
        public const string CoinEarn_2 = "coin_02";
        public const string CoinEarn_3 = "coin_03";
        public const string CoinEarn_4 = "coin_04";


        #endregion

        #region Story Mode Sounds 
        /// <summary>
        /// Story values use short forms such as "compl_" and "chap" rather than the constant names.
        /// </summary>
        public const string LevelUp = "level_up";
        /// <summary>
        /// Positive and negative charging are split by the "_ps" and "_ng" suffixes, and the dojo
        /// versions add a "dojo_" prefix.
        /// </summary>
        public const string BarChargingPositive = "charge_ps";
        public const string BarChargingNegative = "charge_ng";
        public const string FightCompleteWin = "compl_win";
        public const string FightCompleteLoss = "compl_loss";
        public const string NodeUnlocking = "node_unlock";
        public const string StartChapter = "start_chap";
        public const string ChapterComplete = "compl_chap";
        public const string ActComplete = "compl_act";
        public const string ChangeCharaCard = "story_change";
        public const string GetReady = "syvo_get_ready";
        public const string RerollDojos = "re_roll_dojo";

        /// <summary>
        /// These share the "chest_" prefix with the chest screen region below, so values must stay
        /// distinct across both regions.
        /// </summary>
        public const string ChestAwardedWin = "chest_win";
        public const string ChestAwardedLoss = "chest_loss";
        public const string ChestAvailable = "chest_avail";
        public const string ChestUnlock = "chest_unlock";
        public const string ChestOpen = "chest_open";
        #endregion

        #region Dojo Mode Sounds
        public const string DojoBarPositive = "dojo_charge_ps";
        public const string DojoBarNegative = "dojo_charge_ng";
        #endregion

        #region Character Action Sounds 
        /// <summary>
        /// Heal, revive and consumable cues each have four variants, 01 to 04.
        /// </summary>
        public const string HealCharacter_1 = "heal_char_01";
        public const string HealCharacter_2 = "heal_char_02";
        public const string HealCharacter_3 = "heal_char_03";
        public const string HealCharacter_4 = "heal_char_04";

        public const string ReviveCharacter_1 = "rev_char_01";
        public const string ReviveCharacter_2 = "rev_char_02";
        public const string ReviveCharacter_3 = "rev_char_03";
        public const string ReviveCharacter_4 = "rev_char_04";

        /// <summary>
        /// Consumable values start with "boost_char_", which does not match the constant names.
        /// </summary>
        public const string GenericConsumable_1 = "boost_char_01";
        public const string GenericConsumable_2 = "boost_char_02";
        public const string GenericConsumable_3 = "boost_char_03";
        public const string GenericConsumable_4 = "boost_char_04";
        #endregion


        #region Character Select Sounds 
        public const string CharSelectScreen = "rm_Bgm_charasele";
        #endregion 

        #region Chest Screen sounds  
        public const string ChestLight = "chest_light";   // same as UI
        public const string ChestDemo01 = "chest_demo01";
        public const string ChestDemo02 = "chest_demo02";
        public const string ChestDemo03 = "chest_demo03";
        public const string ChestKey = "chest_key";
        public const string ChestChapApp = "chest_chap_app";
        public const string ChestChapOpen = "chest_chap_open";
        /// <summary>
        /// Unlike its neighbours, this value lacks the "chest_" prefix, so a search by that prefix
        /// misses it.
        /// </summary>
        public const string ChestGetChara = "resrv_01"; 
        #endregion


    }
}
