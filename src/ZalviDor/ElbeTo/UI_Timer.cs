/*
 * Draws a two-digit seconds counter from digit sprites. A negative time switches to an infinity
 * marker, 10 seconds or less fires an alert animation, and the digits hide while paused. Every
 * update goes through SetTime: the Time setter and OnPause both call it, and OnPause passes -1
 * when infinite so the marker's visibility follows the pause flag. Start caches the digit Image
 * components, and the digits are not redrawn until it has run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Jalrivia.GameSystem.UI;
using ZalviDor.BattleCore;
using static ZalviDor.BattleCore.EngineEvent;
using ZalviDor.BattleCore.Constants;

namespace ZalviDor.ElbeTo
{
	public class UI_Timer : MonoBehaviour
	{
		public GameObject				TensPlace;
		public GameObject				OnesPlace;
		public GameObject				Play;
		public GameObject				Pause;
		public GameObject				Infinite;	// 対戦モードで 0 になってない時に 0 とかって表示してるから。
		private Image					m_tens;
		private Image					m_ones;
		public Sprite[]					DigitSprite = new Sprite[10];
		private float					m_time = 99.0f;
		private bool					m_alert = false;
		private bool					m_paused = false;
		private bool					m_infinite = false;

		public UI_Timer()
		{
		}

		public float Time
		{
			get
			{
				return m_time;
			}
			set
			{
				// An equal value skips the redraw; a negative value redraws only the infinity
				// marker and leaves m_time unchanged.
				if( m_time != value )
				{
					SetTime( value );
				}
			}
		}

		public void SetTime( float time )
		{
			if( time >= 0.0f )
			{
				m_time = time;
				m_infinite = false;

				// 10秒以下、アニメ止まってたら始める。
				if( time <= 10.0f )
				{
					// m_alert makes each trigger fire only on a crossing: 11 to 10 fires
					// "time_up_count" once, 10 to 9 fires nothing, and a later 12 fires "normal".
					if( !m_alert )
					{
						Animator anim = this.gameObject.GetComponent<Animator>();
						if( anim != null )
						{
							anim.SetTrigger( "time_up_count" );
						}
						m_alert = true;
					}
				}
				// 10秒を超えていて、まだアニメがアラートの状態だったら止める。
				else
				{
					if( m_alert )
					{
						Animator anim = this.gameObject.GetComponent<Animator>();
						if( anim != null )
						{
							anim.SetTrigger( "normal" );
						}
						m_alert = false;
					}

				}

				// Truncates, then clamps: 45.7 gives 45, so the ones digit is 5 and the tens digit
				// is 4; 150 shows as 99.
				int seconds = (int)m_time;
				// 万が一渡す時間が生きていた時の為、99秒まで
				if( seconds > 99 )
				{
					seconds = 99;
				}
				if( m_ones != null )
				{
					m_ones.sprite = DigitSprite[ seconds % 10 ];
					OnesPlace.SetActive( !m_paused );
				}
				if( m_tens != null )
				{
					int tens = ( seconds % 100 ) / 10;

					m_tens.sprite = DigitSprite[tens];
					TensPlace.SetActive( !m_paused );
				}
				// マイナス判定だった数値を無限大に置換。
				if( Infinite != null )
				{
					Infinite.SetActive( false );
				}
			}
			else
			{
				m_infinite = true;
				OnesPlace.SetActive( false );
				TensPlace.SetActive( false );
				Infinite.SetActive( !m_paused );
			}
		}

		// Use this for initialization
		void Start()
		{
			// 桁用Imageコンポーネントを取る。
			if( TensPlace != null )
			{
				m_tens = TensPlace.GetComponent<Image>();
			}
			if( OnesPlace != null )
			{
				m_ones = OnesPlace.GetComponent<Image>();
			}
		}

		public void OnPause( bool pause )
		{
			m_paused = pause;
			Pause.SetActive( m_paused );
			// Redraws with the current value so the digits or the infinity marker hide or reappear
			// with the pause state.
			SetTime( m_infinite ? -1.0f : this.m_time );
		}
	}
}
