/*
 * Debug editor for a character's nine-card deck. Setup lists the character's cards as
 * DebugCardSelector tiles and fills nine slots from BattleCoreMain.s_deck_data. Clicking a listed
 * card copies it into the first empty slot, clicking a slot card removes it, and clicking the
 * character image empties every slot. Each change calls OnCardDeckChanged, which lets the confirm
 * button save only when all nine slots are filled.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DebugDeckSelector : MonoBehaviour {

	public GameObject DebugCardSelectorPrefab;

	public int CharacterID { get; private set; }

	// 決められたデッキの格納に使う
	// En;Used to store a determined deck
	private GameObject[] CardDeck;

	void Start() {

	}

	void Update() {

	}

	public void Setup(int id_char) {

		if (DebugCardSelectorPrefab == null) {
			return;
		}

		CharacterID = id_char;

		// A slot's index is both its deck column and its fixed screen position; null marks an
		// empty slot, which AddCardOnDeck and OnCardDeckChanged both test.
		CardDeck = new GameObject[9];
		System.Array.ForEach(CardDeck, o => o = null);

		// 固定部分
		// En;Fixed part
		GameObject go_fix = gameObject.transform.FindChild("Fixed View").gameObject;

		// 確定したデッキを保存する
		// En;Save the confirmed deck
		Button button_decision = go_fix.transform.FindChild("Button").GetComponent<Button>();
		// Short-lived: OnCardDeckChanged, run at the end of Setup, removes all listeners and
		// installs its own.
		button_decision.onClick.AddListener(() => {
			save (id_char);
			Destroy(gameObject);
		});

		// キャラクター画像の設定(配置だけで他の仕掛けての必要性なし)
		// En;Setting of character image (It is not necessary to place only and other mechanisms)
		Image image_char = go_fix.transform.FindChild("Image").GetComponent<Image>();
		if (ZalviDor.ElbeTo.BattleCoreMain.s_chara_data.ContainsKey (id_char) == true) {
			image_char.sprite = ZalviDor.ElbeTo.BattleCoreMain.s_chara_data [id_char];
		}

		// キャラクター画像からデッキのリセットを行う
		Button button_chr = go_fix.transform.FindChild ("Image").GetComponent<Button> ();
		// Empties every slot at once; nulling each entry lets AddCardOnDeck see the slot as free
		// again.
		button_chr.onClick.AddListener (() => {
			for(int i = 0; i < CardDeck.Length; i++) {
				if(CardDeck[i] == null) {
					continue;
				}
				Destroy (CardDeck[i]);
				CardDeck [i] = null;
			}
			OnCardDeckChanged();
		});

		// ソート済みスキル表示
		// En;Sorted skill indication
		GameObject content_fix = gameObject.transform.FindChild("Scroll View").FindChild("Viewport").FindChild("Content").gameObject;
		Vector2 content_fix_size = content_fix.GetComponent<RectTransform>().sizeDelta;
		Vector2 card_prefab_size = DebugCardSelectorPrefab.GetComponent<RectTransform>().sizeDelta;




		// マスターデータから取得しなおす
		// En;Get again from master data
		int fighter_id = -1;
		System.Collections.Generic.List<int> ilist_id = new System.Collections.Generic.List<int>();
		System.Collections.Generic.List<int> ilist_categ = new System.Collections.Generic.List<int>();

		Jalrivia.GameSystem.DataAccess.GameDataStore Data = Jalrivia.GameSystem.DataAccess.GameDataStore.Instance;
		if( Data != null )
		{
			// デッキ読込
			// En;Read deck
			foreach( Jalrivia.GameSystem.Definitions.FighterDefinition fd in Data.FighterMap.Values )
			{
				// Maps the in-game character id to the master fighter Id, which cards refer to
				// through FighterId.
				if( id_char == fd.InGameId )
				{
					fighter_id = fd.Id;
					break;
				}
			}
			if( fighter_id >= 0 )
			{
				foreach( System.Collections.Generic.KeyValuePair<int, Jalrivia.GameSystem.Definitions.CardDefinition> c in Data.CardMap )
				{
					if( fighter_id == c.Value.FighterId )
					{
						// Ids and categories are added in pairs, so ilist_categ[i] belongs to
						// ilist_id[i].
						ilist_id.Add( c.Value.InGameId );
						ilist_categ.Add( (int)c.Value.Category );
					}
				}
			}
		}

		// マスターから取得できなかった場合はデフォルト値作る
		// En;If it can not be obtained from the master, make default value
		if( Data == null || fighter_id < 0 )
		{
			// Fallback list: ids 1–50 once and 100–109 twice, 70 entries with no categories, so
			// every listed card gets type 0.
			for( int i = 1; i <= 50; i++ ) {
				ilist_id.Add( i );
			}
			for( int i = 100; i <= 109; i++ ) {
				ilist_id.Add( i );
				ilist_id.Add (i);
			}
		}

		// 表示
		for( int i = 0; i < ilist_id.Count; i++ )
		{
			int skill_id = ilist_id[i];
			int type = 0;
			if( ilist_categ.Count > 0 )
			{
				type = ilist_categ[i];
			}

			int row = i / 10;
			int col = i - row * 10;

			// 枠からはみ出さないように気をつける ! ! !
			// En;Be careful not to go out of the frame!
			float pos_x = card_prefab_size.x * col + 16 * col - (card_prefab_size.x + 16) * 10 / 2 + (16 + card_prefab_size.x) / 2;
			float pos_y = -card_prefab_size.y * row + -16 * row + content_fix_size.y / 2 - (16 + card_prefab_size.y) / 2;

			GameObject go_card = Instantiate(DebugCardSelectorPrefab, new Vector3(pos_x, pos_y, 0), Quaternion.identity) as GameObject;
			go_card.transform.SetParent(content_fix.transform, false);
			DebugCardSelector card = go_card.GetComponent<DebugCardSelector>();
			card.Setup(id_char, skill_id, type);
			card.OnClick = OnClick_Card;
		}

		// データ欠損はよくない(仮置き用)
		// En;Data loss is not good(For temporary placement)
		if (ZalviDor.ElbeTo.BattleCoreMain.s_deck_data.ContainsKey (id_char) == false) {
			// Seeds a deck from the first nine listed cards, so the list needs at least nine
			// entries. Row 0 holds card ids and row 1 holds categories, which stay -1 when none
			// are known.
			int[,] deck = { { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, { -1, -1, -1, -1, -1, -1, -1, -1, -1 } };
			for (int i = 0; i < 9; i++) {
				deck [0, i] = ilist_id [i];
				if (ilist_categ.Count > 0) {
					deck [1, i] = ilist_categ [i];
				}
			}
			ZalviDor.ElbeTo.BattleCoreMain.s_deck_data [id_char] = deck;
		}
		load (id_char);
		OnCardDeckChanged();
	}

	private void OnClick_Card(GameObject card_selector) {
		// Adds a copy of the clicked listed card; when all nine slots are full the click does
		// nothing.
		AddCardOnDeck(CharacterID, card_selector.GetComponent<DebugCardSelector>().SkillID, card_selector.GetComponent<DebugCardSelector>().WazaType);
		OnCardDeckChanged();
	}

	private void OnClick_Deck(GameObject card_selector) {
		// DeckListからの排除が最初
		// En;First, eliminate from the deck list
		int index = System.Array.FindIndex(CardDeck, o => o == card_selector);
		// Clearing the slot before Destroy leaves a gap that the next add fills first.
		if (index != -1) {
			CardDeck[index] = null;
		}

		Destroy(card_selector);
		OnCardDeckChanged();
	}

	private bool AddCardOnDeck(int id_char, int id_skill, int waza_type) {
		// 枠に空きがあるか確認。
		// En;Check whether there is an opening in the frame.
		int index = System.Array.FindIndex(CardDeck, o => o == null);
		// With all nine slots taken nothing is created and false is returned, so load drops any
		// columns past nine.
		if (index < 0) {
			return false;
		}

		Vector3 pos = Vector3.zero;

		// まずは相対配置で
		// En;First of all, with relative layout
		// 表示位置はマジックナンバー
		// En;Display position is magic number
		switch (index) {
			// Slot x steps by 176 from -580, so slot 8 is -580 + 8 × 176 = 828, all on y = 342
			// inside Fixed View.
			case 0:
				pos = new Vector3(-580, 342, 0);
				break;
			case 1:
				pos = new Vector3(-404, 342, 0);
				break;
			case 2:
				pos = new Vector3(-228, 342, 0);
				break;
			case 3:
				pos = new Vector3(-52, 342, 0);
				break;
			case 4:
				pos = new Vector3(124, 342, 0);
				break;
			case 5:
				pos = new Vector3(300, 342, 0);
				break;
			case 6:
				pos = new Vector3(476, 342, 0);
				break;
			case 7:
				pos = new Vector3(652, 342, 0);
				break;
			case 8:
				pos = new Vector3(828, 342, 0);
				break;

		}

		GameObject go_card = Instantiate(DebugCardSelectorPrefab, pos, Quaternion.identity) as GameObject;
		go_card.transform.SetParent(gameObject.transform.FindChild("Fixed View"), false);
		DebugCardSelector card = go_card.GetComponent<DebugCardSelector>();
		card.Setup(id_char, id_skill, waza_type);
		card.OnClick = OnClick_Deck;

		CardDeck[index] = go_card;
		return true;
	}

	private void load(int id_char) {
		int[,] deck = new int[0,0];
		if (ZalviDor.ElbeTo.BattleCoreMain.s_deck_data.ContainsKey (id_char) == true) {
			deck = ZalviDor.ElbeTo.BattleCoreMain.s_deck_data [id_char];
		} else {
			deck = new int[,]{ { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, { -1, -1, -1, -1, -1, -1, -1, -1, -1 } };
		}

		for (int i = 0; i < deck.GetLength (1); i++) {
			AddCardOnDeck (id_char, deck [0, i], deck [1, i]);
		}
	}

	private void save(int id_char) {
		int[,] deck = new int[0,0];
		if (ZalviDor.ElbeTo.BattleCoreMain.s_deck_data.ContainsKey (id_char) == true) {
			// The array from the dictionary is the stored one, so the writes below change it in
			// place. Slots left empty keep their earlier values.
			deck = ZalviDor.ElbeTo.BattleCoreMain.s_deck_data [id_char];
		} else {
			deck = new int[,]{ { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, { -1, -1, -1, -1, -1, -1, -1, -1, -1 } };
		}

		for (int i = 0; i < CardDeck.Length && i < deck.GetLength (1); i++) {
			if (CardDeck [i] != null) {
				deck [0, i] = CardDeck [i].GetComponent<DebugCardSelector> ().SkillID;
				deck [1, i] = CardDeck [i].GetComponent<DebugCardSelector> ().WazaType;
			}
		}

		if (ZalviDor.ElbeTo.BattleCoreMain.s_deck_data.ContainsKey (id_char) == true) {
			ZalviDor.ElbeTo.BattleCoreMain.s_deck_data [id_char] = deck; 
		} else {
			ZalviDor.ElbeTo.BattleCoreMain.s_deck_data.Add(id_char, deck);
		}

	}

	private void OnCardDeckChanged() {
		Button button_decision = gameObject.transform.FindChild("Fixed View").FindChild("Button").GetComponent<Button>();
		Image image_decision = gameObject.transform.FindChild("Fixed View").FindChild("Button").GetComponent<Image>();
		Text text_decision = gameObject.transform.FindChild("Fixed View").FindChild("Button").FindChild("Text").GetComponent<Text>();

		// With all nine slots filled, a white Apply button saves and closes; otherwise a gray
		// Cancel button closes without saving. Listeners are cleared first so exactly one handler
		// stays attached.
		if (System.Array.TrueForAll(CardDeck, o => o != null)) {
			button_decision.onClick.RemoveAllListeners();
			button_decision.onClick.AddListener(() => {
				save(CharacterID);
				Destroy(gameObject);
			});
			image_decision.color = Color.white;
			text_decision.text = "Apply";
		} else {
			button_decision.onClick.RemoveAllListeners();
			button_decision.onClick.AddListener(() => {
				Destroy(gameObject);
			});
			image_decision.color = Color.gray;
			text_decision.text = "Cancel";
		}
	}
}
