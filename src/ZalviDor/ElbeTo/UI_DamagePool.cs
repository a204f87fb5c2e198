/*
 * Keeps a fixed ring of damage-number objects created at Start and reuses them in turn, placing
 * each at a world position and picking its animation by the damage amount.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalviDor.BattleCore;

namespace ZalviDor.ElbeTo
{
	public class UI_DamagePool : MonoBehaviour
	{
		public GameObject ObjectPrefab;
		public int NumObjects = 3;
		public int DamageMidium = 30;
		public int DamageLarge = 100;

		private List<GameObject> m_ObjectPool = new List<GameObject>();
		private int m_current_index;
		
		void Start()
		{
			if (ObjectPrefab != null)
			{
				for (int i=0; i<NumObjects; i++)
				{
					var obj = Instantiate(ObjectPrefab);
					
					if (obj != null)
					{
						obj.transform.SetParent(gameObject.transform, false);
						obj.SetActive(false);
						
						m_ObjectPool.Add(obj);
					}
				}
			}
		}
		
		void OnDestroy()
		{
			foreach (var obj in m_ObjectPool)
			{
				Destroy(obj);
			}
		}

		/// <summary>
		/// Takes the next pooled object, so with NumObjects at 3 it cycles 0, 1, 2, 0 and reuses
		/// the oldest; Start must have filled the pool. With the defaults, damage of 100 or more is
		/// Large, 30 to 99 is Medium and below 30 is Small.
		/// </summary>
		public GameObject Instantiate(int damage, Vector3 pos, bool guarded, int combo, bool attribute_win)
		{
			var obj = m_ObjectPool[m_current_index];
			obj.SetActive(true);
			
			m_current_index++;
			m_current_index %= NumObjects;

			UI_WorldToScreen w2s = obj.GetComponent<UI_WorldToScreen>() as UI_WorldToScreen;

			if (w2s != null)
			{
				w2s.WorldPosition = pos;
			}

			UI_ImageDigit imageDigit = obj.GetComponent<UI_ImageDigit>() as UI_ImageDigit;

			if (imageDigit != null)
			{
				imageDigit.value = damage;
			}

			Animator anim = obj.GetComponent<Animator>() as Animator;

			if (anim != null)
			{
				if (damage >= DamageLarge)
				{
					anim.SetTrigger("Large");
				}
				else if (damage >= DamageMidium)
				{
					anim.SetTrigger("Medium");
				}
				else
				{
					anim.SetTrigger("Small");
				}
			}

			return obj;
		}
	}
}
