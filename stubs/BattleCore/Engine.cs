// Stand-in for the native fighting engine: a plain two-player fight stepped by Tick, no rendering.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ZalviDor.BattleCore.CharacterInput;

namespace ZalviDor.BattleCore
{
	/// <summary>
	/// Rules: time runs in frames of 1/60 s (times the game speed). Each frame a player's keys come
	/// from the game (GetPlayerInput) or, for a CPU, from its AI. A free player can tap attack
	/// (kAtack1/kCharging; held 30 frames: charged attack), play a charged card (kBigAttack1..5),
	/// use the special attack once its points are full (CHANGE_VIEW), step (kLeft/kRight) or guard
	/// (kBlock held). A hit in reach takes from the other's life a percentage of the attacker's
	/// life_max (tap 2, charged 5, card 6+2*level+2*rarity, special 20), +5% per chain step (up to
	/// +50%), x1.5 on every 5th chain hit (critical), +rage_bonus% while raged (life at most 30%);
	/// a guard takes a fifth (GuardBreak cards and the special go through). Hits chain while each
	/// follows within 90 frames. Life 0 is a KO; at time up the larger life share wins.
	/// </summary>
	public static partial class Engine
	{
		public const int SP_MAX = 100;
		const float FRAME = 1f / 60f;
		const int MODEL_RESOURCE = 0x10000000;
		const float STAGE_HALF = 5f;
		// The KO and the winner's pose take 6 s: the game publishes a fight's results 5 s after its
		// KO (POST_KO_RESULT_COUNTDOWN_DURATION), before the sequence's end shows them.
		const int CHAIN_FRAMES = 90, HOLD_FRAMES = 30, INTRO_FRAMES = 90, ROUND_END_FRAMES = 120, WIN_POSE_FRAMES = 240;
		const KeyValueEnum ATTACK_KEYS = KeyValueEnum.kAtack1 | KeyValueEnum.kCharging;
		const KeyValueEnum SPECIAL_KEY = KeyValueEnum.CHANGE_VIEW;
		static readonly KeyValueEnum[] CARD_KEYS = { KeyValueEnum.kBigAttack1, KeyValueEnum.kBigAttack2,
			KeyValueEnum.kBigAttack3, KeyValueEnum.kBigAttack4, KeyValueEnum.kBigAttack5 };

		// Event types as the game's dispatcher numbers them.
		const uint EV_SEQUENCE = 1, EV_BATTLE = 2, EV_SOUND = 3;

		enum Phase { Idle, Loading, Loaded, Intro, Fight, RoundEnd, WinPose, Viewer, End }

		enum Hit { Tap, Charged, Card, GuardBreakCard, Special }

		internal class Slot
		{
			public EngineEvent.DeckCardInfo card;
			public int point, point_max;
		}

		internal class Player
		{
			public readonly int no;
			public bool set, visible = true, cpu, cpu_valid = true, manual_deal, auto_recover, guarding;
			public EngineEvent.SetPlayerCharacterArg arg;
			public float life, x;
			public int sp, chain, chain_timer, rush, max_chain, wins, block_flag, busy, stun, hold, next_deck, quiet, cpu_wait;
			public string motion;
			public KeyValueEnum keys, prev_keys, cpu_hold;
			public Slot[] slots = new Slot[0];
			public readonly List<int> damages = new List<int>();
			public int model_handle = -1, voice_handle = -1;

			public Player(int no) { this.no = no; }

			public bool IsRage { get { return life > 0f && life <= arg.life_max * 0.3f; } }
			public bool Pressed(KeyValueEnum k) { return (keys & k) != 0 && (prev_keys & k) == 0; }
		}

		internal static readonly Player[] s_players = { new Player(0), new Player(1) };
		internal static BattleCoreExtInterfaceCSharp s_ext;
		internal static GameInfoInterface.CpuAIManagementData[] s_ai_management = new GameInfoInterface.CpuAIManagementData[0];
		internal static GameInfoInterface.ActionData[] s_ai_action = new GameInfoInterface.ActionData[0];
		internal static GameInfoInterface.CommandData[] s_ai_command = new GameInfoInterface.CommandData[0];
		internal static GameInfoInterface.CpuAIInfo s_ai_info;
		internal static float s_battle_time_max = 99f, s_battle_time = 99f, s_speed = 1f;
		internal static bool s_paused, s_give_up;
		internal static int s_round, s_winner = -1, s_stage_id = -1;
		internal static DebugFlag s_debug_flags;

		static GameMode s_mode;
		static Phase s_phase;
		static int s_frames;
		static bool s_sequence_end, s_match_over;
		static double s_time_acc;
		static Random s_random = new Random(1);
		static readonly Dictionary<int, IntPtr> s_shared = new Dictionary<int, IntPtr>();

		public static void Create() { Reset(); }

		public static void Delete()
		{
			ReleaseModels();
			Reset();
			foreach (IntPtr p in s_shared.Values)
				Marshal.FreeHGlobal(p);
			s_shared.Clear();
		}

		/// <summary>Nothing is drawn, so the screen size changes nothing.</summary>
		public static void SetResolution(int width, int height) { }

		/// <summary>Starts a new sequence: models are released; players (but their characters), rounds and results cleared.</summary>
		public static void SetGameMode(GameMode mode)
		{
			ReleaseModels();
			Reset();
			s_mode = mode;
			LinkSetup(mode);
		}

		public static bool IsSequenceEnd() { return s_sequence_end; }

		/// <summary>The local player; 0 as long as no radio link makes this device the second.</summary>
		public static int GetMyPlayerNo() { return 0; }

		public static void GetCameraInfo(out Vector trans, out Quaternion rotate, out float fovy)
		{
			trans = new Vector((s_players[0].x + s_players[1].x) * 0.5f, 1.4f, -4.5f, 1f);
			rotate = new Quaternion(0f, 0f, 0f, 1f);
			fovy = 40f;
		}

		/// <summary>uid 0/1: a block holding that player's root Transform, valid until unlocked.</summary>
		public static IntPtr LockSharedMemory(int uid)
		{
			if (uid < 0 || uid > 1 || !s_players[uid].set || s_shared.ContainsKey(uid))
				return IntPtr.Zero;
			IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Transform)));
			Marshal.StructureToPtr(RootTransform(s_players[uid]), p, false);
			s_shared[uid] = p;
			return p;
		}

		public static void UnlockSharedMemory(int uid)
		{
			IntPtr p;
			if (s_shared.TryGetValue(uid, out p))
			{
				Marshal.FreeHGlobal(p);
				s_shared.Remove(uid);
			}
		}

		/// <summary>
		/// Advances the engine by dt seconds. subsequent is false on the first tick of a game frame
		/// (the game's input is read then).
		/// </summary>
		public static void Tick(float dt, bool subsequent)
		{
			if (s_ext != null && !subsequent)
				s_ext.CallExecBeforeProc();
			foreach (Player p in s_players)
				p.damages.Clear();
			s_time_acc += dt * (s_paused && s_phase == Phase.Fight ? 0f : s_speed);
			while (s_time_acc >= FRAME - 1e-6)
			{
				s_time_acc -= FRAME;
				Step();
			}
			if (s_ext != null)
				s_ext.CallExecAfterProc();
		}

		// ---- requests from EngineEvent ----

		internal static void SetPlayer(EngineEvent.SetPlayerCharacterArg arg)
		{
			Player p = s_players[arg.player_no];
			p.arg = arg;
			p.set = true;
			p.life = arg.life;
			p.slots = new Slot[Math.Max(0, Math.Min(CARD_KEYS.Length, arg.usable_card_num))];
			p.next_deck = 0;
			if (!p.manual_deal)
				for (int i = 0; i < p.slots.Length; i++)
					p.slots[i] = NextCard(p);
			// A new fighter in the move viewer is loaded again.
			if (s_phase == Phase.Viewer)
				StartLoad();
		}

		internal static void StartLoad()
		{
			s_phase = Phase.Loading;
			s_frames = 0;
		}

		internal static void FinishMakuai()
		{
			if (s_phase == Phase.Loaded)
			{
				s_phase = Phase.Intro;
				s_frames = 0;
			}
		}

		internal static void SetManualDeal(int player_no, bool manual)
		{
			Player p = s_players[player_no];
			if (p.manual_deal == manual)
				return;
			p.manual_deal = manual;
			for (int i = 0; i < p.slots.Length; i++)
				p.slots[i] = manual ? null : NextCard(p);
		}

		/// <summary>Puts the deck card with this id, charged, into the first empty hand slot.</summary>
		internal static void DealCard(int player_no, int card_id)
		{
			Player p = s_players[player_no];
			int slot = Array.IndexOf(p.slots, null);
			int deck = p.arg.card_info == null ? -1 : Array.FindIndex(p.arg.card_info, c => c.card_id == (uint)card_id);
			if (slot >= 0 && deck >= 0)
			{
				p.slots[slot] = NewSlot(p.arg.card_info[deck]);
				p.slots[slot].point = p.slots[slot].point_max;
			}
		}

		internal static void PlayMotion(int player_no, string name)
		{
			Player p = s_players[player_no];
			EndMotion(p);
			StartMotion(p, name, 40);
		}

		internal static bool CanPause() { return s_phase == Phase.Fight; }

		internal static Transform RootTransform(Player p)
		{
			float facing = s_players[1 - p.no].x >= p.x ? 90f : -90f;
			Quaternion q = Quaternion.AngleY(facing);
			Transform t = new Transform();
			t.pos = new Vector(p.x, 0f, 0f, 1f);
			t.rot = new Vector(q.x, q.y, q.z, q.w);
			t.scale = new Vector(1f, 1f, 1f, 1f);
			return t;
		}

		// ---- sequence ----

		static void Reset()
		{
			BattleCoreExtInterfaceDLLFuncs.Clear();
			for (int i = 0; i < 2; i++)
			{
				// A player's character stays readable until the next one is set.
				s_players[i] = new Player(i) { arg = s_players[i].arg };
				s_players[i].x = i == 0 ? -1.5f : 1.5f;
			}
			s_phase = Phase.Idle;
			s_frames = 0;
			s_sequence_end = s_match_over = s_paused = s_give_up = false;
			s_round = 0;
			s_winner = -1;
			s_stage_id = -1;
			s_battle_time_max = s_battle_time = 99f;
			s_time_acc = 0;
			s_random = new Random(1);
		}

		static void Step()
		{
			if (s_give_up && s_phase >= Phase.Intro && s_phase <= Phase.WinPose)
			{
				int me = GetMyPlayerNo();
				s_winner = 1 - me;
				s_phase = Phase.End;
				s_sequence_end = true;
				Raise("evt_end_battle", me, EV_SEQUENCE);
				return;
			}
			s_frames++;
			switch (s_phase)
			{
			case Phase.Loading: StepLoading(); break;
			case Phase.Intro:
				if (s_frames == 1)
				{
					Raise("evt_intro_self", GetMyPlayerNo(), EV_SEQUENCE);
					Raise("evt_intro_opponent", 1 - GetMyPlayerNo(), EV_SEQUENCE);
				}
				if (s_frames >= INTRO_FRAMES)
				{
					s_phase = Phase.Fight;
					Raise("evt_intro_end", -1, EV_SEQUENCE);
					Raise("evt_ui_show", -1, EV_SEQUENCE);
					if (s_round == 0 && s_stage_id >= 0)
						Raise("gamesys_battle_bgm_start", -1, EV_SOUND);
					Raise("gamesys_battle_start", -1, EV_SEQUENCE);
				}
				break;
			case Phase.Fight: StepFight(); break;
			case Phase.RoundEnd:
				if (s_frames >= ROUND_END_FRAMES)
				{
					s_phase = Phase.WinPose;
					s_frames = 0;
					Raise("gamesys_win", s_winner, EV_SEQUENCE);
					if (s_winner < 2)
						Raise("evt_win", s_winner, EV_SEQUENCE);
				}
				break;
			case Phase.WinPose:
				if (s_frames >= WIN_POSE_FRAMES)
				{
					if (s_match_over)
					{
						s_phase = Phase.End;
						s_sequence_end = LinkEnd();
						Raise("evt_win_end", s_winner, EV_SEQUENCE);
						Raise("evt_ui_hide", -1, EV_SEQUENCE);
						Raise("gamesys_battle_bgm_end", -1, EV_SOUND);
					}
					else
					{
						s_round++;
						NextRound();
						s_phase = Phase.Intro;
						s_frames = 0;
						Raise("evt_win_end", s_winner, EV_SEQUENCE);
						Raise("gamesys_battle_next_round", -1, EV_SEQUENCE);
					}
				}
				break;
			case Phase.End:
				s_sequence_end = s_sequence_end || LinkEnd();
				break;
			case Phase.Viewer:
				foreach (Player p in s_players)
					if (p.busy > 0 && --p.busy == 0)
						EndMotion(p);
				break;
			}
		}

		static void StepLoading()
		{
			if (s_frames == 1 && !LinkExchange())
			{
				s_frames = 0;
				return;
			}
			if (s_frames == 1)
			{
				ReleaseModels();
				BattleCoreExtInterfaceDLLFuncs.Clear();
				Raise("gamesys_load_character_start", -1, EV_SEQUENCE);
				// Only a game that serves the load protocol is asked for files.
				if (s_ext != null)
				{
					foreach (Player p in s_players)
					{
						if (!p.set)
							continue;
						BattleCoreExtInterfaceDLLFuncs.Add(MODEL_RESOURCE, "Char_" + p.arg.chara_id, p.no);
						BattleCoreExtInterfaceDLLFuncs.Add(ResourceType.RESOURCE_TYPE_VOICE, "Sound_Voice_" + p.arg.chara_id, p.no);
					}
				}
			}
			List<BattleCoreExtInterfaceDLLFuncs.Request> requests = BattleCoreExtInterfaceDLLFuncs.s_requests;
			if (!BattleCoreExtInterfaceDLLFuncs.s_stopped && requests.Exists(r => !r.answered))
				return;
			foreach (BattleCoreExtInterfaceDLLFuncs.Request r in requests)
			{
				if (!r.answered || r.error || r.data.Length < 4)
					continue;
				if (r.type == MODEL_RESOURCE)
					s_players[r.player].model_handle = BitConverter.ToInt32(r.data, 0);
				else
					s_players[r.player].voice_handle = BitConverter.ToInt32(r.data, 0);
			}
			BattleCoreExtInterfaceDLLFuncs.Clear();
			s_phase = s_mode == GameMode.GAMEMODE_REPLAY_WAZA ? Phase.Viewer : Phase.Loaded;
			foreach (Player p in s_players)
				p.cpu = s_mode == GameMode.AUTOTEST || (p.no == 1 && s_mode != GameMode.GAMEMODE_COM_BATTLE);
			NextRound();
			if (s_mode == GameMode.GAMEMODE_INITIALIZE)
			{
				s_phase = Phase.End;
				s_sequence_end = true;
			}
			foreach (Player p in s_players)
			{
				if (p.model_handle >= 0)
					Raise("gamesys_instance_chara", p.no, EV_SEQUENCE, p.model_handle);
				if (p.voice_handle >= 0)
					Raise("gamesys_instance_voice", p.no, EV_SEQUENCE, p.voice_handle);
			}
			Raise("gamesys_load_character_finish", -1, EV_SEQUENCE);
		}

		static void ReleaseModels()
		{
			foreach (Player p in s_players)
			{
				if (p.model_handle >= 0)
				{
					Raise("gamesys_uninstance_chara", p.no, EV_SEQUENCE);
					if (s_ext != null)
						s_ext.CallReleaseResource(p.model_handle);
				}
				if (p.voice_handle >= 0)
				{
					Raise("gamesys_uninstance_voice", p.no, EV_SEQUENCE);
					if (s_ext != null)
						s_ext.CallReleaseResource(p.voice_handle);
				}
				p.model_handle = p.voice_handle = -1;
			}
		}

		/// <summary>Life, places, chains and time back to a round's start; wins and cards stay.</summary>
		static void NextRound()
		{
			s_battle_time = s_battle_time_max;
			foreach (Player p in s_players)
			{
				p.life = p.arg.life;
				p.x = p.no == 0 ? -1.5f : 1.5f;
				p.chain = p.rush = p.chain_timer = p.busy = p.stun = p.hold = p.block_flag = 0;
				p.motion = null;
				p.guarding = false;
				p.keys = p.prev_keys = KeyValueEnum.NONE;
			}
		}

		static void StepFight()
		{
			bool time_up = false;
			if (s_battle_time >= 0f)
			{
				s_battle_time = Math.Max(0f, s_battle_time - FRAME);
				time_up = s_battle_time <= 0f;
			}
			foreach (Player p in s_players)
				p.keys = p.cpu && p.cpu_valid ? CpuKeys(p, s_players[1 - p.no])
					: (KeyValueEnum)(s_ext != null ? s_ext.CallGetPlayerInput(p.no) : 0u);
			foreach (Player p in s_players)
			{
				if (s_players[0].life <= 0f || s_players[1].life <= 0f)
					break;
				Act(p, s_players[1 - p.no]);
			}
			foreach (Player p in s_players)
				Upkeep(p);

			bool ko0 = s_players[0].life <= 0f, ko1 = s_players[1].life <= 0f;
			if (ko0 || ko1)
			{
				int winner = ko0 && ko1 ? 2 : ko0 ? 1 : 0;
				EndRound(winner);
				Raise("gamesys_ko", winner, EV_SEQUENCE);
			}
			else if (time_up)
			{
				float share0 = s_players[0].life / s_players[0].arg.life_max, share1 = s_players[1].life / s_players[1].arg.life_max;
				int winner = share0 > share1 ? 0 : share1 > share0 ? 1 : 2;
				EndRound(winner);
				Raise("gamesys_timeup", winner, EV_SEQUENCE);
			}
		}

		/// <summary>winner 0/1, 2 for a draw. GetWinnerPlayerNo then tells the round's, at the end the match's.</summary>
		static void EndRound(int winner)
		{
			s_winner = winner;
			if (winner < 2)
				s_players[winner].wins++;
			int needed = s_mode == GameMode.GAMEMODE_COM_BATTLE ? 2 : 1;
			// A drawn round ends a one-round match; a match has three rounds at most.
			s_match_over = needed == 1 || s_players[0].wins >= needed || s_players[1].wins >= needed || s_round >= 2;
			if (s_match_over)
				s_winner = s_players[0].wins > s_players[1].wins ? 0 : s_players[1].wins > s_players[0].wins ? 1 : 2;
			s_phase = Phase.RoundEnd;
			s_frames = 0;
			foreach (Player p in s_players)
				EndMotion(p);
		}

		static void Act(Player p, Player o)
		{
			bool was_guarding = p.guarding;
			p.guarding = p.busy == 0 && p.stun == 0 && (p.keys & KeyValueEnum.kBlock) != 0;
			if (p.guarding && !was_guarding)
				Raise("battle_player_start_mothead", p.no, EV_BATTLE, "guard_start_LeftPanel");
			if ((p.keys & ATTACK_KEYS) == 0)
				p.hold = 0;
			if (p.busy == 0 && p.stun == 0 && !p.guarding)
			{
				int card = Array.FindIndex(CARD_KEYS, k => p.Pressed(k));
				float forward = o.x > p.x ? 1f : -1f;
				if (p.Pressed(SPECIAL_KEY) && p.sp >= SP_MAX)
				{
					p.sp = 0;
					Raise("gamesys_use_card", p.no, EV_BATTLE, 99);
					Raise("evt_ragearts_start", p.no, EV_BATTLE);
					Attack(p, o, "ragearts", 90, 20f, 99f, Hit.Special);
				}
				else if (card >= 0 && card < p.slots.Length && p.slots[card] != null && p.slots[card].point >= p.slots[card].point_max)
				{
					EngineEvent.DeckCardInfo c = p.slots[card].card;
					p.slots[card] = p.manual_deal ? null : NextCard(p);
					Raise("gamesys_use_card", p.no, EV_BATTLE, card);
					p.rush++;
					Attack(p, o, string.IsNullOrEmpty(c.mothead_name) ? "skill_" + c.card_id : c.mothead_name, 40,
						6f + 2f * Math.Max(1, c.level) + 2f * c.rarity, 4f, c.waza_type == 0 ? Hit.GuardBreakCard : Hit.Card);
				}
				else if (p.Pressed(KeyValueEnum.kRight) || p.Pressed(KeyValueEnum.kLeft))
				{
					bool ahead = p.Pressed(KeyValueEnum.kRight);
					p.x = Clamp(p.x + (ahead ? 0.75f : -0.75f) * forward, o.x, ahead);
					StartMotion(p, ahead ? "Swipe_step_forward" : "Swipe_step_backward", 15);
				}
				else if (p.Pressed(ATTACK_KEYS))
					Attack(p, o, "attack_short_combo", 20, 2f, 2.5f, Hit.Tap);
				else if ((p.keys & ATTACK_KEYS) != 0 && ++p.hold == HOLD_FRAMES)
					Attack(p, o, "Hold_dash_attack", 30, 5f, 3.5f, Hit.Charged);
			}
			p.prev_keys = p.keys;
		}

		/// <summary>A step stops short of the opponent and inside the stage.</summary>
		static float Clamp(float x, float other, bool ahead)
		{
			if (ahead && Math.Abs(x - other) < 0.8f)
				x = other + (x < other ? -0.8f : 0.8f);
			return Math.Max(-STAGE_HALF, Math.Min(STAGE_HALF, x));
		}

		static void Attack(Player a, Player d, string motion, int frames, float percent, float reach, Hit hit)
		{
			StartMotion(a, motion, frames);
			if (Math.Abs(a.x - d.x) > reach)
				return;
			bool guarded = d.guarding && hit != Hit.GuardBreakCard && hit != Hit.Special;
			float damage = a.arg.life_max * percent / 100f * (1f + 0.05f * Math.Min(a.chain, 10));
			if (a.IsRage)
				damage *= 1f + a.arg.rage_bonus / 100f;
			bool critical = false;
			if (guarded)
			{
				damage *= 0.2f;
				a.chain = a.rush = 0;
				if (hit == Hit.Card)
					d.block_flag = 30;
			}
			else
			{
				a.chain++;
				a.chain_timer = CHAIN_FRAMES;
				a.max_chain = Math.Max(a.max_chain, a.chain);
				critical = a.chain % 5 == 0;
				if (critical)
					damage *= 1.5f;
			}
			int value = Math.Max(1, (int)Math.Round(damage));
			d.life = Math.Max(0f, d.life - value);
			if (d.auto_recover && d.life < 1f)
				d.life = 1f;
			d.damages.Add(value);
			d.quiet = 0;
			d.chain = d.rush = d.chain_timer = 0;
			a.sp = Math.Min(SP_MAX, a.sp + 5);
			d.sp = Math.Min(SP_MAX, d.sp + 8);
			if (!guarded)
			{
				EndMotion(d);
				d.stun = hit == Hit.Special ? frames : 15;
			}
			float push = hit == Hit.Special ? 1f : hit == Hit.Tap ? 0.2f : 0.5f;
			d.x = Math.Max(-STAGE_HALF, Math.Min(STAGE_HALF, d.x + (d.x > a.x ? push : -push)));
			RaiseDamage(d.no, value, critical, hit == Hit.Tap, new Vector(d.x, 1.2f, 0f, 1f));
		}

		static void Upkeep(Player p)
		{
			if (p.busy > 0 && --p.busy == 0)
				EndMotion(p);
			if (p.stun > 0)
				p.stun--;
			if (p.block_flag > 0)
				p.block_flag--;
			if (p.chain_timer > 0 && --p.chain_timer == 0)
				p.chain = p.rush = 0;
			foreach (Slot s in p.slots)
				if (s != null && s.point < s.point_max)
					s.point++;
			if (p.auto_recover && ++p.quiet >= 120 && p.life < p.arg.life_max)
				p.life = Math.Min(p.arg.life_max, p.life + p.arg.life_max * 0.01f);
		}

		static void StartMotion(Player p, string name, int frames)
		{
			p.motion = name;
			p.busy = frames;
			Raise("battle_player_start_mothead", p.no, EV_BATTLE, name);
		}

		static void EndMotion(Player p)
		{
			if (p.motion == null)
				return;
			string name = p.motion;
			p.motion = null;
			p.busy = 0;
			Raise("battle_player_end_mothead", p.no, EV_BATTLE, name);
			if (name == "ragearts")
				Raise("evt_ragearts_end", p.no, EV_BATTLE);
		}

		/// <summary>Next card of the deck in turn, each dealt once (cards with id 0 are skipped); null once it is spent.</summary>
		static Slot NextCard(Player p)
		{
			EngineEvent.DeckCardInfo[] deck = p.arg.card_info ?? new EngineEvent.DeckCardInfo[0];
			while (p.next_deck < deck.Length)
			{
				EngineEvent.DeckCardInfo c = deck[p.next_deck++];
				if (c.card_id != 0)
					return NewSlot(c);
			}
			return null;
		}

		static Slot NewSlot(EngineEvent.DeckCardInfo c)
		{
			return new Slot { card = c, point = 0, point_max = (c.cool_time > 0 ? c.cool_time : 5) * 60 };
		}

		// ---- events to the game ----

		static void Raise(string id, int player, uint type, params int[] values)
		{
			if (s_ext == null)
				return;
			IntPtr data = values.Length > 0 ? Marshal.AllocHGlobal(values.Length * 4) : IntPtr.Zero;
			for (int i = 0; i < values.Length; i++)
				Marshal.WriteInt32(data, i * 4, values[i]);
			try { s_ext.CallRequestEvent(id, player, data, (uint)(values.Length * 4), type); }
			finally { Marshal.FreeHGlobal(data); }
		}

		/// <summary>The payload is a pointer to the ANSI motion name.</summary>
		static void Raise(string id, int player, uint type, string name)
		{
			if (s_ext == null)
				return;
			IntPtr text = Marshal.StringToHGlobalAnsi(name);
			IntPtr data = Marshal.AllocHGlobal(IntPtr.Size);
			Marshal.WriteIntPtr(data, text);
			try { s_ext.CallRequestEvent(id, player, data, (uint)IntPtr.Size, type); }
			finally { Marshal.FreeHGlobal(data); Marshal.FreeHGlobal(text); }
		}

		/// <summary>evt_damage payload: damage, critical, tap, 0, then the hit position (Vector) at 16.</summary>
		static void RaiseDamage(int player, int value, bool critical, bool tap, Vector at)
		{
			if (s_ext == null)
				return;
			IntPtr data = Marshal.AllocHGlobal(32);
			Marshal.WriteInt32(data, 0, value);
			Marshal.WriteInt32(data, 4, critical ? 1 : 0);
			Marshal.WriteInt32(data, 8, tap ? 1 : 0);
			Marshal.WriteInt32(data, 12, 0);
			Marshal.StructureToPtr(at, data + 16, false);
			try { s_ext.CallRequestEvent("evt_damage", player, data, 32, EV_BATTLE); }
			finally { Marshal.FreeHGlobal(data); }
		}
	}
}
