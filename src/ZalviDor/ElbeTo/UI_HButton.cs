using UnityEngine;
using UnityEngine.UI;

namespace ZalviDor.ElbeTo
{
	/// <summary>
	/// The special attack (H) button: its gauge shows HValue; Appear shows it ready, Use spends it.
	/// </summary>
	public class UI_HButton : MonoBehaviour
	{
		public Image Gauge;
		public GameObject Ready;

		public float HValue
		{
			get { return Gauge.fillAmount; }
			set { Gauge.fillAmount = value; }
		}

		public void Appear()
		{
			Ready.SetActive(true);
		}

		public void Use()
		{
			HValue = 0f;
			Ready.SetActive(false);
		}
	}
}
