/*
 * Test driver for the battle and interlude (Makuai) UIs, the player and rival card decks, a single
 * card and the subtitle, fed through public properties. Each setter stores its value in a per-side
 * array and pushes it to the matching component. Character setters rebuild that side's whole
 * player info through SetPlayerInfo, which also recreates the decks in battle mode. Awake loads
 * localization, and Start anchors the deck and enables battle mode, or interlude mode if there is
 * no battle UI. Player 1's card id lookups read m_card_list, which LoadCardAssetBundle fills, so
 * that coroutine must finish before those setters are used.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Localization;
using Jalrivia.GameSystem.UI;
using ZalviDor.BattleCore;
using static ZalviDor.BattleCore.EngineEvent;
using ZalviDor.BattleCore.Constants;
using AssetBundles;


namespace ZalviDor.ElbeTo
{
	public class UI_Test : MonoBehaviour
	{
		public UI_Battle	m_ui_battle;
		public UI_Makuai	m_ui_makuai;

		public UI_WazaCardDeck		m_ui_deck;
		public UI_RivalWazaCardDeck	m_ui_rival_deck;
		public UI_Subtitle			m_ui_subtitle;
		public UI_WazaCard			m_ui_card;

		/// <summary>
		/// -1 until a mode is enabled, 0 for battle, 1 for interlude; SetPlayerInfo uses it to pick
		/// which UI receives the player data.
		/// </summary>
		int m_mode = -1;

		string[]	m_chara_name = new string[]{ "Player 1", "Player 2" };
		/// <summary>
		/// Index 0 is player 1 and index 1 is player 2, as in every per-side array here; these ids
		/// also key m_card_list.
		/// </summary>
		int[]		m_chara_id = new int[] { 204, 205 };
		int[]		m_chara_var = new int[2];
		int[]		m_chara_rarity = new int[2];
		PlayerCharacterAttribute[] m_chara_attr = new PlayerCharacterAttribute[2];
		int[] m_chara_level = new int[2];

		float[]		m_life = new float[] { 1.0f, 1.0f };
		int[]		m_combo_num = new int[2];
		int[]		m_wins = new int[] { -1, -1 };
		float		m_time = 99.0f;
		bool[]		m_rage = new bool[2];

		/// <summary>
		/// Player 1's three slot ids, -1 until set; Card1_Id maps its value through m_card_list,
		/// while slots 2 and 3 pass the raw value on.
		/// </summary>
		int[] m_card_id = new int[] { -1, -1, -1 };
		float[] m_card_gauge = new float[3];

		float[]		m_rival_card_gauge = new float[3];

		int m_damage;

		bool m_spattack;

		string m_subtitle_key;

		string m_language = "JA";

		/// <summary>
		/// For each character id, the numbers parsed from that character's card sprite names, in
		/// load order; Card1_Id and Card1_Gauge index it with m_card_id[0].
		/// </summary>
		Dictionary<int, List<int>> m_card_list = new Dictionary<int, List<int>>();


		/// <summary>
		/// Runs before any Start, so subtitle keys set later are resolved in m_language.
		/// </summary>
		void Awake()
		{
			LoadLanguages();
			SelectLanguage( m_language );
		}

		void Start()
		{
			// カードゲージを配置。
			if( m_ui_deck != null )
			{
				RectTransform deck =
					m_ui_deck.gameObject.GetComponent<RectTransform>();
				if( deck != null )
				{
					Vector2 amax = deck.anchorMax;
					Vector2 amin = deck.anchorMin;
					amax.x = amin.x = 1f;	// X に関してはまとめて右下に。
					amax.y = amin.y = 0f;	// Y に関してはまとめて右下に。
					deck.anchorMax = amax;
					deck.anchorMin = amin;

					// Both anchors now sit on the bottom-right corner; with a deck 100 wide and 40
					// high, the position becomes (-250, 20).
					Vector2 pos = deck.anchoredPosition;
					pos.x = -deck.rect.width * 2.5f;	// 下からはみ出さない程度に右寄せ。
					pos.y = deck.rect.height * 0.5f;	// 左下原点に対して Y オフセット。
					deck.anchoredPosition = pos;

				}
			}

			// 初期状態は　バトル が有効。
			if( m_ui_battle != null )
			{
				// Battle wins when both UIs are assigned; interlude is chosen only when there is
				// no battle UI.
				EnableBattle();
			}
			else if( m_ui_makuai != null )
			{
				EnableMakuai();
			}
		}

		/// <summary>
		/// The battle UI gets the index whatever the side, while only the deck of that side removes
		/// the card.
		/// </summary>
		public void UseCard( int side, int index )
		{
			if( m_ui_battle != null )
			{
				m_ui_battle.UseCard( index );
			}

			if( m_ui_deck != null && side == 0 ) m_ui_deck.PutCard( index );
			if( m_ui_rival_deck != null && side == 1 ) m_ui_rival_deck.PutCard( index );
		}
		
		/// <summary>
		/// Does nothing, and leaves m_mode unchanged, when no battle UI is assigned.
		/// </summary>
		public void EnableBattle()
		{
			if( m_ui_battle != null )
			{
				m_mode = 0;
				m_ui_battle.gameObject.SetActive( true );
				if( m_ui_deck != null )
				{
					m_ui_deck.gameObject.SetActive( true );
				}
				if( m_ui_rival_deck != null )
				{
					m_ui_rival_deck.gameObject.SetActive( true );
				}

				if( m_ui_makuai != null )
				{
					m_ui_makuai.gameObject.SetActive( false );
				}
			
				// 情報反映。
				Apply();

			}

		}

		/// <summary>
		/// Mirrors EnableBattle: shows the interlude UI, hides the battle UI and both decks, then
		/// pushes player info in mode 1.
		/// </summary>
		public void EnableMakuai()
		{
			if( m_ui_makuai != null )
			{
				m_mode = 1;
				m_ui_makuai.gameObject.SetActive( true );

				if( m_ui_battle != null )
				{
					m_ui_battle.gameObject.SetActive( false );
				}

				if( m_ui_deck != null )
				{
					m_ui_deck.gameObject.SetActive( false );
				}

				if( m_ui_rival_deck != null )
				{
					m_ui_rival_deck.gameObject.SetActive( false );
				}

				// 情報反映。
				Apply();

				// 幕間UIはOutだと削除するので、Inしておく。
				m_ui_makuai.In(false);
			}

		}
		
		/// <summary>
		/// In battle mode this recreates both decks through SetPlayerInfo, so any cards shown on
		/// them are discarded.
		/// </summary>
		public void Apply()
		{
			SetPlayerInfo( 0 );
			SetPlayerInfo( 1 );

		}

		/// <summary>
		/// Builds a new argument on every call, with a fixed deck whose 9 card ids run from 1 to 9
		/// and life fixed at 1.0; m_life is not used here.
		/// </summary>
		void SetPlayerInfo( int side )
		{
			DeckCardInfo[] dummy_deck = new DeckCardInfo[ 9 ];
			for( int idx = 0; idx < 9; ++ idx )
			{
				dummy_deck[idx].card_id = (uint)(idx + 1);

			}
			SetPlayerCharacterArg player = new SetPlayerCharacterArg();
			player.chara_attr = m_chara_attr[side];
			player.chara_id = m_chara_id[side];
			player.chara_rarity = m_chara_rarity[side];
			player.chara_var = m_chara_var[side];
			player.life = 1.0f;
			player.life_max = 1.0f;
			player.name = m_chara_name[side];
			player.player_no = side;
			player.usable_card_num = 9;
			player.card_info = dummy_deck;
			player.level = m_chara_level[side];

			if( m_mode == 0 && m_ui_battle != null )
			{
				// 幕間にはこの情報の受け渡しがないのでここで。
				m_ui_battle.SetPlayerInfo( side, ref player );

				// ゲージUIもとりあえずここで。
				if( m_ui_deck != null && side == 0 )
				{
					// Create with 3 slots runs on every call, so changing any player 1 character
					// property also rebuilds the deck.
					m_ui_deck.Create( side, m_chara_id[0], 3, false );
				}
				if( m_ui_rival_deck != null && side == 1 )
				{
					m_ui_rival_deck.Create( side, m_chara_id[1], 3 );
				}

			}
			if( m_mode == 1 && m_ui_makuai != null )
			{
				m_ui_makuai.SetPlayerInfo( side, ref player );
			}

			if( m_ui_card != null && side == 0 )
			{
				// StartCoroutine runs the loader only up to its first yield before Create is
				// called, so the bundle may still be loading; the loader exits early for a
				// character it has already loaded.
				StartCoroutine( LoadCardAssetBundle( m_chara_id[0] ) );
				m_ui_card.Create( m_chara_id[0], 0, false );

			}

		}


		/// <summary>
		/// Like every character property below, the setter does nothing when the value is
		/// unchanged; otherwise it rebuilds that side through SetPlayerInfo.
		/// </summary>
		public string PlayerName_1p
		{
			get { return m_chara_name[0]; }
			set
			{
				if( m_chara_name[0] != value )
				{
					m_chara_name[0] = value;
					SetPlayerInfo( 0 );

				}
			}
		}

		public string PlayerName_2p
		{
			get { return m_chara_name[1]; }
			set
			{
				if( m_chara_name[1] != value )
				{
					m_chara_name[1] = value;
					SetPlayerInfo( 1 );
				}
			}
		}

		public int CharacterId_1p
		{
			get { return m_chara_id[0]; }
			set
			{
				if( m_chara_id[0] != value )
				{
					m_chara_id[0] = value;
					SetPlayerInfo( 0 );
				}
			}
		}

		public int CharacterId_2p
		{
			get { return m_chara_id[1]; }
			set
			{
				if( m_chara_id[1] != value )
				{
					m_chara_id[1] = value;
					SetPlayerInfo( 1 );
				}
			}
		}

		public int CharacterVariation_1p
		{
			get { return m_chara_var[0]; }
			set
			{
				if( m_chara_var[0] != value )
				{
					m_chara_var[0] = value;
					SetPlayerInfo( 0 );
				}
			}
		}

		public int CharacterVariation_2p
		{
			get { return m_chara_var[1]; }
			set
			{
				if( m_chara_var[1] != value )
				{
					m_chara_var[1] = value;
					SetPlayerInfo( 1 );
				}
			}
		}

		public int CharacterRarity_1p
		{
			get { return m_chara_rarity[0]; }
			set
			{
				if( m_chara_rarity[0] != value )
				{
					m_chara_rarity[0] = value;
					SetPlayerInfo( 0 );
				}
			}
		}

		public int CharacterRarity_2p
		{
			get { return m_chara_rarity[1]; }
			set
			{
				if( m_chara_rarity[1] != value )
				{
					m_chara_rarity[1] = value;
					SetPlayerInfo( 1 );
				}
			}
		}

		public PlayerCharacterAttribute Attribute_1p
		{
			get { return m_chara_attr[0]; }
			set
			{
				if( m_chara_attr[0] != value )
				{
					m_chara_attr[0] = value;
					SetPlayerInfo( 0 );
				}
			}
		}

		public PlayerCharacterAttribute Attribute_2p
		{
			get { return m_chara_attr[1]; }
			set
			{
				if( m_chara_attr[1] != value )
				{
					m_chara_attr[1] = value;
					SetPlayerInfo( 1 );
				}
			}
		}
		public int Level_1p
		{
			get { return m_chara_level[0]; }
			set
			{
				if( m_chara_level[0] != value )
				{
					m_chara_level[0] = value;
					SetPlayerInfo( 0 );
				}
			}
		}

		public int Level_2p
		{
			get { return m_chara_level[1]; }
			set
			{
				if( m_chara_level[1] != value )
				{
					m_chara_level[1] = value;
					SetPlayerInfo( 1 );
				}
			}
		}

		/// <summary>
		/// Unlike the character properties, the life, combo, win, time and rage setters push their
		/// value to the battle UI on every assignment, even an unchanged one.
		/// </summary>
		public float life_1p
		{
			get	{ return m_life[0]; }
			set
			{
				m_life[0] = value;
				if( m_ui_battle != null )
				{
					m_ui_battle.SetLife( 0, m_life[0] );

				}
			}
		}

		public float life_2p
		{
			get { return m_life[1]; }
			set
			{
				m_life[1] = value;
				if( m_ui_battle != null )
				{
					m_ui_battle.SetLife( 1, m_life[1] );

				}
			}
		}

		public int Combo_1p
		{
			get
			{
				return m_combo_num[0];
			}
			set
			{
				m_combo_num[0] = value;
				if( m_ui_battle != null )
				{
					m_ui_battle.SetComboCount( 0, m_combo_num[0] );
				}
			}
		}

		public int Combo_2p
		{
			get
			{
				return m_combo_num[1];
			}
			set
			{
				m_combo_num[1] = value;
				if( m_ui_battle != null )
				{
					m_ui_battle.SetComboCount( 1, m_combo_num[1] );
				}
			}
		}

		public int Wins_1p
		{
			get
			{
				return m_wins[0];
			}
			set
			{
				m_wins[0] = value;
				if( m_ui_battle != null )
				{
					m_ui_battle.SetWinCount( 0, m_wins[0] );
				}
			}
		}

		public int Wins_2p
		{
			get
			{
				return m_wins[1];
			}
			set
			{
				m_wins[1] = value;
				if( m_ui_battle != null )
				{
					m_ui_battle.SetWinCount( 1, m_wins[1] );
				}
			}
		}

		public float Time
		{
			get
			{
				return m_time;
			}
			set
			{
				m_time = value;
				if( m_ui_battle != null )
				{
					m_ui_battle.SetTime( m_time );
				}
			}
		}

		public bool Rage_1p
		{
			get
			{
				return m_rage[0];
			}
			set
			{
				m_rage[0] = value;
				if( m_ui_battle != null )
				{
					m_ui_battle.SetRage( 0, m_rage[0] );
				}
			}
		}

		public bool Rage_2p
		{
			get
			{
				return m_rage[1];
			}
			set
			{
				m_rage[1] = value;
				if( m_ui_battle != null )
				{
					m_ui_battle.SetRage( 1, m_rage[1] );
				}
			}
		}

		/// <summary>
		/// Forwards only real changes, so assigning the same value never calls the battle UI.
		/// </summary>
		public bool SPAttack
		{
			get { return m_spattack; }
			set
			{
				if( m_spattack != value )
				{
					m_spattack = value;
					if( m_ui_battle != null )
					{
						m_ui_battle.SetSPAttackEnable( m_spattack );
					}
				}
			}
		}

		/// <summary>
		/// The slot value is an index into the current character's card list: with id 204 and a
		/// value of 2, the third number parsed from 204's sprites goes to the deck and the single
		/// card. The list for m_chara_id[0] must already be loaded.
		/// </summary>
		public int Card1_Id
		{
			get
			{
				return m_card_id[0];
			}
			set
			{
				if( m_card_id[0] != value )
				{
					// ここではBUNKIチップ生成は行わないように修正。
					// デッキパレットUIのカード情報をここでも変更する。
					m_card_id[0] = value;
					if( m_ui_deck != null )
					{
						// ゲージマックスでカード情報更新すると出現アニメ再生
						m_ui_deck.SetCardInfo( 0, m_card_list[m_chara_id[0]][m_card_id[0]], m_card_gauge[0], -1, -1, -1, false );
					}

					if( m_ui_card != null )
					{
						m_ui_card.SetInfo( m_card_list[m_chara_id[0]][m_card_id[0]], m_card_gauge[0], 0, -1, -1, false, null );
					}

				}
			}
		}
		/// <summary>
		/// Passes the raw slot value to the deck with no m_card_list lookup, and does not touch
		/// m_ui_card.
		/// </summary>
		public int Card2_Id
		{
			get
			{
				return m_card_id[1];
			}
			set
			{
				if( m_card_id[1] != value )
				{
					// ここではBUNKIチップ生成は行わないように修正。
					// デッキパレットUIのカード情報をここでも変更する。
					m_card_id[1] = value;
					if( m_ui_deck != null )
					{
						// ゲージマックスでカード情報更新すると出現アニメ再生
						m_ui_deck.SetCardInfo( 1, m_card_id[1], m_card_gauge[1] );
					}

				}
			}
		}
		public int Card3_Id
		{
			get
			{
				return m_card_id[2];
			}
			set
			{
				if( m_card_id[2] != value )
				{
					// ここではBUNKIチップ生成は行わないように修正。
					// デッキパレットUIのカード情報をここでも変更する。
					m_card_id[2] = value;
					if( m_ui_deck != null )
					{
						// ゲージマックスでカード情報更新すると出現アニメ再生
						m_ui_deck.SetCardInfo( 2, m_card_id[2], m_card_gauge[2] );
					}

				}
			}
		}
		/// <summary>
		/// Uses the same lookup as Card1_Id, so m_card_id[0] must already hold a valid index into
		/// the loaded list before the gauge is changed.
		/// </summary>
		public float Card1_Gauge
		{
			get
			{
				return m_card_gauge[0];
			}
			set
			{
				if( m_card_gauge[0] != value )
				{
					// ここではBUNKIチップ生成は行わない。
					// ここでゲージアニメのテスト用。元の値と違いがあればアニメ再生。
					m_card_gauge[0] = value;
					if( m_ui_deck != null )
					{
						// ゲージマックスでカード情報更新すると出現アニメ再生
						m_ui_deck.SetCardInfo( 0, m_card_list[m_chara_id[0]][m_card_id[0]], m_card_gauge[0] );
					}

					if( m_ui_card != null )
					{
						m_ui_card.SetInfo( m_card_list[m_chara_id[0]][m_card_id[0]], m_card_gauge[0], 0, -1, -1, false, null );
					}
				}
			}
		}
		public float Card2_Gauge
		{
			get
			{
				return m_card_gauge[1];
			}
			set
			{
				if( m_card_gauge[1] != value )
				{
					// ここではBUNKIチップ生成は行わない。
					// ここでゲージアニメのテスト用。元の値と違いがあればアニメ再生。
					m_card_gauge[1] = value;
					if( m_ui_deck != null )
					{
						// ゲージマックスでカード情報更新すると出現アニメ再生
						m_ui_deck.SetCardInfo( 1, m_card_id[1], m_card_gauge[1] );
					}

				}
			}
		}
		public float Card3_Gauge
		{
			get
			{
				return m_card_gauge[2];
			}
			set
			{
				if( m_card_gauge[2] != value )
				{
					// ここではBUNKIチップ生成は行わない。
					// ここでゲージアニメのテスト用。元の値と違いがあればアニメ再生。
					m_card_gauge[2] = value;
					if( m_ui_deck != null )
					{
						// ゲージマックスでカード情報更新すると出現アニメ再生
						m_ui_deck.SetCardInfo( 2, m_card_id[2], m_card_gauge[2] );
					}

				}
			}
		}

		/// <summary>
		/// The card id sent is always 0, since the rival deck uses only the slot and the ratio.
		/// </summary>
		public float RivalCard1_Gauge
		{
			get
			{
				return m_rival_card_gauge[0];
			}
			set
			{
				if( m_rival_card_gauge[0] != value )
				{
					m_rival_card_gauge[0] = value;
					if( m_ui_rival_deck != null )
					{
						// ゲージマックスでカード情報更新すると出現アニメ再生
						m_ui_rival_deck.SetCardInfo( 0, 0, m_rival_card_gauge[0] );
					}

				}
			}
		}
		public float RivalCard2_Gauge
		{
			get
			{
				return m_rival_card_gauge[1];
			}
			set
			{
				if( m_rival_card_gauge[1] != value )
				{
					m_rival_card_gauge[1] = value;
					if( m_ui_rival_deck != null )
					{
						// ゲージマックスでカード情報更新すると出現アニメ再生
						m_ui_rival_deck.SetCardInfo( 1, 0, m_rival_card_gauge[1] );
					}

				}
			}
		}
		public float RivalCard3_Gauge
		{
			get
			{
				return m_rival_card_gauge[2];
			}
			set
			{
				if( m_rival_card_gauge[2] != value )
				{
					m_rival_card_gauge[2] = value;
					if( m_ui_rival_deck != null )
					{
						// ゲージマックスでカード情報更新すると出現アニメ再生
						m_ui_rival_deck.SetCardInfo( 2, 0, m_rival_card_gauge[2] );
					}

				}
			}
		}


		/// <summary>
		/// Only stored; PutDamage is what shows it.
		/// </summary>
		public int Damage_Value
		{
			get
			{
				return m_damage;
			}
			set
			{
				m_damage = value;
			}
		}

		/// <summary>
		/// Always shows the damage for side 0 at the world origin; m_ui_battle must be assigned.
		/// </summary>
		public void PutDamage()
		{
			m_ui_battle.SetDamage( 0, m_damage, Vector3.zero, false, 0, false );
		}


		/// <summary>
		/// Forwards every assignment; a null key is stored but leaves the subtitle text as it is.
		/// </summary>
		public string SubtitleKey
		{
            get
            {
				return m_subtitle_key;
            }
			set
			{
				m_subtitle_key = value;
				m_ui_subtitle.SetKey( m_subtitle_key );
			}
		}
		
		/// <summary>
		/// Changes the shared Localization.language, which affects every lookup and not only this
		/// subtitle.
		/// </summary>
		public string Language
		{
			get
			{
				return m_language;
			}
			set
			{
				m_language = value;
				SelectLanguage( m_language );
			}
		}

		/// <summary>
		/// Fills the shared static sprite dictionary from the Resources atlas, keyed by sprite
		/// name. It returns at once if "waza_empty" is already present, and on duplicate names it
		/// keeps the first sprite.
		/// </summary>
		public void LoadCardAtlas()
		{
			if( BattleCoreMain.s_card_data == null )
			{
				BattleCoreMain.s_card_data = new Dictionary<string, Sprite>();
			}
			if( BattleCoreMain.s_card_data.ContainsKey( "waza_empty" ) )
			{
				// 念のため、なにかカード情報があったらもう読み込まない。
				return;
			}
			
			Sprite[] sprites = Resources.LoadAll<Sprite>( "Waza/Waza_Atlas" );
			if( sprites != null )
			{
				Debug.Log( "DebugCardsAtlas: " + sprites.Length );

				foreach( var sprite in sprites )
				{

					// 名前で暗黙ソートされてるからこっちは添字でいいかも。
					if( !BattleCoreMain.s_card_data.ContainsKey( sprite.name ) )
					{
						BattleCoreMain.s_card_data.Add( sprite.name, sprite );
					}

				}

			}

		}

		/// <summary>
		/// Loads one character's card sprites from an asset bundle into the shared dictionary and
		/// records the numbers parsed from their names in m_card_list. Loading counts as done when
		/// the key "Card_Skill_{id}_001" exists, e.g. "Card_Skill_204_001" for 204.
		/// </summary>
		public IEnumerator LoadCardAssetBundle( int chara_id )
		{
			if( BattleCoreMain.s_card_data == null )
			{
				// 一応 キャラ毎でカード情報を作るけど、これがないと通常ゲージのカード表示時にクラッシュしちゃう。
				BattleCoreMain.s_card_data = new Dictionary<string, Sprite>();
			}

			if( BattleCoreMain.s_card_data.ContainsKey( string.Format( "Card_Skill_{0}_001", chara_id ) ) )
			{
				// このキャラのカードは読み込み済み。
				yield break;
			}

			AssetBundleLoadWithSubAssetsOperation request;

			// For chara_id 204 this gives the path "common/waza/204" and the name "204_a".
			string bundlePath = string.Format( "common/waza/{0}", chara_id );	// V2.3.0 で "_" + NNN 除去。
			string bundleName = string.Format( "{0}_a", chara_id );				// V2.3.0 で "_" + NNN 除去。
			request = AssetBundleManager.LoadWithSubAssetsAsync( bundlePath, bundleName, typeof( Sprite ) );
			if( request == null )
			{
				Debug.LogWarning( "AssetBundleManager initialize failed." );
				yield break;
			}
			// Waits for the asynchronous load to finish before reading its assets.
			yield return StartCoroutine( request );

			Sprite[] sprites = request.GetAssets<Sprite>();
			if( sprites != null )
			{
				Debug.Log( "Chara " + chara_id + " DebugCards " + sprites.Length );

				List<int> work_list = new List<int>();

				foreach( var sprite in sprites )
				{
					// 名前で暗黙ソートされてるからこっちは添字でいいかも。
					if( !BattleCoreMain.s_card_data.ContainsKey( sprite.name ) )
					{
						// Sprites already in the dictionary are skipped, so they add no entry to
						// work_list and the list indexes shift.
						BattleCoreMain.s_card_data.Add( sprite.name, sprite );

						// カード名が キャラID_判定特殊効果ID_ID なので、判定特殊効果 ID を取り出す。
						work_list.Add( int.Parse( sprite.name.Substring( 15, 3 ) ) );
					}

				}

				// キャラ毎のリストに登録。
				m_card_list.Add( chara_id, work_list );
			}

		}

		/// <summary>
		/// For each language entry, loads a CSV TextAsset named after the lowercased code, e.g.
		/// "JA" gives "Localization/Localization-ja"; codes with no asset are skipped.
		/// </summary>
		public void LoadLanguages()
		{
			LanguageEntry[] entries = Languages.GetLanguageEntries();
			foreach( LanguageEntry entry in entries )
			{
				string csvName = "Localization-" + entry.Code.ToLower();
				TextAsset csvAsset = Resources.Load<TextAsset>( "Localization/" + csvName );
				if( csvAsset != null )
				{
					Localization.LoadCSV( csvAsset.bytes, true );
				}
			}
		}
		
		public void SelectLanguage( string language )
		{
			Localization.language = language;
		}

	}
}
