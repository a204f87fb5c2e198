// Stand-in for the native fighting engine's wrapper: fight state queries, CPU AI tables, and the
// Bluetooth radio calls (a device: defaults here, each call hookable through its Bluetooth_*Hook).
using System;

namespace ZalviDor.BattleCore
{
	public static class GameInfoInterface
	{
		[Serializable]
		public struct CpuAIManagementData
		{
			public int id;
			public int cpu_management_group_id;
			/// <summary>The row applies while the CPU's life is at most this percent.</summary>
			public int threshold_hp;
			public int odds_normal_attack;
			public int odds_tap_combo;
			public int odds_hold;
			public int odds_card;
			public int odds_finish_blow;
			public int odds_special_attack;
			public int opponent_down_ai_group_id;
			public int counter_attack_by_guard_odds;
			public int counter_hold_odds;
			public int counter_card_odds;
			public int counter_special_attack_by_guard_odds;
			public int counter_back;
			public int biattack_air;
			public int biattack_stun;
			public int biattack_guard_stun;
			public int counter_attack_by_card_odds;
			public int standup_guard_odds;
		}

		[Serializable]
		public struct ActionData
		{
			public int id;
			public int action_set_id;
			public int action_group_id;
			public int action_type;
			public int character_id;
			public int guard_cancel;
			public int having_command_id;
			public int frame_length;
			public int odds;
		}

		[Serializable]
		public struct CommandData
		{
			public int id;
			public int command;
			public int waza_type;
		}

		[Serializable]
		public struct CpuAIInfo
		{
			/// <summary>The CPU steps in while farther than this.</summary>
			public float distance;
			/// <summary>Frames the CPU waits before playing a card that became ready.</summary>
			public int counter_card_delay_min;
			public int counter_card_delay_max;
			public int counter_right_back_percent;
		}

		public static void CpuAI_SetupCpuAIManagementDB(CpuAIManagementData[] db, int num) { Engine.s_ai_management = Take(db, num); }
		public static void CpuAI_SetupAcitonDB(ActionData[] db, int num) { Engine.s_ai_action = Take(db, num); }
		public static void CpuAI_SetupCommandDB(CommandData[] db, int num) { Engine.s_ai_command = Take(db, num); }
		public static void CpuAI_SetupCpuAIInfo(ref CpuAIInfo info) { Engine.s_ai_info = info; }

		static T[] Take<T>(T[] db, int num)
		{
			T[] copy = new T[Math.Max(0, Math.Min(num, db == null ? 0 : db.Length))];
			Array.Copy(db ?? copy, copy, copy.Length);
			return copy;
		}

		/// <summary>Seconds left in the round; -1 without a time limit.</summary>
		public static float GetBattleTime() { return Engine.s_battle_time < 0f ? -1f : (float)Math.Ceiling(Engine.s_battle_time); }
		public static int GetRoundNo() { return Engine.s_round; }
		/// <summary>0 or 1; 2 for a draw; -1 before a round has ended.</summary>
		public static int GetWinnerPlayerNo() { return Engine.s_winner; }
		public static void GetGamePlayLog(out GamePlayLog log)
		{
			log = new GamePlayLog();
			log.max_combo = (uint)Engine.s_players[Engine.GetMyPlayerNo()].max_chain;
		}
		public static void SetGameSpeed(float speed) { Engine.s_speed = speed; }
		public static float GetGameSpeed() { return Engine.s_speed; }
		public static int IsGamePaused() { return Engine.s_paused ? 1 : 0; }
		public static int CanGamePause() { return Engine.CanPause() ? 1 : 0; }

		// ---- Bluetooth radio ----
		public delegate void onInvitationReceivedDelegate(IntPtr name, int size);
		public delegate void onRematchDialogShownDelegate();
		public delegate void onErrorDialogShownDelegate(int errorCode);

		/// <summary>The callbacks the game gave; a radio stand-in raises them.</summary>
		public static onInvitationReceivedDelegate OnInvitationReceived { get; private set; }
		public static onRematchDialogShownDelegate OnRematchDialogShown { get; private set; }
		public static onErrorDialogShownDelegate OnErrorDialogShown { get; private set; }

		public static void SetDelegate_OnInvitationReceived(onInvitationReceivedDelegate f) { OnInvitationReceived = f; }
		public static void SetDelegate_OnRematchDialogShownDelegate(onRematchDialogShownDelegate f) { OnRematchDialogShown = f; }
		public static void SetDelegate_OnErrorDialogShown(onErrorDialogShownDelegate f) { OnErrorDialogShown = f; }

		// Without a hook: no radio, no device found, not connected, nothing received.
		public static Action Bluetooth_InitializeHook, Bluetooth_SearchHook, Bluetooth_AcceptInvitationHook,
			Bluetooth_DenayInvitationHook, Bluetooth_UpdateHook, Bluetooth_CleanupHook, Bluetooth_SendRematchHook,
			Bluetooth_OnRematchEndClickedHook, Bluetooth_OnErrorDialogClickedHook;
		public static Action<int> Bluetooth_SendInvitationToChildHook;
		public static Action<string> Bluetooth_SetDisplayNameHook, Bluetooth_SendPacketHook;
		public static Func<int> Bluetooth_CheckAuthHook, Bluetooth_GetDeviceInfoNumHook, Bluetooth_IsConnectedHook,
			Bluetooth_GetStageIdHook, Bluetooth_IsRematchHook;
		/// <summary>index -> device name (UTF-8 bytes are handed to the game).</summary>
		public static Func<int, string> Bluetooth_GetDeviceInfoHook;
		/// <summary>Returns the next packet or null when none arrived.</summary>
		public static Func<string> Bluetooth_GetPacketHook;

		public static void Bluetooth_Initialize() { Bluetooth_InitializeHook?.Invoke(); }
		public static void Bluetooth_Search() { Bluetooth_SearchHook?.Invoke(); }
		public static int Bluetooth_CheckAuth() { return Bluetooth_CheckAuthHook?.Invoke() ?? 0; }
		public static int Bluetooth_GetDeviceInfoNum() { return Bluetooth_GetDeviceInfoNumHook?.Invoke() ?? 0; }
		public static IntPtr Bluetooth_GetDeviceInfo(int index, out int size) { return Utf8(Bluetooth_GetDeviceInfoHook?.Invoke(index), out size); }
		public static void Bluetooth_SendInvitationToChild(int index) { Bluetooth_SendInvitationToChildHook?.Invoke(index); }
		public static void Bluetooth_AcceptInvitation() { Bluetooth_AcceptInvitationHook?.Invoke(); }
		public static void Bluetooth_DenayInvitation() { Bluetooth_DenayInvitationHook?.Invoke(); }
		public static void Bluetooth_Update() { Bluetooth_UpdateHook?.Invoke(); }
		public static void Bluetooth_SetDisplayName(char[] name, int length) { Bluetooth_SetDisplayNameHook?.Invoke(new string(name, 0, length)); }
		public static int Bluetooth_IsConnected() { return Bluetooth_IsConnectedHook?.Invoke() ?? 0; }
		/// <summary>result 1 when a packet came (then the pointer holds size UTF-8 bytes), 0 otherwise.</summary>
		public static IntPtr Bluetooth_GetPacket(out int result, out int size)
		{
			string packet = Bluetooth_GetPacketHook?.Invoke();
			result = packet == null ? 0 : 1;
			return Utf8(packet, out size);
		}
		public static void Bluetooth_SendPacket(char[] packet, int length) { Bluetooth_SendPacketHook?.Invoke(new string(packet, 0, length)); }
		public static void Bluetooth_Cleanup() { Bluetooth_CleanupHook?.Invoke(); }
		public static int Bluetooth_GetStageId() { return Bluetooth_GetStageIdHook?.Invoke() ?? 0; }
		public static void Bluetooth_SendRematch() { Bluetooth_SendRematchHook?.Invoke(); }
		public static int Bluetooth_IsRematch() { return Bluetooth_IsRematchHook?.Invoke() ?? 0; }
		public static void Bluetooth_OnRematchEndClicked() { Bluetooth_OnRematchEndClickedHook?.Invoke(); }
		public static void Bluetooth_OnErrorDialogClicked() { Bluetooth_OnErrorDialogClickedHook?.Invoke(); }

		static IntPtr s_text = IntPtr.Zero;

		// The text stays valid until the next call, as a native buffer would.
		static IntPtr Utf8(string text, out int size)
		{
			if (s_text != IntPtr.Zero)
				System.Runtime.InteropServices.Marshal.FreeHGlobal(s_text);
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text ?? "");
			size = bytes.Length;
			s_text = System.Runtime.InteropServices.Marshal.AllocHGlobal(Math.Max(1, size));
			System.Runtime.InteropServices.Marshal.Copy(bytes, 0, s_text, size);
			return s_text;
		}
	}
}
