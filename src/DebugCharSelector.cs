/*
 * Builds a scrollable debug grid of character tiles from DebugCharInfo.ID, grouped by id range,
 * and closes itself when a tile or the confirm button is pressed. Setup instantiates one
 * DebugCharButton per id, ten per row, and starts each range on a fresh row below the previous
 * one. A tile click reports its ID through OnClick and then destroys this selector.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;

public class DebugCharSelector : MonoBehaviour {

	public GameObject DebugCharButtonPrefab;

	public UnityAction<int> OnClick { get; set; }

	void Start() {
	}

	void Update() {
	}

	public void Setup() {

		if (DebugCharButtonPrefab == null) {
			return;
		}

		GameObject content = gameObject.transform.FindChild("Scroll View").FindChild("Viewport").FindChild("Content").gameObject;

		// Layout assumes a fixed 1920 by 2160 area centred on the content origin. space spreads
		// the leftover width over the 11 gaps around 10 buttons: a 150-wide button gives (1920 -
		// 1500) / 11 ≈ 38.2.
		int screen_width = 1920;
		int screen_height = 2160;
		float char_button_width = DebugCharButtonPrefab.GetComponent<RectTransform>().sizeDelta.x;
		float char_button_height = DebugCharButtonPrefab.GetComponent<RectTransform>().sizeDelta.y;

		int index = 0;
		int count = 10;
		float space = (screen_width - (char_button_width * count)) / (count + 1);
		float space_half = space / 2;
		var chars = new [] {
			new { name = "TEKKEN CHARACTER", id = DebugCharInfo.ID.Where(o => 200 <= o && o <= 399).ToArray() },
			new { name = "NORMAL & ENEMY CHARACTER", id = DebugCharInfo.ID.Where(o => 400 <= o && o <= 599).ToArray() },
			new { name = "COLLABORATION CHARACTER", id = DebugCharInfo.ID.Where(o => 600 <= o && o <= 699).ToArray() },
			new { name = "TEST CHARACTER", id = DebugCharInfo.ID.Where(o => 100 <= o && o <= 199).ToArray() },
			new { name = "OTHER CHARACTER", id = DebugCharInfo.ID.Where(o => o <= 99 || 700 <= o).ToArray() },
		};

		foreach (var data in chars) {
			if (data.id.Length == 0) {
				continue;
			}

			for (int i = 0; i < data.id.Length; i++) {
				int row = i / count;
				int col = i - row * count;

				// index is the first row of the current range and grows by ceil(length / 10) after
				// each range. For example, the 41 ids in 200–399 take rows 0–4, so 400–599 starts
				// on row 5.
				row = row + index;

				float pos_x = space + char_button_width / 2 + (space + char_button_width) * col - screen_width / 2;
				float pos_y = -(space_half + char_button_height / 2) - (space_half + char_button_height) * row + screen_height / 2;

				GameObject result = Instantiate(DebugCharButtonPrefab, new Vector3(pos_x, pos_y, 0), Quaternion.identity) as GameObject;
				result.transform.SetParent(content.transform, false);

				result.GetComponent<DebugCharButton>().Setup (data.id [i].ToString ("D3"));
				result.GetComponent<DebugCharButton>().OnClick = OnClickChar;
			}

			// 2次元配列的なものに対応すると一つだけ開けずに作ることができる
			index = index + (data.id.Length - 1) / count + 1;
		}

		// 確定ボタンの処理
		// En;Processing of confirmation button
		Button button_decision = gameObject.transform.FindChild("Fixed View").FindChild("Button").GetComponent<Button>();
		button_decision.onClick.RemoveAllListeners();
		button_decision.onClick.AddListener(() => {
			Destroy(gameObject);
		});
	}

	/// <summary>
	/// The ID is read before Destroy so the callback still gets it, and the selector closes even
	/// when nobody listens.
	/// </summary>
	private void OnClickChar(GameObject character) {
		if (OnClick != null) {
			OnClick(character.GetComponent<DebugCharButton>().ID);
		}
		Destroy(gameObject);
	}
}
