/*
 * Shows the combo counter as two digit images and drives its animator. The counter appears once
 * the count reaches 2, counts up on higher values, and leaves when the count drops or goes
 * negative. Start must run first so the digit Images are cached.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviDor.BattleCore;


namespace ZalviDor.ElbeTo
{
	public class UI_Combo : MonoBehaviour
	{
		public GameObject TensPlace;
		public GameObject OnesPlace;
		public Sprite[] DigitSprite = new Sprite[10];
		
		private Image m_tens;
	    private Image m_ones;
	    private int m_count;
		private Animator m_animator;
		private bool m_visible;

		/// <summary>
		/// Acts only on a changed count. m_count updates only while the counter is visible, so the
		/// digits keep the last count while the frame-out plays.
		/// </summary>
		public void SetCount(int count)
		{
			if (count != m_count)
			{
				m_animator = GetComponent<Animator>();

				if (!m_visible)
				{
					if (count >= 2)
					{
						if (m_animator != null)
						{
							m_animator.SetTrigger("FrameIn");
						}
						m_visible = true;
					}
				}
				else
				{
					if (count >= 0)
					{
						if (count < m_count)
						{
							// 非表示
							if (m_animator != null)
							{
								m_animator.SetTrigger("FrameOut");
							}
							m_visible = false;
						}
						else
						{
							// カウント反映
							if (m_animator != null)
							{
								m_animator.SetTrigger("CountUp");
							}
						}
					}
					else
					{
						if (m_animator != null)
						{
							m_animator.SetTrigger("None");
						}
						m_visible = false;
					}
				}

				if (m_visible)
				{
					m_count = count;
				}

				// カウンタの数字を見ている部分はアニメーターの設定とズレて良いので関係なしで見る
				int displayCount = m_count;
				// Clamps to 0..99 for two digits: 127 shows 99, and 7 shows a ones digit of 7 with
				// the tens image hidden, because a tens digit of 0 is never drawn.
				if (displayCount > 99)
				{
					displayCount = 99;
				}
				else if (displayCount < 0)
				{
					displayCount = 0;
				}

				Image img = GetComponent<Image>();
				if (img != null)
				{
					img.enabled = true;
				}
				
				// 一の位
				if (m_ones != null)
				{
					int onesDigit = (displayCount % 10);
					
					if (onesDigit < DigitSprite.Length && onesDigit >= 0)
					{
						m_ones.sprite = DigitSprite[onesDigit];
						m_ones.enabled = true;
					}
				}
				
				// 十の位
				if (m_tens != null)
				{
					int tensDigit = ((displayCount % 100) / 10);
					
					if (tensDigit > 0 && tensDigit < DigitSprite.Length)
					{
						m_tens.sprite = DigitSprite[tensDigit];
						m_tens.enabled = true;
					}
					else
					{
						m_tens.enabled = false;
					}
				}
			}
		}
		
		
		void Start()
		{
			if (TensPlace != null)
			{
				m_tens = TensPlace.GetComponent<Image>();
			}
			
			if (OnesPlace != null)
			{
				m_ones = OnesPlace.GetComponent<Image>();
			}
		}
	}
}
