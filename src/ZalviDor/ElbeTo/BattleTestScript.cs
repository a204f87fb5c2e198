/*
 * A debug battle-setup screen for Unity. On start it fills a shared portrait cache and, when a
 * RootScene object exists, restores the previous run's choices from RootScene's shift data into
 * the dropdowns and toggles. The button handlers let the user pick characters, costumes, stage,
 * items, rarity and HP for two sides; now_side decides which side a pick updates. Game_start turns
 * the UI state into a ShiftGameModeData, binds a two-fighter BattleContext, then asks RootScene to
 * change mode. The Bluetooth path parks the choices in static fields of
 * BattleTestBuletoothUIManager, and onClick_BluetoothBattle later reads them back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BattleCore.OriginalDictionary;
using UnityEngine.UI;
using Jalrivia.Shared.Core;
using UnityEngine.SceneManagement;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.DataAccess;
using System.Text.RegularExpressions;
using Jalrivia.GameSystem.DataModel;
using Assets.Scripts.PVE.Common;
using Assets.Scripts.PvE.BattleCore;
using Assets.Scripts.HolocraftDebug.Utility;
using Assets.Scripts.PVE.PVEStage;
using BattleCore.Math;
using ZalviDor.Common;
using ZalviDor.BattleCore;
using Transform = UnityEngine.Transform;
using Quaternion = UnityEngine.Quaternion;
using Jalrivia.Shared.AdvisorAPILib;


namespace ZalviDor.ElbeTo
{
	public class BattleTestScript : MonoBehaviour
	{
		public String[] Unlock_chars;
		public GameObject bluetoothMenuPrefab;
		/// <summary>
		/// Shared across instances: created on the first onClickBluetooth, reactivated on later
		/// calls, and destroyed and reset to null by onClick_BluetoothBattle so the next call
		/// builds a new menu.
		/// </summary>
		private static GameObject bluetoothMenuIns = null;
		/// <summary>
		/// The values are used as indices into s_index2gamemode, so their order must match that
		/// array: 0 is expert mode, 1 is Bluetooth debug, 2 is single.
		/// </summary>
		private enum eBattleTestScriptGameModeType
		{
			GAMEMODE_LOCAL_2P = 0,
			GAMEMODE_BLUETOOTH = 1,
			GAMEMODE_SINGLE = 2,
		};
		/// <summary>
		/// Also maps Dropdown_mode positions; Start uses Array.IndexOf on it to turn a stored
		/// GameMode back into a dropdown index.
		/// </summary>
		private static GameMode[] s_index2gamemode = new GameMode[] {
			GameMode.GameModeExpertMode,
            GameMode.GameModeBluetoothDebug,
            GameMode.GameModeSingle
        };
		/// <summary>
		/// Start uses this to turn a stored character number back into a dropdown position, e.g.
		/// 201 gives index 1; a number not in the list gives -1.
		/// </summary>
		private static int[] s_index2chrno = new int[] {
			1, 201, 202, 203, 204, 205, 206, 207, 208, 209, 210, 3, 4, 5, 6, 304, 404, 504, 270, 271, 272,
		};
		/// <summary>
		/// Stage names used when Toggle_char_lock is on; the stage dropdown index is looked up in
		/// this array.
		/// </summary>
		private static string[] s_index2stage = new string[]
		{
			"s001",
			"s002",
			"s004"
		};

		/// <summary>
		/// Stage names used when the lock toggle is off; ck_PresenLock fills the dropdown in this
		/// order, so option j is entry j.
		/// </summary>
		private static string[] s_index2stage_unlock = new string[]
		{
			"s000",
			"s001",
			"s002",
			"s003",
			"s004",
			"s005",
			"s006",
			"s007",
			"s008",
			"s009",
			"s200",
			"s201",
			"s202",
			"s203",
			"s204",
			"s800",
			"s801"
		};



		/// <summary>
		/// Costume panel; its active state is the open/closed flag that char_val_selecter toggles
		/// on.
		/// </summary>
		public GameObject Obj_char_cos;
		/// <summary>
		/// Variation models, one slot per costume button and indexed like obj_btn; slots are filled
		/// later by asset-load callbacks.
		/// </summary>
		GameObject[] obj_models;
		GameObject[] obj_btn;
		/// <summary>
		/// The base character model placed under Button_cos_00.
		/// </summary>
		GameObject obj_model;
		int now_select_id;
		/// <summary>
		/// Side (1 or 2) that selection handlers update; it is also used to build names such as
		/// "char_1P".
		/// </summary>
		int now_side;

		public GameObject obj_Char_selecter;
		public GameObject obj_Card_selecter;

		/// <summary>
		/// Mirrors Toggle_char_lock; ck_PresenLock and Game_start refresh it, but onClickBluetooth
		/// reads it as last refreshed.
		/// </summary>
		public bool Lock_Char = true;
		int char_1p_id = 204;
		int char_2p_id = 205;
		/// <summary>
		/// Costume ids per side, index 0 for 1P; reset to 0 when that side's selector opens and set
		/// by set_cosID.
		/// </summary>
		int[] cos_id = new int[] { 0, 0 };
		/// <summary>
		/// Start fills these from shift data; Game_start and onClickBluetooth read the item
		/// dropdowns instead.
		/// </summary>
		uint[] item_1p_id = new uint[] { 1 };
		uint[] item_2p_id = new uint[] { 1 };


		// Use this for initialization
		void Start()
		{
			// The portrait cache is filled only when an asset bundle service is registered.
			if (Jalrivia.Shared.Base.ServiceLocator.Has<Jalrivia.Shared.AssetBundleAPI.IAssetBundleService>())
			{

				if (BattleCoreMain.s_chara_data == null)
				{
					BattleCoreMain.s_chara_data = new Dictionary<int, Sprite>();
				}
				// BattleCoreMain.s_chara_data is static, so it is filled only while empty and
				// later openings of the screen reuse it.
				if (BattleCoreMain.s_chara_data.Count == 0)
				{
					var AssetBandleService = Jalrivia.Shared.Base.ServiceLocator.Get<Jalrivia.Shared.AssetBundleAPI.IAssetBundleService>();
					// Loads two bundles, Portraits_small_01 and Portraits_small_02, because of the
					// "D2" format.
					for (var j = 1; j <= 2; j++)
					{
						// The callback runs when loading ends, so the cache can still be empty
						// just after Start; readers check ContainsKey.
						AssetBandleService.GetAssets<Sprite>(
						"common/smallportraits",
						"Portraits_small_" + j.ToString("D2"),
						(AssetBundles.AssetBundleLoadWithSubAssetsOperation operation) =>
						{
							if (operation != null)
							{
								var sprites = operation.GetAssets<Sprite>();
								foreach (var asset in sprites)
								{
									var value = 0;
									// The key is the number in a sprite name's first three
									// characters, e.g. "204..." gives 204; a non-numeric prefix is
									// skipped and a duplicate keeps the first sprite. Substring
									// throws on names shorter than three characters.
									if (int.TryParse(asset.name.Substring(0, 3), out value) && !BattleCoreMain.s_chara_data.ContainsKey(value))
									{
										BattleCoreMain.s_chara_data.Add(value, asset);
									}
								}
							}
						});
					}

				}
			}

			var rootscene = GameObject.Find("RootScene");
			// The UI is restored only when a RootScene object is in the scene.
			if (rootscene != null)
			{
				var rs = rootscene.GetComponent<RootScene>();
				var shiftdata = rs.GetShiftGameModeData();

				{
					// ドロップダウンに表示する順番を変えている都合上、引き継ぐ値は逆変換する
					GameObject.Find("Dropdown_1p").GetComponent<Dropdown>().value = Array.IndexOf(s_index2chrno, shiftdata.chara_p1);
					GameObject.Find("Dropdown_2p").GetComponent<Dropdown>().value = Array.IndexOf(s_index2chrno, shiftdata.chara_p2);

					// The stored stage name is looked up in the list that matches the toggle's
					// current state.
					if (GameObject.Find("Toggle_char_lock").GetComponent<Toggle>().isOn)
					{
						GameObject.Find("Dropdown_stage").GetComponent<Dropdown>().value = Array.IndexOf(s_index2stage, shiftdata.stage);
					}
                    else
                    {
						GameObject.Find("Dropdown_stage").GetComponent<Dropdown>().value = Array.IndexOf(s_index2stage_unlock, shiftdata.stage);
					}

					// Rebuilds the stage options to match the lock toggle and syncs Lock_Char.
					ck_PresenLock();



					// Character ids come straight from shift data because the character pickers
					// keep them in these fields, not in dropdowns.
					char_1p_id = shiftdata.chara_p1;
					char_2p_id = shiftdata.chara_p2;
					item_1p_id = shiftdata.item_p1;
					item_2p_id = shiftdata.item_p2;
					GameObject.Find("Dropdown_mode").GetComponent<Dropdown>().value = Array.IndexOf(s_index2gamemode, shiftdata.gamemode);
					GameObject.Find("Dropdown_deck1p").GetComponent<Dropdown>().value = shiftdata.deck_index_p1;
					GameObject.Find("Dropdown_deck2p").GetComponent<Dropdown>().value = shiftdata.deck_index_p2;

					GameObject.Find("Toggle").GetComponent<Toggle>().isOn = shiftdata.cardguide_enable;
					GameObject.Find("Toggle_DamageDisplay_1p").GetComponent<Toggle>().isOn = shiftdata.damagedisplay_enable_1p;
					GameObject.Find("Toggle_DamageDisplay_2p").GetComponent<Toggle>().isOn = shiftdata.damagedisplay_enable_2p;

					GameObject.Find("Toggle_char_lock").transform.localPosition = shiftdata.pre_loc_pos;
					GameObject.Find("Toggle_CPU").GetComponent<Toggle>().isOn = shiftdata.cpu;
					// Game_start stores -1 when Toggle_Timer is on and 60 when it is off, so -1
					// maps back to the toggle being on.
					if (shiftdata.battle_time == -1)
					{
						GameObject.Find("Toggle_Timer").GetComponent<Toggle>().isOn = true;
					}
					else
					{
						GameObject.Find("Toggle_Timer").GetComponent<Toggle>().isOn = false;
					}

					string revision = "Unknown";
					string env = "Unknown";
					TextAsset InfoSettings = Resources.Load<TextAsset>("ElbeToApplicationInfoService");
					if (InfoSettings != null)
					{
						// Captures the digits after BuildNumber":" and the lowercase letters and
						// digits after appEnvironment":". Singleline lets .+ cross newlines;
						// BuildNumber must come first.
						var r = new Regex("BuildNumber\":\"(?<digit>\\d+).+appEnvironment\":\"(?<env>[0-9a-z]+)", RegexOptions.Singleline);
						var s = @r.Match(InfoSettings.text).Groups["digit"].Value;
						// A build number of "0" keeps "Unknown".
						if ((s != null) && (s != "0"))
						{
							revision = s;
						}
						;
						// Runs the same regex a second time to read the env group.
						env = @r.Match(InfoSettings.text).Groups["env"].Value;
					}
					;

					// Rarity is 1-based and the dropdown index is 0-based, e.g. rarity 3 gives
					// index 2; Get_char_rare adds the 1 back.
					GameObject.Find("Dropdown_star_1P").GetComponent<Dropdown>().value = shiftdata.rarity_p1 - 1;
					GameObject.Find("Dropdown_star_2P").GetComponent<Dropdown>().value = shiftdata.rarity_p2 - 1;

					GameObject.Find("Text_Revision").GetComponent<Text>().text = "Revision: " + revision + " Env: " + env;

					// Start_selected sets now_side, so after these two calls now_side is 2.
					Start_selected(this.char_1p_id, 1);
					Start_selected(this.char_2p_id, 2);

				}
				;
			}
			;


		}

		// Update is called once per frame
		void Update()
		{

		}

		/// <summary>
		/// Starts a single-mode battle with CPU settings from two text fields, or a local
		/// two-player battle when Toggle_CPU is off.
		/// </summary>
		public void onClick()
		{
			int mode = (int)eBattleTestScriptGameModeType.GAMEMODE_SINGLE;

			GameObject cpu_d = GameObject.Find("CPU_DIFFICULTY_Text");
			int d_id = 0;
			if (cpu_d != null)
			{
				Text text = (Text)cpu_d.GetComponent<Text>();

				// On failed parsing TryParse sets d_id to 0, so unreadable text gives difficulty
				// 0; "3" gives 3.
				if (int.TryParse(text.text, out d_id))
				{
				}
			}

			GameObject cpu_t = GameObject.Find("CPU_Type_Text");
			int t_id = 0;
			if (cpu_t != null)
			{
				Text text = (Text)cpu_t.GetComponent<Text>();

				if (int.TryParse(text.text, out t_id))
				{
				}
			}

			GameObject cpu_toggle = GameObject.Find("Toggle_CPU");
			// When Toggle_CPU is missing, mode stays single and the parsed ids are kept.
			if (cpu_toggle != null && cpu_toggle.GetComponent<Toggle>().isOn == false)
			{
				d_id = -1;
				t_id = -1;
				mode = (int)eBattleTestScriptGameModeType.GAMEMODE_LOCAL_2P;
			}
			Game_start(mode, d_id, t_id);
		}

		/// <summary>
		/// Copies the current choices into static fields of BattleTestBuletoothUIManager, which
		/// onClick_BluetoothBattle reads back, then shows the Bluetooth menu.
		/// </summary>
		public void onClickBluetooth()
		{
			// The stage index maps into the locked or unlocked list, as in Game_start.
			if (Lock_Char)
            {
				BattleTestBuletoothUIManager.stageData = s_index2stage[GameObject.Find("Dropdown_stage").GetComponent<Dropdown>().value];
			}
			else
			{
				BattleTestBuletoothUIManager.stageData = s_index2stage_unlock[GameObject.Find("Dropdown_stage").GetComponent<Dropdown>().value];
			}
			BattleTestBuletoothUIManager.charId_1 = this.char_1p_id;
			BattleTestBuletoothUIManager.charaId_2 = this.char_2p_id;

			BattleTestBuletoothUIManager.chara_rarity_1 = Get_char_rare(1);
			BattleTestBuletoothUIManager.chara_rarity_2 = Get_char_rare(2);

			// The item id is the dropdown index itself.
			BattleTestBuletoothUIManager.item_p1 = new uint[] { (uint)GameObject.Find("Dropdown_item_1P").GetComponent<Dropdown>().value };
			BattleTestBuletoothUIManager.item_p2 = new uint[] { (uint)GameObject.Find("Dropdown_item_2P").GetComponent<Dropdown>().value };

			BattleTestBuletoothUIManager.var_p1 = cos_id[0];
			BattleTestBuletoothUIManager.var_p2 = cos_id[1];

			// ブルートゥース Handheld メニュー表示
			if (bluetoothMenuIns == null)
			{
				GameObject obj = GameObject.Instantiate(bluetoothMenuPrefab);
				// Parents the menu under this object's grandparent; false keeps the prefab's local
				// transform values.
				obj.transform.SetParent(base.transform.parent.parent, false);
				bluetoothMenuIns = obj;
			}
			else
			{
				bluetoothMenuIns.SetActive(true);
			}
		}

		/// <summary>
		/// Mode index 1 maps to GameModeBluetoothDebug; Game_start still replaces the CPU ids with
		/// -1 when Toggle_CPU is off.
		/// </summary>
		public void onClick_server()
		{
			// ブルートゥース　サーバ
			int cpu_mode = 0;
			int cpu_acsion = 0;
			Game_start((int)eBattleTestScriptGameModeType.GAMEMODE_BLUETOOTH, cpu_mode, cpu_acsion);
		}

		/// <summary>
		/// Uses the single-mode index with CPU ids 0.
		/// </summary>
		public void onClick_Client()
		{
			// ブルートゥース　クライアント
			int cpu_mode = 0;
			int cpu_acsion = 0;
			Game_start((int)eBattleTestScriptGameModeType.GAMEMODE_SINGLE, cpu_mode, cpu_acsion);
		}
		
		/// <summary>
		/// Builds shift data from the values parked by onClickBluetooth, with fixed settings: deck
		/// 0, no card guide or damage display, and a 60-second battle. It binds a BattleContext and
		/// shifts RootScene. Nothing happens without a RootScene object.
		/// </summary>
		public void onClick_BluetoothBattle()
		{
			// ブルートゥース　バトル実行

			GameObject obj_root = GameObject.Find("RootScene");
			if(obj_root)
            {
				RootScene.ShiftGameModeData data = new RootScene.ShiftGameModeData();

				data.chara_p1 = BattleTestBuletoothUIManager.charId_1;
				data.chara_p2 = BattleTestBuletoothUIManager.charaId_2;

				// Copied back into the fields so Get_char_attr and GenerateFighterInfo below use
				// the Bluetooth choices.
				this.char_1p_id = BattleTestBuletoothUIManager.charId_1;
				this.char_2p_id = BattleTestBuletoothUIManager.charaId_2;

				data.cpu_management_group_id = 0;
				data.cpu_action_set_id = 0;

				data.stage = BattleTestBuletoothUIManager.stageData;
				data.deck_index_p1 = 0;
				data.deck_index_p2 = 0;
				data.gamemode = GameMode.GameModeBluetoothDebug;
				data.cardguide_enable = false;
				data.var_p1 = BattleTestBuletoothUIManager.var_p1;
				data.var_p2 = BattleTestBuletoothUIManager.var_p2;	
				data.damagedisplay_enable_1p = false;
				data.damagedisplay_enable_2p = false;
				
				data.attr_p1 = Get_char_attr(char_1p_id);
				data.attr_p2 = Get_char_attr(char_2p_id);
				data.rarity_p1 = BattleTestBuletoothUIManager.chara_rarity_1;
				data.rarity_p2 = BattleTestBuletoothUIManager.chara_rarity_2;
				data.battle_time = 60;
				data.item_p1 = BattleTestBuletoothUIManager.item_p1;
				data.item_p2 = BattleTestBuletoothUIManager.item_p2;
				
				BattleContext bc = new BattleContext();


				float diffMaxVal = GameDataStore.Instance.ConstantsFloatMap["MAX_IN_GAME_AI_DIFFICULTY_LEVEL"].Value;
				int startingHealth = 400;
				// 1P starting health is 400 per rarity step, e.g. rarity 3 gives 1200; values
				// outside 1–4 keep 400. 2P always gets 400.
				switch (data.rarity_p1)
				{
					case 1:
						startingHealth = 400;
						break;
					case 2:
						startingHealth = 800;
						break;
					case 3:
						startingHealth = 1200;
						break;
					case 4:
						startingHealth = 1600;
						break;
				}
				Debug.Log("SSSSSSSSSS_"+data.rarity_p1);

				FighterInfo firstFighter = GenerateFighterInfo(char_1p_id, startingHealth, data.rarity_p1, data.var_p1, "Player 1");
				FighterInfo secondFighter = GenerateFighterInfo(char_2p_id, 400, data.rarity_p2, data.var_p2, "Player 2");

				// Two fighter contexts, each linked to the other as its opponent.
				bc.Fighters.Add(new FighterContext { Fighter = firstFighter });
				bc.Fighters.Add(new FighterContext { Fighter = secondFighter });
				bc.Fighters[0].Opponent = bc.Fighters[1];
				bc.Fighters[1].Opponent = bc.Fighters[0];
				// Marked with an Invalid origin and not published to the backend.
				bc.Origin = (int)BattleOrigination.Invalid;
				bc.StageName = data.stage;
				bc.BattleDuration = data.battle_time;
				bc.PublishResultsToBackend = false;

				// Unlike GenerateBattleContext, this path sets no OutGameDifficultyNormalized on
				// the second fighter.
				BindingService.Instance.Context = bc;
				for (int i = 0; i < bc.Fighters.Count; i++)
				{
					// FighterIndex equals the list position, and each deck is built from the
					// fighter definition's InGameId.
					bc.Fighters[i].FighterIndex = i;
					bc.Fighters[i].Deck = BuildDeck(bc.Fighters[i].Fighter.FighterDefinition.InGameId);
					bc.Fighters[i].Initialize();
				}

				// Removing the menu and clearing the static makes the next onClickBluetooth
				// instantiate it again.
				if (bluetoothMenuIns != null)
				{
					GameObject.Destroy(bluetoothMenuIns);
					bluetoothMenuIns = null;
				}

				obj_root.GetComponent<RootScene>().ShiftToGameMode(data);

				// gamemode was set to GameModeBluetoothDebug above, so this branch always runs
				// here; the empty object is reachable only by its name.
				if (data.gamemode == GameMode.GameModeBluetoothDebug) {
					GameObject obj = new GameObject();
					obj.name = "Online";
				}
			}

		}


		/// <summary>
		/// _mode indexes s_index2gamemode (0 expert, 1 Bluetooth, 2 single); any other value throws
		/// IndexOutOfRangeException. The battle is built and the mode shifted only when RootScene
		/// exists.
		/// </summary>
		void Game_start(int _mode, int _cpu_management_group_id = 0, int _cpu_action_set_id = 0)
		{
			// ロケーションデータを渡している為、独自でシーン作成する際エラーが出ますが無視して下さい＊

			GameObject obj_root = GameObject.Find("RootScene");
			RootScene.ShiftGameModeData data = new RootScene.ShiftGameModeData();
			if (obj_root)
			{
				data.chara_p1 = char_1p_id;
				data.chara_p2 = char_2p_id;
				// The item id is the dropdown index itself.
				data.item_p1 = new uint[] { (uint)GameObject.Find("Dropdown_item_1P").GetComponent<Dropdown>().value };
				data.item_p2 = new uint[] { (uint)GameObject.Find("Dropdown_item_2P").GetComponent<Dropdown>().value };

				data.cpu_management_group_id = _cpu_management_group_id;
				data.cpu_action_set_id = _cpu_action_set_id;

				// Re-read before indexing so the stage index uses the right list: with the lock
				// on, index 1 is "s002"; with it off, index 1 is "s001".
				Lock_Char = GameObject.Find("Toggle_char_lock").GetComponent<Toggle>().isOn;
				if (Lock_Char)
				{
					data.stage = s_index2stage[GameObject.Find("Dropdown_stage").GetComponent<Dropdown>().value];
				}
				else
				{
					data.stage = s_index2stage_unlock[GameObject.Find("Dropdown_stage").GetComponent<Dropdown>().value];
				}
				data.stage_buff_index = 0;
				data.gamemode = s_index2gamemode[_mode];
				data.deck_index_p1 = GameObject.Find("Dropdown_deck1p").GetComponent<Dropdown>().value;
				data.deck_index_p2 = GameObject.Find("Dropdown_deck2p").GetComponent<Dropdown>().value;
				data.cardguide_enable = GameObject.Find("Toggle").GetComponent<Toggle>().isOn;
				data.var_p1 = cos_id[0];
				data.var_p2 = cos_id[1];

                data.damagedisplay_enable_1p = GameObject.Find("Toggle_DamageDisplay_1p").GetComponent<Toggle>().isOn;
				data.damagedisplay_enable_2p = GameObject.Find("Toggle_DamageDisplay_2p").GetComponent<Toggle>().isOn;

				data.attr_p1 = Get_char_attr(char_1p_id);
				data.attr_p2 = Get_char_attr(char_2p_id);
				// Rarity is the star dropdown index plus 1.
				data.rarity_p1 = Get_char_rare(1);
				data.rarity_p2 = Get_char_rare(2);

				// Saved so Start can restore the toggle's position after pre_lock_down moved it.
				data.pre_loc_pos = GameObject.Find("Toggle_char_lock").transform.localPosition;

				bool cpuIsOn = GameObject.Find("Toggle_CPU").GetComponent<Toggle>().isOn;
				data.cpu = cpuIsOn;
				// With the CPU off, both CPU ids become -1 whatever the caller passed.
				if (!data.cpu)
				{
					data.cpu_management_group_id = -1;
					data.cpu_action_set_id = -1;
				}

				if (GameObject.Find("Toggle_Timer").GetComponent<Toggle>().isOn)
				{
					data.battle_time = -1;
				}
				else
				{
					data.battle_time = 60;
				}

				// Debug Lock
				data.presen_lock = GameObject.Find("Toggle_char_lock").GetComponent<Toggle>().isOn;

				// 400 stays only when the text object is missing; if it exists, TryParse
				// overwrites the value, with 0 when the text isn't a number.
				int playerHealth = 400;
				int npcHealth = 400;
				var _p1hp_obj = GameObject.Find("HP_1P_TEXT");
				if (_p1hp_obj != null)
				{
					Text text = (Text)_p1hp_obj.GetComponent<Text>();

					if (int.TryParse(text.text, out playerHealth))
					{
					}
				}

				var _p2hp_obj = GameObject.Find("HP_2P_TEXT");
				if (_p2hp_obj != null)
				{
					Text text = (Text)_p2hp_obj.GetComponent<Text>();

					if (int.TryParse(text.text, out npcHealth))
					{
					}
				}

				// Health, rarity and costume come from the UI; the names are fixed labels.
				FighterInfo playerOne = GenerateFighterInfo(char_1p_id, playerHealth, Get_char_rare(1), cos_id[0], "Player 1");
				FighterInfo playerTwo = GenerateFighterInfo(char_2p_id, npcHealth, Get_char_rare(2), cos_id[1], "Player 2");

				// Create battle
				GenerateBattleContext(data, cpuIsOn, _cpu_management_group_id, playerOne, playerTwo);

				// For Bluetooth mode the Online object is created before the mode shift.
				if (data.gamemode == GameMode.GameModeBluetoothDebug)
				{
					GameObject obj = new GameObject();
					obj.name = "Online";
				}

				// The shift runs after GenerateBattleContext has bound the context.
				obj_root.GetComponent<RootScene>().ShiftToGameMode(data);

			}
		}

		/// <summary>
		/// Builds and binds the two-fighter context. Only the second fighter gets a normalized CPU
		/// difficulty: group id divided by the MAX_IN_GAME_AI_DIFFICULTY_LEVEL constant (group 3
		/// with max 10 gives 0.3), or -1 when the CPU is off. The int is divided by a float, so the
		/// result is not truncated.
		/// </summary>
		public static void GenerateBattleContext(RootScene.ShiftGameModeData data, bool cpuIsOn, int _cpu_management_group_id, FighterInfo firstFighter, FighterInfo secondFighter)
		{
			BattleContext bc = new BattleContext();
			float diffMaxVal = GameDataStore.Instance.ConstantsFloatMap["MAX_IN_GAME_AI_DIFFICULTY_LEVEL"].Value;

			bc.Fighters.Add(new FighterContext { Fighter = firstFighter });
			bc.Fighters.Add(new FighterContext { Fighter = secondFighter, OutGameDifficultyNormalized = cpuIsOn ? _cpu_management_group_id / diffMaxVal : -1 });
			bc.Fighters[0].Opponent = bc.Fighters[1];
			bc.Fighters[1].Opponent = bc.Fighters[0];
			bc.Origin = (int)BattleOrigination.Invalid;
			bc.StageName = data.stage;
			bc.BattleDuration = data.battle_time;
			bc.PublishResultsToBackend = false;

			BindingService.Instance.Context = bc;
			// Each fighter gets its list index and a deck built from its InGameId, then is
			// initialized.
			for (int i = 0; i < bc.Fighters.Count; i++)
			{
				bc.Fighters[i].FighterIndex = i;
				bc.Fighters[i].Deck = BattleCoreMain.BuildDeck(bc.Fighters[i].Fighter.FighterDefinition.InGameId);
				bc.Fighters[i].Initialize();
			}
		}

		/// <summary>
		/// Thin wrapper so instance code can call BattleCoreMain without a prefix.
		/// </summary>
		FighterInfo GenerateFighterInfo(int fighterId, int startingHealth, int rarity, int costumeId, string name)
		{
			return BattleCoreMain.GenerateFighterInfo(fighterId, startingHealth, rarity, costumeId, name);
		}

		Jalrivia.GameSystem.DeckInfo BuildDeck(int inGameId)
		{
			return BattleCoreMain.BuildDeck(inGameId);
		}


		public void onClick_go_outgame()
		{
			// Loads DebugLauncher by name, replacing the open scenes.
			SceneManager.LoadScene("DebugLauncher");
		}

		public void onClick_go_testplayscene()
		{
			GameObject obj_root = GameObject.Find("RootScene");
			obj_root.GetComponent<RootScene>().ShiftToTestPlayScene();	// キャラ全ボイスとアニメーションを順番に再生するテストシーン
		}

		/// <summary>
		/// Assigns the id to now_side's player and copies the sprite from the button named with the
		/// zero-padded id, e.g. 7 gives "Button_007". Each child of char_xP is expected to carry a
		/// Text.
		/// </summary>
		public void onClick_selected(int _id)
		{
			if (now_side == 1)
			{
				char_1p_id = _id;
			}
			else
			{
				char_2p_id = _id;
			}
			GameObject.Find("char_" + now_side + "P").GetComponent<Image>().sprite = GameObject.Find("Button_" + _id.ToString("D3")).GetComponent<Image>().sprite;
			foreach (Transform child in GameObject.Find("char_" + now_side + "P").transform)
			{
				child.GetComponent<Text>().text = string.Empty + _id.ToString("D3");
			}

			load_debug_images(_id, now_side);
		}
		/// <summary>
		/// Same as the overload above, but the id comes from InputCharID; text that isn't a number
		/// returns with nothing changed.
		/// </summary>
		public void onClick_selected()
		{
			int _id = 0;
			if (!int.TryParse(GameObject.Find("InputCharID").GetComponent<Text>().text, out _id))
			{
				return;
			}

			if (now_side == 1)
			{
				char_1p_id = _id;
			}
			else
			{
				char_2p_id = _id;
			}

			// An id without a matching button clears the portrait instead of copying one.
			if (GameObject.Find("Button_" + _id.ToString("D3")) != null)
			{
				GameObject.Find("char_" + now_side + "P").GetComponent<Image>().sprite = GameObject.Find("Button_" + _id.ToString("D3")).GetComponent<Image>().sprite;
			}
			else
			{
				GameObject.Find("char_" + now_side + "P").GetComponent<Image>().sprite = null;
			}


			foreach (Transform child in GameObject.Find("char_" + now_side + "P").transform)
			{
				child.GetComponent<Text>().text = string.Empty + _id.ToString("D3");
			}

			load_debug_images(_id, now_side);
		}

		/// <summary>
		/// Also sets now_side as a side effect. The portrait and label are updated only when both
		/// objects exist, but debug images load either way.
		/// </summary>
		public void Start_selected(int _id, int _side)
		{
			now_side = _side;

			if (GameObject.Find("char_" + now_side + "P") != null && GameObject.Find("Button_" + _id.ToString("D3")) != null)
			{
				GameObject.Find("char_" + now_side + "P").GetComponent<Image>().sprite = GameObject.Find("Button_" + _id.ToString("D3")).GetComponent<Image>().sprite;
				foreach (Transform child in GameObject.Find("char_" + now_side + "P").transform)
				{
					child.GetComponent<Text>().text = string.Empty + _id.ToString("D3");
				}
			}

			load_debug_images(_id, _side);
		}

		public void onClick_deck()
		{
			// The deck selector is always set up with the 1P character.
			var go = GameObject.Instantiate(obj_Card_selecter);
			go.transform.SetParent(this.gameObject.transform.parent.parent, false);

			go.GetComponent<DebugDeckSelector>().Setup(char_1p_id);
		}

		public void onClick_deck_close()
		{

		}

		public void onClick_1p_select_open()
		{
			now_side = 1;
			// Resets this side's costume to the default before a new character is picked.
			cos_id[0] = 0;
			this.onClick_select_open();
		}

		public void onClick_2p_select_open()
		{
			now_side = 2;
			cos_id[1] = 0;
			this.onClick_select_open();
		}

		void onClick_select_open()
		{
			// The selector sits under this object's grandparent, like the Bluetooth menu.
			var go = GameObject.Instantiate(obj_Char_selecter);
			go.transform.SetParent(this.gameObject.transform.parent.parent, false);

			var selector = go.GetComponent<DebugCharSelector>();
			selector.Setup();
			// now_side is read when the callback runs, not when the selector opened, so a side
			// change in between sends the pick to the other side.
			selector.OnClick = (id) =>
			{
				if (now_side == 1)
				{
					char_1p_id = id;
				}
				else
				{
					char_2p_id = id;
				}

				Sprite spr = null;
				// The portrait comes from the Start cache; if that id isn't loaded, the image is
				// cleared to null.
				if (BattleCoreMain.s_chara_data.ContainsKey(id))
				{
					spr = BattleCoreMain.s_chara_data[id];
				}

				GameObject.Find("char_" + now_side + "P").GetComponent<Image>().sprite = spr;
				// GetComponentInChildren updates only the first Text found.
				GameObject.Find("char_" + now_side + "P").GetComponentInChildren<Text>().text = id.ToString("D3");

				load_debug_images(id, now_side);
			};
		}
		/// <summary>
		/// Hides the costume panel without destroying its buttons or models.
		/// </summary>
		public void char_val_selected()
		{
			Debug.Log("" + transform.name);
			Obj_char_cos.SetActive(false);
		}
		/// <summary>
		/// Fixes the side and character, then toggles the costume panel.
		/// </summary>
		public void char_val_selecter_1p()
		{
			now_side = 1;
			now_select_id = char_1p_id;
			char_val_selecter();

		}
		public void char_val_selecter_2p()
		{
			now_side = 2;
			now_select_id = char_2p_id;
			char_val_selecter();

		}
		/// <summary>
		/// Tears down one costume session: the base model, the cloned buttons and every variation
		/// model, then hides the panel.
		/// </summary>
		void close_char_val_selecter()
		{
			Destroy(obj_model);
			foreach (GameObject go in obj_btn)
			{
				Destroy(go);
			}

			if (obj_models != null)
			{
				for (int j = 0; j < obj_models.Length; j++)
				{
					Destroy(obj_models[j]);
					obj_models[j] = null;
				}
			}
			Obj_char_cos.SetActive(false);
		}
		void char_val_selecter()
		{
			// A second call while the panel is open closes it and returns.
			if (!Obj_char_cos.activeSelf)
			{
				Obj_char_cos.SetActive(true);
			}
			else
			{
				close_char_val_selecter();
				return;
			}

			GameObject obj_ModelList = GameObject.Find("ModelList");
			// Variation prefab file names for the zero-padded character id, e.g. "204".
			List<string> variationFile = obj_ModelList.GetComponent<ModelListup>().GetVariationFileName(now_select_id.ToString("D3"));
			int btn_count = variationFile.Count;
			GameObject obj_cos = GameObject.Find("Content_ver_select");
			GameObject btn_00 = GameObject.Find("Button_cos_00");
			// Tags the base button with the side, so a press on it reports which player it belongs
			// to.
			btn_00.GetComponent<BattleTestScript_btn>().player = now_side;

			//親ボタンのオブジェクト作成
			foreach (Transform child in btn_00.transform)
			{
				if (child.GetComponent<Text>() != null) child.GetComponent<Text>().text = "Char_" + now_select_id.ToString("D3");
			}

			// Lays the clones out in three columns: x = 336 + (j % 3) * 226 and y = -267 - (j / 3)
			// * 255, e.g. j = 4 gives (562, -522). Names start at 01.
			obj_btn = new GameObject[btn_count];
			for (int j = 0; j < btn_count; j++)
			{

				//コスチュームボタン作成
				obj_btn[j] = Instantiate(btn_00, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
				// Setting transform.parent keeps world placement, so scale and local position are
				// reset right after.
				obj_btn[j].transform.parent = obj_cos.transform;
				obj_btn[j].transform.localScale = new Vector3(1f, 1f, 1f);
				obj_btn[j].transform.localPosition = new Vector3(336 + j % 3 * 226, -267 + j / 3 * -255, 0f);
				obj_btn[j].name = "Button_cos_" + (j + 1).ToString("D2");
			}

			// Instantiate appends "(Clone)", so the base model loads only when none is present;
			// only then are old variation models destroyed and obj_models reallocated.
			if (GameObject.Find("Char_" + now_select_id.ToString("D3") + "(Clone)") == null)
			{


				Jalrivia.Shared.AssetBundleAPI.AssetBundleService.Instance.GetAsset<GameObject>("bnsi/character/chr" + now_select_id.ToString("D3"), "Char_" + now_select_id.ToString("D3"),
					arg =>
					{
						if (arg != null)
						{
							obj_model = Instantiate(arg.GetAsset<GameObject>(), new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
							obj_model.transform.parent = btn_00.transform;
							obj_model.transform.localPosition = new Vector3(0f, 42f, 0f);
							// Quaternion (0, 1, 0, 0) is a 180° turn about Y.
							obj_model.transform.localRotation = new Quaternion(0f, 1, 0f, 0f);
							obj_model.transform.localScale = new Vector3(100f, 100f, 100f);
						}
					});

				if (obj_models != null)
				{
					foreach (var m in obj_models)
					{
						Destroy(m);
					}
				}

				obj_models = new GameObject[btn_count];
			}

			for (int j = 0; j < btn_count; j++)
			{
				// Strips ".prefab" to get the asset name used for loading and labels.
				variationFile[j] = variationFile[j].Replace(".prefab", string.Empty);

				foreach (Transform child in obj_btn[j].transform)
				{
					if (child.GetComponent<Text>() != null)
					{
						child.GetComponent<Text>().text = variationFile[j];
					}
				}

				//バージョン番号に分離
				string strChagedVer = variationFile[j].Substring(9, 2);
				Debug.Log("ver_no=" + strChagedVer);
				Debug.Log("filename_array= " + variationFile[j]);

				//親ボタンのコンポネントにバージョン番号と番兵をセット
				BattleTestScript_btn script_btn = obj_btn[j].GetComponent<BattleTestScript_btn>();
				if (script_btn != null)
				{
					int str_num;
					bool b_chk = int.TryParse(strChagedVer, out str_num);
					// A version that isn't a number falls back to 0.
					if (b_chk)
					{
						script_btn.ver = int.Parse(strChagedVer);
					}
					else
					{
						script_btn.ver = 0;
					}
					script_btn.player = now_side;
				}

				Debug.Log("prefab load =Common/Char/" + variationFile[j]);

				if (GameObject.Find(variationFile[j] + "(Clone)") == null)
				{
					// The for-loop variable is shared by all lambdas, so each callback needs its
					// own copy to write its own slot.
					var _index = j;

					Jalrivia.Shared.AssetBundleAPI.AssetBundleService.Instance.GetAsset<GameObject>("bnsi/character/chr" + now_select_id.ToString("D3"), variationFile[j],
					arg =>
					{
						if (arg != null)
						{
							var var_model = arg.GetAsset<GameObject>();
							obj_models[_index] = Instantiate(var_model, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
							obj_models[_index].transform.parent = obj_btn[_index].transform;
							obj_models[_index].transform.localPosition = new Vector3(0f, 42f, 0f);
							obj_models[_index].transform.localRotation = new Quaternion(0f, 1, 0f, 0f);
							obj_models[_index].transform.localScale = new Vector3(100f, 100f, 100f);
						}
					});
				}
			}
		}

		public void char_selecter_cancel()
		{
		}

		/// <summary>
		/// _player 1 or 2 maps to cos_id index 0 or 1; any other value throws. The rest repeats the
		/// close_char_val_selecter teardown.
		/// </summary>
		public void set_cosID(int _player, int _id)
		{
			cos_id[_player - 1] = _id;

			Debug.Log(_player + @"P set id " + _id.ToString());
			//3Dオブジェクトを削除
			Destroy(obj_model);
			//ボタンオブジェクトを削除
			foreach (GameObject obj_Go in obj_btn)
			{
				Destroy(obj_Go);
			}

			for(int j = 0; j < obj_models.Length; j++)
			{
				Destroy(obj_models[j]);
				obj_models[j] = null;
			}

			Obj_char_cos.SetActive(false);

		}


		public void ck_PresenLock()
		{
			// Lock_Char follows the toggle so later stage lookups choose the matching array.
			Lock_Char = GameObject.Find("Toggle_char_lock").GetComponent<Toggle>().isOn;

			// Locked: two options with index 0 selected ("s001"). Unlocked: all 17 unlock names
			// with index 1 selected, which is also "s001".
			if (Lock_Char)
			{
				GameObject.Find("Dropdown_stage").GetComponent<Dropdown>().options.Clear();

				GameObject.Find("Dropdown_stage").GetComponent<Dropdown>().options.Add(new Dropdown.OptionData { text = "s001" });

				GameObject.Find("Dropdown_stage").GetComponent<Dropdown>().options.Add(new Dropdown.OptionData { text = "s002" });

				GameObject.Find("Dropdown_stage").GetComponent<Dropdown>().value = 0;
			}
			else
			{
				//ドロップダウンをクリア
				GameObject.Find("Dropdown_stage").GetComponent<Dropdown>().options.Clear();

				//ドロップダウンに表示する文字列
				for (int j = 0; s_index2stage_unlock.Length > j; j++)
				{
					GameObject.Find("Dropdown_stage").GetComponent<Dropdown>().options.Add(new Dropdown.OptionData { text = s_index2stage_unlock[j] });
				}
				GameObject.Find("Dropdown_stage").GetComponent<Dropdown>().value = 1;
			}

			// ドロップダウンのUIを一度閉じさせ、テキストを更新させる
			GameObject.Find("Dropdown_stage").GetComponent<Dropdown>().RefreshShownValue();


		}

		/// <summary>
		/// デバッグ用カード表示に使うキャラクターの必殺技画像をロード
		/// </summary>
		private void load_debug_images(int chara_id, int side)
		{
			// Loads only when the asset bundle service exists and is initialized.
			if (Jalrivia.Shared.AssetBundleAPI.AssetBundleService.Instance != null && Jalrivia.Shared.AssetBundleAPI.AssetBundleService.Instance.IsInitialized())
			{
				if (BattleCoreMain.s_card_data == null)
				{
					BattleCoreMain.s_card_data = new Dictionary<string, Sprite>();
				}

				//必殺技表示用

				Jalrivia.Shared.AssetBundleAPI.AssetBundleService.Instance.GetAssets<Sprite>(
					string.Format("common/waza/{0}", chara_id),
					string.Format("{0}_a", chara_id),
					operation =>
					{
						if (operation != null)
						{
							var arr = operation.GetAssets<Sprite>();

							if (arr != null)
							{
								Debug.Log("Chara " + chara_id + " DebugCards " + arr.Length);
								foreach(var card in arr)
								{
									// Keyed by sprite name, first one wins; the static cache
									// collects every character loaded and is never cleared here.
									if(!BattleCoreMain.s_card_data.ContainsKey(card.name))
									{
										BattleCoreMain.s_card_data.Add(card.name, card);
                                    }
                                }
								
							}
						}
					});
			}
		}

		/// <summary>
		/// デバック用UIの位置調整
		/// </summary>
		public void pre_lock_down()
		{
			// Each call moves the toggle 5 units down; Game_start saves the position and Start
			// restores it.
			GameObject obj = GameObject.Find("Toggle_char_lock");
			if (obj != null)
			{
				obj.transform.localPosition = obj.transform.localPosition + new Vector3(0f, -5f, 0f);
			}
		}

		/// <summary>
		/// Returns the star dropdown index plus 1, e.g. index 2 gives 3; returns 1 when the
		/// dropdown is missing.
		/// </summary>
		int Get_char_rare(int player_side)
		{
			GameObject obj_Rare = GameObject.Find("Dropdown_star_" + player_side + "P");
			if (obj_Rare != null)
			{
				return obj_Rare.GetComponent<Dropdown>().value + 1;
			}
			else
			{
				return 1;
			}
		}

		/// <summary>
		/// Only ids 203, 204, 205 and 209 have their own attribute; e.g. 205 gives Energy, and
		/// every other id gives Support.
		/// </summary>
		public ZalviDor.BattleCore.Constants.PlayerCharacterAttribute Get_char_attr(int char_id)
		{
			ZalviDor.BattleCore.Constants.PlayerCharacterAttribute char_attr = ZalviDor.BattleCore.Constants.PlayerCharacterAttribute.Support;
			switch (char_id)
			{
				case 203:
					char_attr = ZalviDor.BattleCore.Constants.PlayerCharacterAttribute.Physical;
					break;
				case 204:
					char_attr = ZalviDor.BattleCore.Constants.PlayerCharacterAttribute.Power;
					break;
				case 205:
					char_attr = ZalviDor.BattleCore.Constants.PlayerCharacterAttribute.Energy;
					break;
				case 209:
					char_attr = ZalviDor.BattleCore.Constants.PlayerCharacterAttribute.Orb;
					break;
				default:
					char_attr = ZalviDor.BattleCore.Constants.PlayerCharacterAttribute.Support;
					break;
			}
			return char_attr;
		}

		/// <summary>
		/// The presence of the Bluetooth_Debug key is the on/off state. The first call sets it and
		/// creates the panel from Resources; the next call destroys BluetoothDebugCanvas.Instance's
		/// object and deletes the key.
		/// </summary>
		public void UnlockBluetooth()
		{
			if(!PlayerPrefs.HasKey("Bluetooth_Debug"))
			{
				PlayerPrefs.SetInt("Bluetooth_Debug", 1);

				GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UIPanels/Bluetooth_Debug"));
			}
			else
			{
				GameObject.Destroy(BluetoothDebugCanvas.Instance.gameObject);
				PlayerPrefs.DeleteKey("Bluetooth_Debug");
			}

			// Writes the changed key to disk straight away.
			PlayerPrefs.Save();
		}
	}
}
