using UnityEngine;
using UnityEngine.UI;
using ZalviDor.BattleCore;

namespace ZalviDor.ElbeTo
{
	/// <summary>
	/// One side's panel of the battle HUD: name, life gauge, SP and rage marks, combo and waza rush
	/// counters, buff icons and round wins.
	/// </summary>
	public class UI_Player : MonoBehaviour
	{
		public Text Name;
		public UI_Gauge LifeGauge;
		public UI_Combo Combo;
		public UI_Combo WazaRush;
		public UI_Buff Buff;
		public UI_WinLose WinLose;
		public GameObject SPAttack;
		public GameObject Rage;

		public void SetPlayerInfo(int side, ref EngineEvent.SetPlayerCharacterArg arg)
		{
			Name.text = arg.name;
			LifeGauge.SetRarity(arg.chara_rarity);
		}

		public void SetLife(float life)
		{
			LifeGauge.Life = life;
		}

		public void SetSPAttackEnable(bool enable)
		{
			SPAttack.SetActive(enable);
		}

		public void SetRage(bool raged)
		{
			Rage.SetActive(raged);
		}

		public void SetComboCount(int count)
		{
			Combo.SetCount(count);
		}

		public void SetWazaRushCount(int count)
		{
			WazaRush.SetCount(count);
		}

		public void SetBuffInfo(int index, BattleCorePlayerInterface.BuffInfo buffInfo)
		{
			Buff.SetInfo(index, buffInfo);
		}

		public void SetWinCount(int wins)
		{
			WinLose.SetWinCount(wins);
		}
	}
}
