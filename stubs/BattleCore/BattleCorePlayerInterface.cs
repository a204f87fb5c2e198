// Stand-in for the native fighting engine's wrapper: the view of one fighter's state.
using System;
using ZalviDor.BattleCore.Constants;

namespace ZalviDor.BattleCore
{
	public class BattleCorePlayerInterface
	{
		public class BuffInfo
		{
			/// <summary>0: no buff in the slot.</summary>
			public int icon;
			public int frame;
			public int frame_max;
		}

		public class WazaCardInfo
		{
			public uint id;
			public int point;
			public int point_max;
			public int waza_type;
			public int rarity;
			/// <summary>Guide number shown on the card; -1 none.</summary>
			public int guide;
			public float precede_frame;
		}

		readonly int m_player_no;

		public BattleCorePlayerInterface(int player_no) { m_player_no = player_no; }

		Engine.Player P { get { return Engine.s_players[m_player_no]; } }

		public float getLife() { return P.life; }
		public float getLifeMax() { return P.arg.life_max; }
		public int getCharacterID() { return P.arg.chara_id; }
		public int getRarity() { return P.arg.chara_rarity; }
		public int getChainNum() { return P.chain; }
		public int getWazaRushNum() { return P.rush; }
		public bool isRage() { return P.IsRage; }
		public int getSpecialAttackPoint() { return P.sp; }
		public int getSpecialAttackPointMax() { return Engine.SP_MAX; }
		public int getWinRoundCount() { return P.wins; }
		public bool getModelVisible() { return P.visible; }
		public bool getHedronVisible() { return false; }
		public float getEnemyDistance() { return Math.Abs(P.x - Engine.s_players[1 - m_player_no].x); }

		/// <summary>The engine has no buffs: every slot is empty.</summary>
		public BuffInfo getBuffInfo(int index) { return new BuffInfo(); }

		public int getWazaCardNum() { return P.slots.Length; }

		/// <summary>null for an empty hand slot.</summary>
		public WazaCardInfo getWazaCardInfo(int index)
		{
			Engine.Slot s = index >= 0 && index < P.slots.Length ? P.slots[index] : null;
			if (s == null)
				return null;
			return new WazaCardInfo { id = s.card.card_id, point = s.point, point_max = s.point_max,
				waza_type = s.card.waza_type, rarity = s.card.rarity, guide = -1 };
		}

		/// <summary>Damage values this player took in the last Tick.</summary>
		public int[] getDamageArray() { return P.damages.ToArray(); }

		public bool[] getFlagArray()
		{
			bool[] flags = new bool[(int)PlayerCharacterFlag.FLAG_NUM];
			flags[(int)PlayerCharacterFlag.FLAG_OFFENCE_BUFF_PRIMARY] = P.IsRage;
			flags[(int)PlayerCharacterFlag.FLAG_BLOCK_IS_WAZA_PERFORMED] = P.block_flag > 0;
			return flags;
		}

		/// <summary>The skeleton is one root bone, "BASE": count 1, parent -1.</summary>
		public int getMatrixHierarchy(int[] parents, int count)
		{
			if (parents != null && count > 0)
				parents[0] = -1;
			return 1;
		}

		public string getBoneName(int index) { return index == 0 ? "BASE" : null; }

		public void getCharacterTransform(ref Transform[] bones)
		{
			if (bones == null || bones.Length != 1)
				bones = new Transform[1];
			bones[0] = Engine.RootTransform(P);
		}

		/// <summary>Red rim light while raged.</summary>
		public void getFresnelColor(out Color color) { color = P.IsRage ? new Color(1f, 0f, 0f, 1f) : new Color(0f, 0f, 0f, 0f); }

		/// <summary>false: the CPU stops and the engine reads this player's keys from the game.</summary>
		public void setCpuPlayerInputValid(bool valid) { P.cpu_valid = valid; }

		public void ChangeAI(int cpu_management_group_id, int cpu_action_set_id)
		{
			P.arg.cpu_management_group_id = cpu_management_group_id;
			P.arg.cpu_action_set_id = cpu_action_set_id;
		}
	}
}
