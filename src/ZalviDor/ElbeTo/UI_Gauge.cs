/*
 * Draws a life bar with a trailing damage bar. Healing moves both bars at once. After damage, the
 * damage bar waits durationTime seconds of unscaled time, then drops by catchUpSpeed each frame
 * until it meets the life value. SetRarity picks the base and red sprites in pairs from
 * RaritySprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZalviDor.ElbeTo
{
	public class UI_Gauge : MonoBehaviour
	{
		public GameObject lifeImageObject;
		public GameObject damageImageObject;
		public float durationTime;
		public float catchUpSpeed;
		public Image BaseImage;
		public Image RedImage;
		public Sprite[] RaritySprite = new Sprite[8];   // とりあえず４レアリティ想定

		private float m_life;
		private float m_temporary_life;
		private Image m_lifeImage;
		private Image m_damageImage;
		private float m_remainingTime;
		private int m_rarityIndex;

		void Start()
		{
			if (lifeImageObject != null)
			{
				m_lifeImage = lifeImageObject.GetComponent<Image>() as Image;
			}
			
			if (damageImageObject != null)
			{
				m_damageImage = damageImageObject.GetComponent<Image>() as Image;
			}
		}

		/// <summary>
		/// Rarity 0 or 1 uses pair 0; rarity 3 uses index 2, so sprites 4 and 5.
		/// </summary>
		public void SetRarity(int rarity)
		{
			if (rarity <= 1)
			{
				m_rarityIndex = 0;
			}
			else
			{
				m_rarityIndex = rarity-1;
			}
			BaseImage.sprite = RaritySprite[m_rarityIndex*2];
			RedImage.sprite = RaritySprite[m_rarityIndex*2+1];
		}
		
		void Update()
		{
			if (m_life > m_temporary_life)
			{
				// 回復、即適用
				m_temporary_life = m_life;
			}
			else if (m_life < m_temporary_life)
			{
				// ダメージ
				m_remainingTime -= Time.unscaledDeltaTime;

				if (m_remainingTime <= 0)
				{
					if (catchUpSpeed <= 0)
					{
						// 即適用
						m_temporary_life = m_life;
					}
					else
					{
						// A positive speed is a fill amount removed per frame, not per second.
						m_temporary_life -= catchUpSpeed;
					}

					if (m_temporary_life <= m_life)
					{
						// 到達したので
						m_temporary_life = m_life;
						m_remainingTime = 0;
					}
				}
			}

			if (m_lifeImage != null)
			{
				m_lifeImage.fillAmount = m_life;
			}
			
			if (m_damageImage != null)
			{
				m_damageImage.fillAmount = m_temporary_life;
			}
		}

		public float Life 
		{
			get 
			{
				return m_life; 
			}

			// Clamps to 0..1, so 1.3 stores 1, and restarts the damage delay only when the value
			// changes.
			set
			{
				if (m_life != value)
				{
					m_life = value;
				
					// Valueレンジ外はクリップ
					if (m_life > 1)
					{
						m_life = 1;
					}
					else if (m_life < 0)
					{
						m_life = 0;
					}

					m_remainingTime = durationTime;
				}
			}
		}
	}
}
