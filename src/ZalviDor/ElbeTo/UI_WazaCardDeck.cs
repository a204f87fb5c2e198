/*
 * Places cards in slots from a prefab and hands out inactive copies from a nine-card pool. Create
 * destroys any earlier slots and pool and builds a fresh pool. SetCardInfo takes a pool card the
 * first time a slot is used, positions it, and forwards each update along with the matching
 * CardInfo from OutGameDeck. PutCard plays a slot's card, reports it to the deck, and frees the
 * slot so the next update takes a new card. Start scales the deck so its height counts as 512
 * units.
 */
namespace ZalviDor.ElbeTo
{
	using UnityEngine;
	using UnityEngine.UI;

	public class UI_WazaCardDeck : MonoBehaviour
	{
		public GameObject CardPrefab;

		private int m_chara_id;
		private int m_num_slots;
		private UI_WazaCard[] m_card_slot;

		[System.NonSerialized]
		public Jalrivia.GameSystem.DeckInfo OutGameDeck;

		public enum RivalState
		{
			Normal = 0,
			Freeze = 1,
			Ukase = 2,
		};
		private RivalState m_state = RivalState.Normal;
		private bool m_debug = false;

		private UI_WazaCard[] m_card_pool;
		private int m_pool_index = 0;


        void Start()
        {
			RectTransform this_rect = this.GetComponent<RectTransform>();
			Vector3 s = this_rect.localScale;
			// A deck 256 units tall is scaled by 0.5, one 1024 tall by 2.
			s *= (this_rect.rect.height / 512.0f);
			this_rect.localScale = s;
		}
		public void Create(int side, int charaId, int numSlots, bool debug = false)
		{
			if (m_card_slot != null)
			{
				foreach (UI_WazaCard card in m_card_slot)
				{
					if (card != null)
					{
						Destroy(card.gameObject);
					}
				}
			}

			if(m_card_pool != null )
			{
				foreach( UI_WazaCard poolCard in m_card_pool )
				{
					if( poolCard != null )
					{
						Destroy( poolCard.gameObject );
					}
				}
			}

			m_chara_id = charaId;
			m_num_slots = numSlots;
			m_debug = debug;
			m_card_slot = new UI_WazaCard[m_num_slots];

			m_pool_index = 0;
			m_card_pool = new UI_WazaCard[9];
			for (int i = 0; i < 9; i++)
			{
				GameObject pool = GameObject.Instantiate<GameObject>(CardPrefab);
				pool.transform.SetParent(this.transform, false);
				pool.SetActive(false);
				m_card_pool[i] = pool.GetComponent<UI_WazaCard>();
			}
		}

		public void SetCardInfo(int slot, int id, float ratio, int category = -1, int rarity = -1, int navi = -1, bool flash = false)
		{
			// Slots at or beyond the count given to Create are ignored.
			if (slot < m_num_slots)
			{
				if (m_card_slot[slot] == null)
				{
					if( m_pool_index >= 9 )
					{
						// The pool is used up, so another nine cards are created.
						m_pool_index = 0;
						for (int i = 0; i < 9; i++)
						{
							GameObject pool = GameObject.Instantiate<GameObject>(CardPrefab);
							pool.transform.SetParent(this.transform, false);
							pool.SetActive(false);
							m_card_pool[i] = pool.GetComponent<UI_WazaCard>();
						}
					}
					if( m_pool_index < 9 && m_card_pool[m_pool_index] != null )
					{
						RectTransform thisTransform = this.GetComponent<RectTransform>();
                        GameObject card = m_card_pool[m_pool_index].gameObject;
                        m_card_pool[m_pool_index] = null;
						m_pool_index++;

						if (card != null)
						{
							card.SetActive( true );
							RectTransform cardTransform = card.GetComponent<RectTransform>();
							Vector2 pos = cardTransform.anchoredPosition;
							// Card width follows the deck's aspect at a height of 512; a 1024 by
							// 512 deck gives 1024.
							float item_w = 512.0f * thisTransform.rect.width / thisTransform.rect.height;
							float item_h = 512.0f;
							if (m_num_slots <= 5)
							{
								pos.x = slot * item_w;
							}
							else
							{
								int num_lines = (m_num_slots + 2) / 3;
								int line_index = slot / 3;
								int col_index = slot % 3;
								pos.x = item_w * (col_index - 1);
								pos.y = item_h * (num_lines - 1 - line_index + 0.5f);
							}
							cardTransform.anchoredPosition = pos;

							m_card_slot[slot] = card.GetComponent<UI_WazaCard>();
							m_card_slot[slot].Create(m_chara_id, slot, m_debug);
						}
					}
				}

				// The first deck card whose InGameId matches is used; with no match, null is
				// passed on.
				Jalrivia.GameSystem.CardInfo cardInfo = null;
				if (OutGameDeck != null && OutGameDeck.Cards != null)
				{
					for (int i = 0; i < OutGameDeck.Cards.Count; i++)
					{
						if (OutGameDeck.Cards[i].CardDefinition.InGameId == id)
						{
							cardInfo = OutGameDeck.Cards[i];
							break;
						}
					}
				}
				m_card_slot[slot].SetInfo(id, ratio, category, rarity, navi, flash, cardInfo);
			}
		}
        public void PutCard(int slot)
		{
			if (slot < m_num_slots)
			{
                // Only ids of 0 or more are reported to the deck as played.
                if( m_card_slot[slot].Id >= 0 )
                {
                    if(OutGameDeck != null)
                    {
                        OutGameDeck.CardPlayed(m_card_slot[slot].Id);
                    }
                }
                m_card_slot[slot].Put();
                // The object goes one second later, while the slot is cleared at once.
                Destroy(m_card_slot[slot].gameObject, 1.0f);
                m_card_slot[slot] = null;
			}
		}
	}
}
