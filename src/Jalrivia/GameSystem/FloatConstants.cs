/*
 * Despite the class name, this holds string keys, not float values. Each const is an upper-case
 * identifier naming a tunable setting, grouped by area in the comments.
 */
namespace Jalrivia.GameSystem
{
	public class FloatConstants
	{
		//Network
		public const string UpdateInterval = "UPDATE_TIME_INTERVAL";

		// FighterDeckManager / CharacterBuilder
		public const string MaxNumDecks = "MAX_NUM_DECKS";

		// DeckBuilder
		public const string MaxNumCardsInDeck = "MAX_NUM_CARDS_IN_DECK";

		//Stats and Rating 
		public const string FighterRatingRarityMod = "FIGHTER_RATING_RARITY_MODIFIER";
		/// <summary>
		/// The constant names for the fighter keys shorten the word to Mod, but every key string
		/// spells out MODIFIER.
		/// </summary>
		public const string CardRatingRarityModifier = "CARD_RATING_RARITY_MODIFIER";
		public const string FighterRatingXPMod = "FIGHTER_RATING_XP_MODIFIER";

		//Dojos and Story UI constants
		public const string NumDojoChallengeNodes = "NUM_DOJO_CHALLENGES_ACTIVE";
		public const string DojoNumFightersPerDojo = "DOJO_NUM_FIGHTERS_PER_DOJO";
		public const string StoryNumUserFightersPerChapter = "STORY_NUM_USER_FIGHTERS_PER_CHAPTER";
		/// <summary>
		/// This is a separate key from MaxNumDecks, which appears under FighterDeckManager.
		/// </summary>
		public const string MaxNumDecksPerFighter = "MAX_NUM_DECKS_PER_FIGHTER"; 

		//Combat
		public const string MaxInputChainDurationSeconds = "MAX_INPUT_CHAIN_DURATION_SECONDS";
		public const string MaxNumInputChainsPerClone = "MAX_NUM_INPUT_CHAINS_PER_CLONE";
		public const string MaxInGameAiDifficultyLevel = "MAX_IN_GAME_AI_DIFFICULTY_LEVEL";


        //Chests 
        public const string MaxNumChestSlot = "MAX_NUM_CHEST_SLOT"; 

		// SignalComparison Values
        public const string ComparisonPowerMin = "COMPARISON_POWER_MIN";
        /// <summary>
        /// Power, health and element each have a min, max and modifier key, each string being its
        /// constant name in upper snake case.
        /// </summary>
        public const string ComparisonPowerMax = "COMPARISON_POWER_MAX";
		public const string ComparisonPowerModifier = "COMPARISON_POWER_MODIFIER";
        public const string ComparisonHealthMin = "COMPARISON_HEALTH_MIN";
        public const string ComparisonHealthMax = "COMPARISON_HEALTH_MAX";
		public const string ComparisonHealthModifier = "COMPARISON_HEALTH_MODIFIER";
        public const string ComparisonElementMin = "COMPARISON_ELEMENT_MIN";
        public const string ComparisonElementMax = "COMPARISON_ELEMENT_MAX";
		public const string ComparisonElementModifier = "COMPARISON_ELEMENT_MODIFIER";

		//How many ms before the KO animation is done (ex. 5225) do we start counting down the win/loss result by?
		public const string PostKOResultCountdownDuration = "POST_KO_RESULT_COUNTDOWN_DURATION";
		/// <summary>
		/// Here the unit is part of the key itself, unlike the countdown key above.
		/// </summary>
		public const string LoadingScreenFadeOutDurationSec = "LOADING_SCREEN_FADE_OUT_DURATION_SEC";

		public const string LiveEventRewardDistribution = "LIVE_EVENT_REWARD_DISTRIBUTION";
	}
}
