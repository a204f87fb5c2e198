// Stand-in for the native fighting engine: its CPU player, driven by the CpuAI_* tables.
using System;
using ZalviDor.BattleCore.CharacterInput;

namespace ZalviDor.BattleCore
{
	public static partial class Engine
	{
		static readonly GameInfoInterface.CpuAIManagementData DEFAULT_AI = new GameInfoInterface.CpuAIManagementData {
			odds_normal_attack = 60, odds_card = 25, odds_hold = 10, odds_special_attack = 5 };

		/// <summary>
		/// The CPU's keys for this frame. It decides once per think interval (frame_length of its
		/// action set's first row, else 12 frames) by the odds of its management row: special attack
		/// (points full), a charged card (then it waits counter_card_delay_min..max more frames),
		/// guard (held until the next decision), else attack, stepping in first while farther than
		/// CpuAIInfo.distance.
		/// </summary>
		static KeyValueEnum CpuKeys(Player p, Player o)
		{
			if (p.cpu_wait > 0)
			{
				p.cpu_wait--;
				return p.cpu_hold;
			}
			p.cpu_hold = KeyValueEnum.NONE;
			if (p.busy > 0 || p.stun > 0)
				return KeyValueEnum.NONE;
			GameInfoInterface.ActionData action = Array.Find(s_ai_action, a => a.action_set_id == p.arg.cpu_action_set_id && a.frame_length > 0);
			p.cpu_wait = action.frame_length > 0 ? action.frame_length : 12;

			GameInfoInterface.CpuAIManagementData m = ManagementRow(p);
			int ready = Array.FindIndex(p.slots, s => s != null && s.point >= s.point_max);
			int special = p.sp >= SP_MAX ? m.odds_special_attack + m.odds_finish_blow : 0;
			int card = ready >= 0 ? m.odds_card : 0;
			int roll = s_random.Next(Math.Max(1, special + card + m.odds_hold + m.odds_normal_attack + m.odds_tap_combo));
			if ((roll -= special) < 0)
				return SPECIAL_KEY;
			if ((roll -= card) < 0)
			{
				int min = Math.Max(0, s_ai_info.counter_card_delay_min);
				p.cpu_wait += s_random.Next(min, Math.Max(min, s_ai_info.counter_card_delay_max) + 1);
				return CARD_KEYS[ready];
			}
			if ((roll -= m.odds_hold) < 0)
				return p.cpu_hold = KeyValueEnum.kBlock;
			float reach = s_ai_info.distance > 0f ? s_ai_info.distance : 2.5f;
			return Math.Abs(o.x - p.x) > reach ? KeyValueEnum.kRight : KeyValueEnum.kAtack1;
		}

		/// <summary>The row of the CPU's group with the lowest threshold_hp at or above its life percent (else its first row).</summary>
		static GameInfoInterface.CpuAIManagementData ManagementRow(Player p)
		{
			float percent = p.life * 100f / p.arg.life_max;
			GameInfoInterface.CpuAIManagementData[] rows = Array.FindAll(s_ai_management, m => m.cpu_management_group_id == p.arg.cpu_management_group_id);
			if (rows.Length == 0)
				return DEFAULT_AI;
			GameInfoInterface.CpuAIManagementData best = rows[0];
			bool fits = false;
			foreach (GameInfoInterface.CpuAIManagementData m in rows)
			{
				if (m.threshold_hp >= percent && (!fits || m.threshold_hp < best.threshold_hp))
				{
					best = m;
					fits = true;
				}
			}
			return best;
		}
	}
}
