/*
 * Shows up to two win markers: each marker gets "On" when its index is below wins and "Off"
 * otherwise, or "None" for all markers when wins is -1 or less; an unchanged count does nothing.
 */
namespace ZalviDor.ElbeTo
{
	using UnityEngine;
	using UnityEngine.UI;

	public class UI_WinLose : MonoBehaviour
	{
		public GameObject[] CountObject = new GameObject[2];
		private int m_wins = 0;

		public void SetWinCount(int wins)
		{
			if (m_wins != wins)
			{
				for (int i = 0; i < 2; i++)
				{
					Animator animator = CountObject[i].GetComponent<Animator>();
					if (animator != null)
					{
						if (wins <= -1)
						{
							animator.SetTrigger("None");
						}
						else if (i < wins)
						{
							animator.SetTrigger("On");
						}
						else
						{
							animator.SetTrigger("Off");
						}
					}
				}
				m_wins = wins;
			}
		}
	}
}
