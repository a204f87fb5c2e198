/*
 * Runs the in-battle HUD. Awake caches the player panels, timer, HButton and damage pool from the
 * linked objects and hides the pause menu, and the Set methods forward engine values to the panel
 * for side 0 or 1. Pausing flags the context, pauses the engine and shows the menu. Resuming
 * undoes that, and quitting also records a loss result and requests a give-up. The context comes
 * from BindingService when one exists, and each path also runs without a context.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.EventSystem;
using ZalviDor.BattleCore;
using ZalviDor.Common;
using ZalviDor.ElbeTo;

namespace ZalviDor.ElbeTo
{
	public class UI_Battle : MonoBehaviour
	{
		public GameObject Player_1p;
		public GameObject Player_2p;
		public GameObject Timer;
		public GameObject HButton;
		public GameObject DamagePool;
		public GameObject PauseMenu;
		public GameObject PauseButton;

		private UI_Timer m_ui_timer;
		private UI_HButton m_ui_hbutton;
		private UI_DamagePool m_ui_damagepool;
		/// <summary>
		/// Side arguments index this array directly, so only 0 and 1 are valid.
		/// </summary>
		private UI_Player[] m_ui_player = new UI_Player[2];
        
		private void Awake()
		{
			m_ui_player[0] = Player_1p.GetComponent<UI_Player>();
			m_ui_player[1] = Player_2p.GetComponent<UI_Player>();
			m_ui_timer = Timer.GetComponent<UI_Timer>();
			m_ui_hbutton = HButton.GetComponent<UI_HButton>();
			m_ui_damagepool = DamagePool.GetComponent<UI_DamagePool>();
			PauseMenu.SetActive(false);
		}


        /// <summary>
        /// Unity calls this on both pause and resume, and the menu opens whatever isPause is,
        /// except in a tutorial battle.
        /// </summary>
        void OnApplicationPause(bool isPause )
        {
	        
	        BattleContext context = BindingService.HasInstance ? BindingService.Instance.Context : null;

            if (context != null)
            {
				if (context.BattleType != BattleContext.FightType.Tutorial)
				{
					OpenPauseMenu();
				}
            }
            else
            {
	            OpenPauseMenu();
            }
        }


        public void EnablePause(bool enable)
        {
           PauseButton.SetActiveSafe(enable);
        }

		/// <summary>
		/// Fills the panel for a new character and resets it: full life, special attack and rage
		/// off, combo and win counts at -1, and rush count at 0.
		/// </summary>
		public void SetPlayerInfo(int side, ref EngineEvent.SetPlayerCharacterArg arg)
		{
			m_ui_player[side].SetPlayerInfo(side, ref arg);
			m_ui_player[side].SetLife(1.0f);
			m_ui_player[side].SetSPAttackEnable(false);
			m_ui_player[side].SetRage(false);
			m_ui_player[side].SetComboCount(-1);
			m_ui_player[side].SetWinCount(-1);
			m_ui_player[side].SetWazaRushCount(0);
		}
		
		public void SetLife(int side, float life)
		{
			m_ui_player[side].SetLife(life);
		}

		public void SetRage(int side, bool raged)
		{
			m_ui_player[side].SetRage(raged);
		}
		
		public void SetComboCount(int side, int count)
		{
			m_ui_player[side].SetComboCount(count);
		}
		
		public void SetWazaRushCount(int side, int count)
		{
			m_ui_player[side].SetWazaRushCount(count);
		}

		/// <summary>
		/// The number comes from the shared pool and is placed at the world position pos.
		/// </summary>
		public void SetDamage(int side, int damage_val, Vector3 pos, bool guarded, int combo, bool attribute_win)
		{
			m_ui_damagepool.Instantiate(damage_val, pos, guarded, combo, attribute_win);
		}

		/// <summary>
		/// Only the first player's panel shows this. Enabling refills the HButton to 1 and plays
		/// its appear effect; disabling plays its use effect.
		/// </summary>
		public void SetSPAttackEnable(bool enable)
		{
			m_ui_player[0].SetSPAttackEnable(enable);
			if (m_ui_hbutton != null)
			{
				if (enable)
				{
					m_ui_hbutton.HValue = 1.0f;
					m_ui_hbutton.Appear();
				}
				else
				{
					m_ui_hbutton.Use();
				}
			}
		}

		public void UseCard(int index)
		{
			if (index == 99)
			{
				if (m_ui_hbutton != null)
				{
					UI_HButton uiHButton = m_ui_hbutton.GetComponent<UI_HButton>();
					
					if (uiHButton != null)
					{
						uiHButton.Use();
					}
				}
			}
		}
		
		public void SetBuffInfo(int side, int index, BattleCorePlayerInterface.BuffInfo buffInfo)
		{
			m_ui_player[side].SetBuffInfo(index, buffInfo);
		}
		
		public void SetWinCount(int side, int wins)
		{
			m_ui_player[side].SetWinCount(wins);
		}

		public void SetTime(float time)
		{
			m_ui_timer.Time = time;
		}
		
		/// <summary>
		/// Clears the pause and fight flags. When the battle core runs, it records a Loss result
		/// with the play log, sets Fighters[0]'s HP to 0 and hands the result to BindingService,
		/// then unpauses the engine, requests the give-up and resumes the timer.
		/// </summary>
		public void QuitBattle()
		{
			PauseMenu.SetActive(false);

			BattleContext context = BindingService.HasInstance ? BindingService.Instance.Context : null;

            if (context != null)
            {
                context.PauseInGame = false;
                context.FightActive = false;
            }


            if (BattleCoreMain.instance != null && context != null)
            {
                GamePlayLog log;
                GameInfoInterface.GetGamePlayLog(out log);

                BattleResults result = new BattleResults(context, log);

                result.TypeOfResult = BattleResults.ResultType.Loss;


                FighterContext loser = context.Fighters[1];
                FighterContext winner = context.Fighters[0];

                winner.Fighter.FighterHPCurrent = 0;

                BindingService.Instance.SetResults(result);
                
            }


          
            EngineEvent.SetPause(false);
			EngineEvent.RequestGiveUp();
			m_ui_timer.OnPause(false);
		}
		/// <summary>
		/// Undoes OpenPauseMenu: hides the menu, clears PauseInGame and unpauses the engine.
		/// </summary>
		public void ResumeBattle()
		{
			PauseMenu.SetActive(false);
            BattleContext context = BindingService.HasInstance ? BindingService.Instance.Context : null;

            if (context != null)
            {
                context.PauseInGame = false;
            }

			EngineEvent.SetPause(false);
		}

		/// <summary>
		/// Past the two guards, it marks the context paused before pausing the engine and showing
		/// the menu.
		/// </summary>
		public void OpenPauseMenu()
		{
			if (BattleCoreMain.instance != null && BattleCoreMain.instance.GetGameMode() == GameMode.AUTOTEST)
			{
                // 自動デバッグ中はポーズ不可
				return;
			}
			if (GameInfoInterface.CanGamePause() == 0)
			{
                // ポーズできない瞬間
				return;
			}

			BattleContext context = BindingService.HasInstance ? BindingService.Instance.Context : null;

            if (context != null)
            {
                context.PauseInGame = true;
            }

			EngineEvent.SetPause(true);
			PauseMenu.SetActive(true);
		}
		
	}
}
