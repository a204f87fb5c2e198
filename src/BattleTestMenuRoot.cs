/*
 * Sets up the Bluetooth test menu on start and registers the component as Instance. It loads the
 * second small-portrait set only after the first finishes, and starts the sprite dictionary load
 * alongside. It then adds the Bluetooth panel prefab as a child and initializes its controller in
 * dummy mode. Finally it parses the Bluetooth character table from a text resource into the
 * controller's model.
 */
using UnityEngine;
using Jalrivia.Shared.Managers;
using Jalrivia.GameSystem.UI;

public class BattleTestMenuRoot : MonoBehaviour 
{
	public GameObject freemiumBar;
	public GameObject rootObject;

	public static BattleTestMenuRoot Instance;

	void Start()
	{
		Instance = this;

		//念のためスモールポートレートを読み込んで引数指定キャラのポートレートを使用する場所を確保しておく。
		string wk_portrait       = "Portraits_small_01";
		Jalrivia.GameSystem.FighterInfo.LoadSmallPortraits(wk_portrait, () => {
			string wk_portrait2 = "Portraits_small_02";
			Jalrivia.GameSystem.FighterInfo.LoadSmallPortraits(wk_portrait2, () => {
				
			} );
		} );
		ZalviDor.Common.UIResourceService.Instance.LoadSpriteDictionaries(() => {

		});

		GameObject btPanel = (GameObject)Instantiate (Resources.Load<GameObject> ("Prefabs/UIPanels/pBluetoothPanel"));
		btPanel.transform.SetParent (transform, false);

		BluetoothController controller = btPanel.GetComponent<BluetoothController> ();
		controller.Initialize ();
		controller.Model.IsDummyUsed = true;

		// Makes the freemium bar the last child of its parent, so UI rendering draws it above its
		// earlier siblings.
		freemiumBar.transform.SetAsLastSibling ();

		TextAsset bluetoothDBText = Resources.Load<TextAsset>("Common/Bluetooth/BluetoothCharacterDB");
		// The text is read as BluetoothCharacterDB, whose single array holds one
		// BluetoothCharacterData per character.
		ZalviDor.BattleCore.CpuAIInterface.AnalyzeDB<BluetoothCharacterDB>(bluetoothDBText.text,controller.Model.bluetoothDB, "bluetoothCharacterDB");
	}

	public void OnBackClicked()
	{
		BluetoothController.Instance.OnBackPressed ();
	}

	/// <summary>
	/// Serializable, so Unity's serializer can fill the public fields of each row.
	/// </summary>
	[System.Serializable]
	public class BluetoothCharacterData
	{
		public int id;			// ステータスと対応したid/配列番号0～
		public int chara_id;	// キャラ識別用id
		public int hp;			// hp
		public int rarity;		// レアリティ（コスト）
		public int element;		// エレメント属性
	};

	[System.Serializable]
	public class BluetoothCharacterDB
	{
		public BluetoothCharacterData[] bluetoothCharacterDB;
	};
}
