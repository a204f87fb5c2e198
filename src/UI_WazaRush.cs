/*
 * Shows a rising count as a digit sprite with a "FrameIn" animation and reports each rise to the
 * battle core, or plays "FrameOut" when the count falls from two or more; counts below two are
 * never shown, and an unchanged count does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_WazaRush : MonoBehaviour
{
	public Image DigitImage;
	public Sprite[] DigitSprites;

	private Animator m_animator;
	private int m_count;

	public void SetCount(int count)
	{
		if (m_count != count)
		{
			if (m_count > count)
			{
				if (m_count >= 2 && m_animator != null)
				{
					m_animator.SetTrigger("FrameOut");
				}
			}
			else if (count >= 2)
			{
				if (count < DigitSprites.Length)
				{
					DigitImage.sprite = DigitSprites[count];
					if (m_animator != null)
					{
						m_animator.SetTrigger("FrameIn");
					}
				}
				else
				{
					// Counts at or past the end of DigitSprites fall back to sprite 0.
					DigitImage.sprite = DigitSprites[0];
					if (m_animator != null)
					{
						m_animator.SetTrigger("FrameIn");
					}
				}

                if(ZalviDor.ElbeTo.BattleCoreMain.instance)
                {
                    ZalviDor.ElbeTo.BattleCoreMain.instance.OnCardHitted(0, count);
                }
			}
			m_count = count;
		}
	}
	// Use this for initialization
	void Start()
	{
		m_animator = this.GetComponent<Animator>();
	}
}
