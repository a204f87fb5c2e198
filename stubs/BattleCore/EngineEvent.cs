// Stand-in for the native fighting engine's wrapper: the requests the game sends into the engine.
using ZalviDor.BattleCore.Constants;

namespace ZalviDor.BattleCore
{
	public static class EngineEvent
	{
		/// <summary>One card of a player's deck.</summary>
		public struct DeckCardInfo
		{
			public uint card_id;
			public string mothead_name;
			/// <summary>Seconds the card takes to charge.</summary>
			public int cool_time;
			public int rarity;
			public int waza_type;
			public int level;
			public int buff_index;
		}

		public struct SetPlayerCharacterArg
		{
			public int player_no;
			public int chara_id;
			public int chara_var;
			public PlayerCharacterAttribute chara_attr;
			public int chara_rarity;
			public int level;
			public float life;
			public float life_max;
			/// <summary>Attack bonus in percent while raged.</summary>
			public int rage_bonus;
			public int buff_index;
			public int usable_card_num;
			public string name;
			public DeckCardInfo[] card_info;
			public string settings;
			public string hidden_settings;
			public uint[] equip_item_list;
			public int cpu_management_group_id;
			public int cpu_action_set_id;
		}

		public struct DebugOption
		{
			public int battle_output_eventlog;
		}

		public static void SetPlayerCharacter(ref SetPlayerCharacterArg arg) { Engine.SetPlayer(arg); }

		public static void SetStage(int stage_id, int buff_index) { Engine.s_stage_id = stage_id; }

		/// <summary>battle_time in seconds; 0 or less means no time limit.</summary>
		public static void SetGameEnv(int origin, int battle_time) { Engine.s_battle_time_max = battle_time > 0 ? battle_time : -1f; }

		/// <summary>Starts loading the players set so far.</summary>
		public static void StartLoadMothead() { Engine.StartLoad(); }

		/// <summary>The game's curtain is done: the intro and the first round start.</summary>
		public static void FinishMakuai() { Engine.FinishMakuai(); }

		public static void SetPause(bool pause) { Engine.s_paused = pause; }

		public static void RequestGiveUp() { Engine.s_give_up = true; }

		/// <summary>mode 0: the engine deals the deck in turn; 1: only DealCard fills the hand.</summary>
		public static void SetCardDealMode(int player_no, int mode) { Engine.SetManualDeal(player_no, mode == 1); }

		public static void SetAutoRecoveryLifeMode(int player_no, bool enable) { Engine.s_players[player_no].auto_recover = enable; }

		public static void DealCard(int player_no, int card_id) { Engine.DealCard(player_no, card_id); }

		public static void PlayWaza(int player_no, string mothead_name) { Engine.PlayMotion(player_no, mothead_name); }

		public static void PlayMothead(int player_no, string mothead_name) { Engine.PlayMotion(player_no, mothead_name); }

		public static void ShowModelForViewer(int player_no, bool show) { Engine.s_players[player_no].visible = show; }

		public static void SetDebugFlag(DebugFlag flag) { Engine.s_debug_flags |= flag; }

		public static void UnsetDebugFlag(DebugFlag flag) { Engine.s_debug_flags &= ~flag; }

		public static DebugOption GetDebugOption() { return new DebugOption(); }
	}
}
