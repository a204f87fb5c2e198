/*
 * Sets up one character tile from a numeric id string. It stores the parsed ID, wires the tile's
 * button to raise OnClick with the tile itself, shows the character sprite, tints the backing aura
 * by the id's hundreds digit, and prints the id zero-padded to three digits. OnClick is read only
 * at click time, so assigning it after Setup still works.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DebugCharButton : MonoBehaviour {

	public UnityAction<GameObject> OnClick { get; set; }

	public int ID{ get; private set; }

	void Start() {
	}

	void Update() {
	}

	public void Setup(string id) {

		// int.Parse throws on non-numeric input; callers pass ToString("D3") text, so "007" parses
		// back to 7.
		ID = int.Parse (id);

		Button button_char = gameObject.transform.FindChild("CharButton").GetComponent<Button>();
		// Clearing first keeps a repeated Setup from stacking click handlers.
		button_char.onClick.RemoveAllListeners();
		button_char.onClick.AddListener(() => {
			if (OnClick != null) {
				OnClick(gameObject);
			}
		});

		// spriteの取得に失敗した場合は透明にしておく
		Image image_char = gameObject.transform.FindChild("CharButton").GetComponent<Image>();
		if (ZalviDor.ElbeTo.BattleCoreMain.s_chara_data.ContainsKey(ID) == true) {
			image_char.sprite = ZalviDor.ElbeTo.BattleCoreMain.s_chara_data[ID];
		}
		// Without a dictionary entry the prefab's own sprite stays, so the tile only goes
		// transparent when neither source supplies one.
		if (image_char.sprite == null) {
			image_char.color = new Color (0,0,0,0);
		}

		// 属性によってオーラの種類を変える
		// En;Change the type of aura depending on the attribute
		Image image_char_back = gameObject.transform.FindChild("CharImage").GetComponent<Image>();
		// Integer division picks the aura: 205 / 100 = 2 gives red, while ids 0–99 give 0 and ids
		// of 700 and up give 7 or more, both falling to gray.
		int id_attribute = ID / 100;
		switch (id_attribute) {
			case 1:
			// まっさら
			// En1;Bare
				image_char_back.color = new Color (1f, 1f, 1f, 0.5f);
				break;
			case 2:
			// リリース（戦闘）
			// En2;Release (battle)
				image_char_back.color = new Color (1f, 0f, 0f, 0.5f);
				break;
			case 3:
			// リリース（スポーツ）
			// En3;Release (sports)
				image_char_back.color = new Color (1f, 0.5f, 0f, 0.5f);
				break;
			case 4:
				// パワービート（パワー）
				// En4;Power Beat (Power)
				image_char_back.color = new Color (0f, 0f, 1f, 0.5f);
				break;
			case 5:
			// パワービート（ビート）
			// En5;Power Beat (Beat)
				image_char_back.color = new Color (0f, 0.5f, 1f, 0.5f);
				break;
			case 6:
			// ティアーズ
			// En6;Tears
				image_char_back.color = new Color (0f, 1f, 0f, 0.5f);
				break;
			default:
			// ダミー・テストキャラクタ等
			// En;Dummy / test character, etc.
				image_char_back.color = new Color (0.5f, 0.5f, 0.5f, 0.5f);
				break;
		}

		Text text_char = gameObject.transform.FindChild("CharText").GetComponent<Text>();
		text_char.text = ID.ToString("D3");
	}
}
