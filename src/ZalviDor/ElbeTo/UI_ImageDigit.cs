using UnityEngine;
using UnityEngine.UI;

namespace ZalviDor.ElbeTo
{
	/// <summary>
	/// A number drawn with digit sprites: Digits[0] is the ones place; places above the number's
	/// length are hidden.
	/// </summary>
	public class UI_ImageDigit : MonoBehaviour
	{
		public Image[] Digits = new Image[0];
		public Sprite[] DigitSprite = new Sprite[10];

		private int m_value;

		public int value
		{
			get { return m_value; }
			set
			{
				m_value = value;
				int rest = value;
				for (int i = 0; i < Digits.Length; i++)
				{
					Digits[i].gameObject.SetActive(i == 0 || rest > 0);
					Digits[i].sprite = DigitSprite[rest % 10];
					rest /= 10;
				}
			}
		}
	}
}
