/*
 * Shows the rival's card slots as animated copies of CardPrefab. Create sizes the per-slot arrays.
 * SetCardInfo makes a slot's card on first use and fires its "Appear" and "Full" triggers once
 * each as the ratio rises. PutCard plays "Vanish", clears the flags and removes the card. Create
 * must run first, since the other two index the arrays it allocates.
 */
using UnityEngine;
using ZalviDor.BattleCore;
using static ZalviDor.BattleCore.EngineEvent;
using ZalviDor.BattleCore.Constants;
using AssetBundles;

namespace ZalviDor.ElbeTo
{
	public class UI_RivalWazaCardDeck : MonoBehaviour
	{
		public GameObject CardPrefab;

		int m_chara_id;
		int m_num_slots;
		Animator[] m_card;
		bool[] m_card_appeared;
		bool[] m_card_opened;

		public UI_RivalWazaCardDeck()
		{

		}

		/// <summary>
		/// Calling Create again destroys every card still held before the arrays are reallocated,
		/// so all slots start empty; side is not used here.
		/// </summary>
		public void Create( int side, int charaId, int numSlots )
		{
			// 前の情報を削除。
			if( m_card != null )
			{
				foreach( var card in m_card )
				{
					if( card != null )
					{
						Destroy( card.gameObject );
					}
				}
			}

			m_chara_id = charaId;
			m_num_slots = numSlots;

			m_card = new Animator[ m_num_slots ];
			m_card_appeared = new bool[ m_num_slots ];
			m_card_opened = new bool[ m_num_slots ];
		}

		/// <summary>
		/// Only slot and ratio are used; id and category have no effect here.
		/// </summary>
		public void SetCardInfo( int slot, int id, float ratio, int category = -1 )
		{
			if( CardPrefab != null &&
				m_card[slot] == null )
			{
				// キャラ用のカードを生成し、配置。
				RectTransform canvas_rt = GetComponent<RectTransform>();
				GameObject card = GameObject.Instantiate( CardPrefab, transform, false );
				if( card != null )
				{
					RectTransform rt = card.GetComponent<RectTransform>();
					Vector2 pos = rt.anchoredPosition;
					// Slots are laid out leftward from the last slot, one panel width apart: with
					// 3 slots and a width of 100, slot 0 sits at x = -200 and slot 2 at x = 0.
					pos.x = -( m_num_slots - 1 - slot ) * canvas_rt.rect.width;
					rt.anchoredPosition = pos;

					m_card[slot] = card.GetComponent<Animator>();
				}
			}

			// ゲージが増えていたら、一度だけ出現アニメを再生。
			if( ratio > 0.0f && m_card_appeared[slot] == false )
			{
				m_card[slot].SetTrigger( "Appear" );
				m_card_appeared[slot] = true;
			}

			// ゲージが一杯だったら、一度だけ一杯アニメを再生。
			if( ratio >= 1.0f && m_card_opened[slot] == false )
			{
				m_card[slot].SetTrigger( "Full" );
				m_card_opened[slot] = true;
			}


		}

		public void PutCard( int slot )
		{
			if( slot < m_num_slots )
			{
				// 退場アニメ開始、状態リセット。
				m_card[slot].SetTrigger( "Vanish" );

				// ゲージリセットによってまた出現アニメが再生されるように、状態をリセット。
				m_card_appeared[slot] = false;
				m_card_opened[slot] = false;

				// Destruction waits one second so the Vanish animation can play, while clearing
				// the slot at once lets the next SetCardInfo create a new card.
				Destroy( m_card[slot].gameObject, 1.0f );
				m_card[slot] = null;

			}
		}

	}
}
