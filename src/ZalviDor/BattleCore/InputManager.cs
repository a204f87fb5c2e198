/*
 * Turns up to two touch fingers into a bit mask of game keys once per update call. Touches are
 * first stored per finger ID. Each finger's press, hold and release is then tracked, with
 * positions flipped to a top-left origin. Keys come from tapping screen regions and from swipes.
 * When a finger lands, the regions under it are hit-tested once, and the keys it gets are kept for
 * as long as it is held. Swipes add a direction key once per press. Derived keys are then added,
 * and exclusive buttons are filtered. The result is read through GetKeyLevel. The second player's
 * level is only set from outside.
 */
using ZalviDor.BattleCore;
using UnityEngine;

namespace ZalviDor.BattleCore
{
	public class InputManager
	{
		/// <summary>
		/// A screen rectangle in top-left pixel coordinates, with the key it produces. The mask
		/// lists keys whose presence blocks a new touch on this area.
		/// </summary>
		private class ButtonArea
		{
			public Rect area;

			public CharacterInput.KeyValueEnum key;

			public CharacterInput.KeyValueEnum mask;

			public ButtonArea(Rect a, CharacterInput.KeyValueEnum k, CharacterInput.KeyValueEnum m)
			{
				area = a;
				key = k;
				mask = m;
			}
		}

		private struct TouchData
		{
			public bool is_touched;

			public bool is_left_side;

			public bool is_ignored;

			public bool is_swiped;

			public float start_x;

			public float start_y;

			public float x;

			public float y;

			public CharacterInput.KeyValueEnum game_key;
		}

		private const int MAX_FINGER = 2;

		/// <summary>
		/// Movement in pixels from the touch start, on one axis, needed to count as a swipe.
		/// </summary>
		private const float SWIPE_RANGE = 40f;

		private bool[] m_touch_trigger = new bool[MAX_FINGER];

		private Touch[] touchBaseData = new Touch[MAX_FINGER];

		private bool[] enableTouchBaseData = new bool[MAX_FINGER];

		private TouchData[] m_touch_data;

		private CharacterInput.KeyValueEnum m_key_level;

		private CharacterInput.KeyValueEnum m_alt_key_level;

		private CharacterInput.KeyValueEnum m_button_level;

		public static bool disp_monitor;

		private ButtonArea[] m_button_area;

		private Vector2 m_screensize_for_button_area;

		public InputManager()
		{
			m_touch_data = new TouchData[MAX_FINGER];
			for (int i = 0; i < MAX_FINGER; i++)
			{
				m_touch_data[i] = default(TouchData);
				// Every finger starts out ignored, so no keys come from empty data before the
				// first real press.
				m_touch_data[i].is_ignored = true;
			}
		}

		private ButtonArea[] getButtonArea()
		{
			// The layout is cached and rebuilt only when the screen size changes.
			if (m_button_area != null && m_screensize_for_button_area.x == Screen.width && m_screensize_for_button_area.y == Screen.height)
			{
				return m_button_area;
			}
			// At 1920x1080: topMargin=120, halfWidth=960, halfHeight=480. So the upper right area
			// is (960,120,960,480), which is BUTTON_5. The three bottom buttons are 178x214 at the
			// right edge.
			float topMargin = 80 * Screen.width / 1280f;
			float halfWidth = Screen.width * 0.5f;
			float halfHeight = (Screen.height - topMargin) * 0.5f;
			float scale = Screen.width / 1920f;
			float buttonWidth = 178f * scale;
			float buttonHeight = 214f * scale;
			float viewButtonWidth = 256f * scale;
			float viewButtonHeight = 256f * scale;
			m_button_area = new ButtonArea[8]
			{
				new ButtonArea(new Rect(halfWidth, topMargin, halfWidth, halfHeight), CharacterInput.KeyValueEnum.BUTTON_5, CharacterInput.KeyValueEnum.BUTTON_4 | CharacterInput.KeyValueEnum.BUTTON_6),
				new ButtonArea(new Rect(halfWidth, topMargin + halfHeight, halfWidth, halfHeight), CharacterInput.KeyValueEnum.BUTTON_6, CharacterInput.KeyValueEnum.BUTTON_4 | CharacterInput.KeyValueEnum.BUTTON_6),
				new ButtonArea(new Rect(0f, topMargin, halfWidth, halfHeight), CharacterInput.KeyValueEnum.START, CharacterInput.KeyValueEnum.START | CharacterInput.KeyValueEnum.SELECT),
				new ButtonArea(new Rect(0f, topMargin + halfHeight, halfWidth, halfHeight), CharacterInput.KeyValueEnum.SELECT, CharacterInput.KeyValueEnum.START | CharacterInput.KeyValueEnum.SELECT),
				new ButtonArea(new Rect(Screen.width - buttonWidth * 3f, Screen.height - buttonHeight, buttonWidth, buttonHeight), CharacterInput.KeyValueEnum.BUTTON_1, CharacterInput.KeyValueEnum.NULL),
				new ButtonArea(new Rect(Screen.width - buttonWidth * 2f, Screen.height - buttonHeight, buttonWidth, buttonHeight), CharacterInput.KeyValueEnum.BUTTON_2, CharacterInput.KeyValueEnum.NULL),
				new ButtonArea(new Rect(Screen.width - buttonWidth, Screen.height - buttonHeight, buttonWidth, buttonHeight), CharacterInput.KeyValueEnum.BUTTON_3, CharacterInput.KeyValueEnum.NULL),
				new ButtonArea(new Rect(halfWidth - viewButtonWidth / 2f, Screen.height - viewButtonHeight, viewButtonWidth, viewButtonHeight), CharacterInput.KeyValueEnum.CHANGE_VIEW, CharacterInput.KeyValueEnum.NULL)
			};
			m_screensize_for_button_area.x = Screen.width;
			m_screensize_for_button_area.y = Screen.height;
			return m_button_area;
		}

		public void update()
		{
			ButtonArea[] buttonAreas = getButtonArea();
			for (int i = 0; i < m_touch_trigger.Length; i++)
			{
				m_touch_trigger[i] = false;
			}
			for (int j = 0; j < enableTouchBaseData.Length; j++)
			{
				enableTouchBaseData[j] = false;
			}
			for (int k = 0; k < Input.touchCount; k++)
			{
				Touch touch = Input.GetTouch(k);
				// Only finger IDs 0 and 1 are tracked. Further fingers are dropped.
				if (touch.fingerId >= MAX_FINGER)
				{
					continue;
				}
				touchBaseData[touch.fingerId] = touch;
				enableTouchBaseData[touch.fingerId] = true;
			}
			for (int l = 0; l < MAX_FINGER; l++)
			{
				Touch touch = touchBaseData[l];
				float x = touch.position.x;
				// Flips y so that 0 is the top of the screen, matching the Rect layout and making
				// a negative dy mean an upward swipe.
				float y = Screen.height - touch.position.y;
				// A finger with no touch this update counts as released, whatever phase was last
				// stored for it.
				bool isPressed = enableTouchBaseData[l] && (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary);
				if (isPressed)
				{
					if (!m_touch_data[l].is_touched)
					{
						// A new press clears all the per-press state (ignored, swiped, held keys)
						// before the start point is recorded.
						m_touch_data[l] = default(TouchData);
						m_touch_data[l].is_touched = true;
						m_touch_data[l].start_x = x;
						m_touch_data[l].start_y = y;
						m_touch_data[l].is_ignored = false;
						m_touch_data[l].is_left_side = x < Screen.width * 0.5f;
						m_touch_trigger[l] = true;
					}
					else
					{
						m_touch_trigger[l] = false;
					}
					m_touch_data[l].x = x;
					m_touch_data[l].y = y;
				}
				else if (m_touch_data[l].is_touched)
				{
					m_touch_data[l].is_touched = false;
					// The trigger also fires on release. Because is_touched is now false, no hit
					// test runs and the held keys simply drop out.
					m_touch_trigger[l] = true;
				}
				else
				{
					m_touch_trigger[l] = false;
				}
			}
			CharacterInput.KeyValueEnum keyLevel = CharacterInput.KeyValueEnum.NULL;
			for (int m = 0; m < MAX_FINGER; m++)
			{
				if (m_touch_data[m].is_ignored)
				{
					continue;
				}
				if (m_touch_data[m].is_touched)
				{
					// Regions are hit-tested only on the press frame. Sliding a finger afterwards
					// keeps its original keys.
					if (m_touch_trigger[m])
					{
						// The areas overlap, so one touch can match several. A tap on BUTTON_3 at
						// the bottom right also lies in the lower right half, giving BUTTON_6 as
						// well. The exclusive filter below removes BUTTON_6 again.
						foreach (ButtonArea buttonArea in buttonAreas)
						{
							if (buttonArea.area.xMin <= m_touch_data[m].x && buttonArea.area.yMin <= m_touch_data[m].y && buttonArea.area.xMax > m_touch_data[m].x && buttonArea.area.yMax > m_touch_data[m].y)
							{
								CharacterInput.KeyValueEnum key = buttonArea.key;
								// Only keys already gathered this update from lower-numbered
								// fingers are checked. A finger landing in the BUTTON_5 area is
								// ignored until it lifts if finger 0 already holds BUTTON_6.
								if ((keyLevel & buttonArea.mask) != 0)
								{
									m_touch_data[m].is_ignored = true;
								}
								else
								{
									keyLevel |= key;
									m_touch_data[m].game_key |= key;
								}
							}
						}
					}
					else
					{
						keyLevel |= m_touch_data[m].game_key;
					}
				}
				// A released finger that is not ignored is still checked here, using its last
				// position. is_swiped limits each press to one swipe, and horizontal movement is
				// tested first.
				if (!m_touch_data[m].is_swiped)
				{
					float dx = m_touch_data[m].x - m_touch_data[m].start_x;
					float dy = m_touch_data[m].y - m_touch_data[m].start_y;
					if (Mathf.Abs(dx) >= SWIPE_RANGE)
					{
						// Swipes that start on the left half give DIRECT_* keys. Those on the
						// right half give SWIPE_* keys.
						if (m_touch_data[m].is_left_side)
						{
							keyLevel |= ((dx < 0f) ? CharacterInput.KeyValueEnum.DIRECT_LEFT : CharacterInput.KeyValueEnum.DIRECT_RIGHT);
						}
						else
						{
							keyLevel |= ((dx < 0f) ? CharacterInput.KeyValueEnum.SWIPE_LEFT : CharacterInput.KeyValueEnum.SWIPE_RIGHT);
						}
						m_touch_data[m].is_swiped = true;
					}
					else if (Mathf.Abs(dy) >= SWIPE_RANGE)
					{
						if (m_touch_data[m].is_left_side)
						{
							keyLevel |= ((dy < 0f) ? CharacterInput.KeyValueEnum.DIRECT_UP : CharacterInput.KeyValueEnum.DIRECT_DOWN);
						}
						else
						{
							keyLevel |= ((dy < 0f) ? CharacterInput.KeyValueEnum.SWIPE_UP : CharacterInput.KeyValueEnum.SWIPE_DOWN);
						}
						m_touch_data[m].is_swiped = true;
					}
				}
			}
			// Derived keys: START or SELECT also raises BUTTON_7 and BUTTON_9, and any of
			// BUTTON_4–6 raises BUTTON_8.
			if ((keyLevel & (CharacterInput.KeyValueEnum.START | CharacterInput.KeyValueEnum.SELECT)) != 0)
			{
				keyLevel |= CharacterInput.KeyValueEnum.BUTTON_7 | CharacterInput.KeyValueEnum.BUTTON_9;
			}
			if ((keyLevel & (CharacterInput.KeyValueEnum.BUTTON_4 | CharacterInput.KeyValueEnum.BUTTON_5 | CharacterInput.KeyValueEnum.BUTTON_6)) != 0)
			{
				keyLevel |= CharacterInput.KeyValueEnum.BUTTON_8;
			}
			m_button_level = CharacterInput.KeyValueEnum.NULL;
			CharacterInput.KeyValueEnum exclusiveKeys = CharacterInput.KeyValueEnum.BUTTON_1 | CharacterInput.KeyValueEnum.BUTTON_2 | CharacterInput.KeyValueEnum.BUTTON_3 | CharacterInput.KeyValueEnum.BUTTON_10 | CharacterInput.KeyValueEnum.BUTTON_11 | CharacterInput.KeyValueEnum.CHANGE_VIEW;
			// If any exclusive key is present, all other keys are dropped. Tapping CHANGE_VIEW
			// while holding the lower left region leaves only CHANGE_VIEW.
			if ((keyLevel & exclusiveKeys) != 0)
			{
				keyLevel &= exclusiveKeys;
			}
			m_key_level = keyLevel;
		}

		public uint GetKeyLevel(int playerIndex)
		{
			// Index 0 gets the touch-derived level. Any other index gets the value stored by
			// SetKeyLevel.
			return (uint)((playerIndex != 0) ? m_alt_key_level : m_key_level);
		}

		public Vector2 GetTouchPosition()
		{
			return new Vector2(m_touch_data[0].x, m_touch_data[0].y);
		}

		public bool GetTouched()
		{
			return m_touch_data[0].is_touched;
		}

		public void SetKeyLevel(uint keyLevel, int playerIndex)
		{
			if (playerIndex == 0)
			{
				// The next update call overwrites a value set here for player 0.
				m_key_level = (CharacterInput.KeyValueEnum)keyLevel;
			}
			else
			{
				m_alt_key_level = (CharacterInput.KeyValueEnum)keyLevel;
			}
		}

		public void SetButtonLevel(CharacterInput.KeyValueEnum button)
		{
			m_button_level |= button;
		}
	}
}
