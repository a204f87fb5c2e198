/*
 * Drives one card view from repeated SetInfo calls. The calls update its art, gauge, marker number
 * and flash state, and fire animator triggers plus battle-core callbacks when the fill ratio
 * crosses 0 or 1. Create resets the card for a slot, Push reacts to a tap, and Put plays the card
 * and raises CardRevealed. Update eases a displayed gauge value toward the latest ratio. Once the
 * card is put, Update also moves the face between its start position and the root canvas origin
 * using Position. Awake caches the components that Start and the other methods rely on.
 */
namespace ZalviDor.ElbeTo
{
	using UnityEngine;
	using UnityEngine.UI;
	using Jalrivia.GameSystem;
	using Jalrivia.GameSystem.UI;
	using Jalrivia.Shared.Extensions;

	public class UI_WazaCard : CardView
	{
		/// <summary>
		/// Static, so one subscriber hears Put from every card.
		/// </summary>
		public static event System.Action<UI_WazaCard> CardRevealed;

		public Image GaugeImage;
		public Image GaugeIconImage;
		public Image GaugeFrameImage;
		public Image TransImage;
		public Image TransIconImage;
		public Image NaviImage;
		public GameObject OmoteObject;
		/// <summary>
		/// Lerp factor read by Update only while the card is put: 0 is the face's start position
		/// and 1 the root canvas origin; nothing in this class writes it.
		/// </summary>
		public float Position;
		public Sprite UnknownBack;
		public Sprite[] NaviNumber = new Sprite[4];
		public Text DebugNumber;
		private int m_chara_id;
		/// <summary>
		/// The -1 sentinels make the first SetInfo differ from the stored values, so it always
		/// applies id, marker and ratio.
		/// </summary>
		private int m_slot = -1;
		private int m_id = -1;
		/// <summary>
		/// Starting below 0 lets a first ratio of 0 or more fire "Appear".
		/// </summary>
		private float m_ratio = -1.0f;
		/// <summary>
		/// Gauge value actually drawn; it trails m_ratio upward and snaps to it downward.
		/// </summary>
		private float m_phantom_ratio = 0.0f;
		private int m_wazatype = -1;
		private int m_rarity = -1;
		private int m_navi = -1;
		private Animator m_animator;
		private bool m_guide = false;
		/// <summary>
		/// True from Create until the next SetInfo, and again after Put; while set, Push and
		/// starting a flash are blocked.
		/// </summary>
		private bool m_put = false;
		private bool m_flashed = false;
		private Transform m_trans;
		private Transform m_omote_trans;
		private Transform m_canvas_trans;

		private Vector2 StartWorldPos;
		private Vector2 EndWorldPos;

		public int Id
		{
			get { return m_id; }
		}
		public float Ratio
		{
			get { return m_ratio; }
		}
		public int WazaType
		{
			get { return m_wazatype; }
		}

		protected override void Awake()
		{
			base.Awake();
			m_animator = this.GetComponent<Animator>();
			m_trans = this.GetComponent<Transform>();
			m_omote_trans = OmoteObject.GetComponent<Transform>();
		}

		// Use this for initialization
		void Start()
		{
            // Looks for the root canvas; if there is none, EndWorldPos equals StartWorldPos and
            // the face stays put.
            Canvas[] canvs = this.GetComponentsInParent<Canvas>();
			foreach(Canvas canv in canvs)
			{
                if (canv.isRootCanvas == true)
                {
                    m_canvas_trans = canv.GetComponent<Transform>();
                    break;
                }
            }
            StartWorldPos = m_omote_trans.position;
            if (m_canvas_trans != null)
            {
                EndWorldPos = m_canvas_trans.TransformPoint(Vector2.zero);
            }
            else
            {
                EndWorldPos = StartWorldPos;
            }
        }

        public void Create(int charaId, int slot, bool guide = false)
		{
			m_chara_id = charaId;
			m_guide		= guide;
			m_put		= true;
			// Only a change of slot resets the view; calling again for the same slot keeps the
			// current animation.
			if (m_slot != slot)
			{
				m_slot = slot;

				if (m_animator != null)
				{
					NaviImage.enabled = false;
					m_animator.SetTrigger("Empty");

					if (DebugNumber != null)
						DebugNumber.gameObject.SetActive(false);
				}

				// Moving to first sibling draws a new card behind the others.
				m_trans.SetAsFirstSibling();
			}
		}

		public void SetInfo(int id, float ratio, int wazaType, int rarity = -1, int navi = -1, bool flash = false, CardInfo cardInfo = null)
		{
			GridObject = cardInfo;
			m_put = false;
			// Art, labels and gauges are rebuilt only when the id changes; marker, ratio and flash
			// are checked on every call.
			if (m_id != id)
			{
				m_id = id;

				m_wazatype = wazaType;
				m_rarity = rarity;

				Sprite gaugeSprite = null;
				Sprite wazatypeSprite = null;

				if (CardInfo != null)
				{
					gaugeSprite = cardInfo.GetBackBackground();
					wazatypeSprite = cardInfo.GetCategoryImage();
				}

				if (gaugeSprite != null)
				{
					GaugeImage.sprite = gaugeSprite;
				}
				if (wazatypeSprite != null)
				{
					GaugeIconImage.sprite = wazatypeSprite;
            	}
                TransImage.sprite = GaugeImage.sprite;
                TransIconImage.sprite = GaugeIconImage.sprite;

				// Fills are emptied here; Update rewrites them only while the displayed value
				// differs from m_ratio.
				GaugeImage.fillAmount = GaugeIconImage.fillAmount = GaugeFrameImage.fillAmount = 0.0f;

                // In guide mode a card with an id above 0 shows its id, coloured by type 0 to 4
                // and white for anything else.
                if (m_guide && DebugNumber != null && m_id > 0)
				{
					DebugNumber.gameObject.SetActive(true);
					DebugNumber.text = string.Format("{0}", m_id);
					switch (m_wazatype)
					{
						case 0: DebugNumber.color = Color.blue; break;
						case 1: DebugNumber.color = Color.green; break;
						case 2: DebugNumber.color = Color.yellow; break;
						case 3: DebugNumber.color = Color.red; break;
						case 4: DebugNumber.color = Color.black; break;
						default: DebugNumber.color = Color.white; break;
					}
				}

				// Ids of 1 or more get art and frame; lower ids show the UnknownBack sprite with
				// frame, category and stars hidden.
				if (m_id >= 1)
				{
					Border.enabled = true;
					CategoryImage.enabled = true;
					RarityStars.gameObject.SetActiveSafe(true);

					if (CardInfo != null)
					{
						Initialize();
					}
					else if (BattleCoreMain.s_card_data != null)
					{
						Sprite cardSprite = null;
						// For chara 7 and id 12 the key is "Card_Skill_7_012", because D3 pads to
						// three digits; a missing key falls back to the WIPIcon resource.
						BattleCoreMain.s_card_data.TryGetValue(string.Format("Card_Skill_{0}_{1:D3}", m_chara_id, id), out cardSprite);
						if (cardSprite == null)
						{
							cardSprite = Resources.Load<Sprite>("Images/Cards/WIPIcon");
						}
						ItemImage.sprite = cardSprite;
					}
				}
				else
				{
					ItemImage.sprite = UnknownBack;
					Border.enabled = false;
					CategoryImage.enabled = false;
					RarityStars.gameObject.SetActiveSafe(false);
				}
			}
			if (m_navi != navi)
			{
				// Only markers 0 to 3 index NaviNumber; any other value hides the marker.
				if (navi >= 0 && navi <= 3)
				{
					NaviImage.sprite = NaviNumber[navi];
					NaviImage.enabled = true;
				}
				else
				{
					NaviImage.enabled = false;
				}
				m_navi = navi;
			}
			// Crossing up to 1 fires "Open" and crossing up from below 0 fires "Appear". For
			// example, -1 to 0.4 appears and 0.4 to 1.0 opens. Going from -1 straight to 1.0 fires
			// only "Open", since that branch is checked first. Without an animator neither
			// callback is sent.
			if (m_ratio != ratio)
			{
				if (m_animator != null)
				{
					if (ratio >= 1.0f && m_ratio < 1.0f)
					{
						m_animator.SetTrigger("Open");
                        if (BattleCoreMain.instance)
                        {
                            BattleCoreMain.instance.OnCardOpened(0, m_slot);
                        }
					}
					else if (ratio >= 0.0f && m_ratio < 0.0f)
					{
						m_animator.SetTrigger("Appear");
                        if (BattleCoreMain.instance)
                        {
                            BattleCoreMain.instance.OnCardAppeared(0, m_slot);
                        }
                    }
				}
				m_ratio = ratio;
			}
			// A flash starts only on a full, unplayed card with a visible marker that is not
			// already flashing, and only when flash is requested.
			if (!m_put && m_ratio >= 1.0f && NaviImage.enabled && m_navi >= 0 && !m_flashed)
			{
				if (flash == true)
				{
					if (m_animator != null)
					{
						m_animator.SetTrigger("Flash");
					}
					m_trans.SetAsLastSibling();
					m_flashed = true;
				}
			}
			// Passing flash as false ends a running flash and allows a later one.
			if (m_flashed == true && flash == false)
			{
				if (m_animator != null)
				{
					m_animator.SetTrigger("Flash_End");
				}
				m_flashed = false;
			}
		}
		public void Push()
		{
			// Taps on a put card are ignored; the trigger depends on whether the gauge is full.
			if(!m_put && m_animator != null)
			{
				if (m_ratio < 1.0f)
				{
					m_animator.SetTrigger("DisableTap");
				}
				else
				{
					m_animator.SetTrigger("DisableTapOpened");
				}
				m_trans.SetAsLastSibling();
			}
		}
		public void Put()
		{
			if (m_animator != null)
			{
				m_animator.SetTrigger("Put");
			}
			NaviImage.enabled = false;
			// After Put the ratio is 0, so Update drops the gauge to empty at once.
			m_ratio = 0.0f;
			m_put = true;

			if (DebugNumber != null)
			{
				DebugNumber.enabled = false;
			}

			m_trans.SetAsLastSibling();

			if(CardRevealed != null)
				CardRevealed(this);
		}

		// Update is called once per frame
		void Update()
		{
			if(m_put)
			{
				m_omote_trans.position = Vector3.Lerp(StartWorldPos, EndWorldPos, Position);
            }
			if (m_ratio != m_phantom_ratio)
			{
				if (m_ratio > m_phantom_ratio)
				{
                    // Rises by 1/60 per frame, so 0 to 1 takes 60 frames; a drop is applied in one
                    // step.
                    m_phantom_ratio += 1.0f / 60.0f;
                    if(m_phantom_ratio >= m_ratio)
					{
						m_phantom_ratio = m_ratio;
					}
                }
				else if (m_ratio < m_phantom_ratio)
				{
					m_phantom_ratio = m_ratio;
				}

				GaugeFrameImage.fillAmount = m_phantom_ratio;
				// Both fills are stretched around 0.5 and clamped by Image to 0–1. The main gauge
				// runs from about 0 at 0.048 to 1 at 0.952. The icon runs from 0 at about 0.283 to
				// 1 at about 0.717. For example, a value of 0.25 gives about 0.223 for the main
				// gauge and clamps to 0 for the icon.
				GaugeImage.fillAmount = ((m_phantom_ratio - 0.5f) * 322.0f / 291.0f + 0.5f);
				GaugeIconImage.fillAmount = ((m_phantom_ratio - 0.5f) * 322.0f / 140.0f + 0.5f);
			}

		}

        /// <summary>
        /// Art loaded by the base view goes straight onto ItemImage.
        /// </summary>
        protected override void ImageLoaded(Sprite sprite)
        {
            ItemImage.sprite = sprite;
        }

    }
}
