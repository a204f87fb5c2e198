/*
 * Runs a small state machine for a battle test front end: each Update calls whatever delegate is
 * in m_update_func. LoadScene starts an additive async load and waits in state_load_wait. When the
 * load is done, load_complete runs the optional completion callback and switches to the queued
 * next state. ShiftToGameMode queues LoadGameMode, which shows a loading panel and starts the
 * fight scene load. That load's callback sets up the battle core and enters state_battle, and a
 * battle end request then returns to state_init. m_current_data carries the battle parameters
 * through these steps and is seeded in Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.UI;


using ZalviDor.Common;
using ZalviDor.BattleCore;

namespace ZalviDor.ElbeTo
{
	/// <summary>
	/// 画面制御クラス
	/// </summary>
	public class RootScene : MonoBehaviour {
		/// <summary>
		/// Start replaces 0 here with its default id 204.
		/// </summary>
		public int Start_1P_ID;
		public int Start_2P_ID;
		/// <summary>
		/// Turned on by state_init and toggled by camera_switch; it may be left null.
		/// </summary>
		public GameObject came;

 		public bool syanai_test;

        
		#region Define
		/// <summary>
		/// State遷移用デリゲートの型
		/// </summary>
		private delegate void UpdateFuncType();


		//シーンロード終わったときのコールバックの型
		private delegate void OnLoadSceneCompleted();

		/// <summary>
		/// ゲームモードシフトに必要なパラメータを取得
		/// </summary>
		public ShiftGameModeData GetShiftGameModeData()
		{
			return m_current_data;
		}

		/// <summary>
		/// A struct, so ShiftToGameMode stores a copy. The item arrays, though, are still the same
		/// array objects the caller holds.
		/// </summary>
		public struct ShiftGameModeData
		{
			public int cpu_management_group_id;
			public int cpu_action_set_id;

			public int chara_p1;
			public int var_p1;
			public uint[] item_p1;
			public ZalviDor.BattleCore.Constants.PlayerCharacterAttribute attr_p1; 
			public int deck_index_p1;
			public int rarity_p1;
			public bool damagedisplay_enable_1p;

			public int chara_p2;
			public int var_p2;
			public uint[] item_p2;
			public ZalviDor.BattleCore.Constants.PlayerCharacterAttribute attr_p2; 
			public int deck_index_p2;
			public int rarity_p2;
			public bool damagedisplay_enable_2p;

			public string stage;
			public int stage_buff_index;

			public ZalviDor.BattleCore.GameMode gamemode;

			public bool cardguide_enable;
			public Vector3 pre_loc_pos;
			public bool cpu;
			public int battle_time;
			public bool presen_lock;
		};
		#endregion
	
		#region Member


		int[] rare_life_hp = { 500, 500, 500, 500};




		//現在のStateの処理
		private UpdateFuncType m_update_func;
		//次のState
		private UpdateFuncType m_next_func;
		//シーンロード完了コールバック
		private OnLoadSceneCompleted m_loadend_func;
		//ウィンドウ解像度
		private int m_monitor_width;
		private int m_monitor_height;
		//バトル終了リクエストフラグ
		private bool m_is_battle_end_request;
		//現在のシーン
		private string m_current_scene;
		//シーンロードのジョブ
		private AsyncOperation m_scene_job;

		//ゲームモードシフトパラメータ
		private ShiftGameModeData m_current_data;
		#endregion

		#region Public
		/// <summary>
		/// ゲームモードの遷移リクエスト
		/// </summary>
		public void ShiftToGameMode(ShiftGameModeData data)
		{
			// Replaces the current state with a one-shot lambda. LoadGameMode clears m_update_func
			// first, so the load runs only on the next Update.
			m_current_data = data;
			m_update_func = () => {
				LoadGameMode(data);
			};
		}

		/// <summary>
		/// バトル終了リクエスト
		/// </summary>
		public void RequestBattleEnd()
		{
			// Read only by state_battle, which clears it after acting on it.
			m_is_battle_end_request = true;
		}

		public void ShiftToBluetoothMenu()
		{
			state_transition_bluetooth();
		}

		public void ShiftToTestPlayScene()
		{
			state_transition_testplayscene();
		}

		public void ShiftToHome()
		{
			state_transition_home();
		}

		public void ShiftToRematch()
		{
			// Only re-shows the Bluetooth controller's parent object; it does not change the state
			// machine.
			Jalrivia.GameSystem.UI.BluetoothController.Instance.gameObject.transform.parent.gameObject.SetActive( true );
		}
		#endregion


		#region unity event
		/// <summary>
		/// 初期化処理
		/// </summary>
		void Start()
		{
			// Recorded before SetResolution, so getMonitorSize reports the size the screen had at
			// startup.
			m_monitor_width		= Screen.width;
			m_monitor_height	= Screen.height;
			m_is_battle_end_request = false;


			// 解像度固定化
			float screen_scale = 1280;
			// The width becomes 1280 and the height keeps the aspect ratio, rounded. For example,
			// 1920x1080 gives an aspect of 1.777… and a height of 1280 / 1.777… + 0.5 = 720.5,
			// which truncates to 720.
			float pre_screen_asp = (float)Screen.width / (float)Screen.height;
			Screen.SetResolution((int)screen_scale, (int)((float)(screen_scale / pre_screen_asp) + 0.5f), true);


			if (this.Start_1P_ID == 0) {
				this.Start_1P_ID = 204;
			}
			if (this.Start_2P_ID == 0) {
				this.Start_2P_ID = 204;
			}


			m_current_data.chara_p1 = Start_1P_ID;
			m_current_data.chara_p2 = Start_2P_ID;

			m_current_data.item_p1 = new uint[]{1};
			m_current_data.item_p2 = new uint[]{1};

			m_current_data.stage = "s001";
			m_current_data.deck_index_p1 = 0;
			m_current_data.deck_index_p2 = 0;
			m_current_data.gamemode = GameMode.PRACTICE;
			m_current_data.cardguide_enable = false;
			m_current_data.damagedisplay_enable_1p = true;
			m_current_data.damagedisplay_enable_2p = true;

			if (syanai_test) {
				// The two layouts differ only in y, by 100.
				m_current_data.pre_loc_pos = new Vector3 (-41.35f, 396.1f, 0.0f);
			} else {
				m_current_data.pre_loc_pos = new Vector3 (-41.35f, 316.1f, 0.0f);
			}

			//最初のState
			m_update_func = state_init;
		}

		/// <summary>
		/// メイン処理
		/// </summary>
		void Update()
		{
			//現在のStateを処理
			if (m_update_func != null) m_update_func();
		}

		public Vector2 getMonitorSize()
		{
			return new Vector2( m_monitor_width, m_monitor_height );
		}

		/// <summary>
		/// シーンロード
		/// </summary>
		private void LoadScene(string name, UpdateFuncType next_func, OnLoadSceneCompleted loadend_func = null)
		{
			// Asking for the scene that is already current does nothing, not even a state change;
			// state_transition_bluetooth clears m_current_scene to get around this.
			if (m_current_scene != name ){
				// "BattleTestSelect" is never loaded here. load_complete runs at once with the
				// callback and next state just queued, and the name is still recorded as current.
				bool rematch = (name == "BattleTestSelect");

				Debug.Log("Load Scene:"+ name );
				m_loadend_func = loadend_func;
				m_next_func	= next_func;
				if( rematch==false ){
					// The previous scene is unloaded only if it is among the loaded scenes. Both
					// the unload and the UnloadUnusedAssets call start before the new additive
					// load.
					if( !string.IsNullOrEmpty(m_current_scene) && IsActiveScene(m_current_scene) )
					{
						SceneManager.UnloadSceneAsync(m_current_scene);
						Resources.UnloadUnusedAssets();
					}
					m_scene_job = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
					m_update_func = state_load_wait;
				}
				else {
					load_complete();
				}

				m_current_scene = name;
			}
		}

		bool IsActiveScene(string sceneName)
		{
			// Scans all loaded scenes and compares names.
			if (UnityEngine.SceneManagement.SceneManager.sceneCount > 0)
			{
				for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; ++i)
				{
					if (
					    UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name == sceneName
					) {
						return true;
					}
				}
			}
			return false;
		}

		public void SetupDebugBluetoothBattle()
		{
			// Enters the battle state directly, without loading anything.
			m_update_func = state_battle;
		}

		//ゲームモードロード
		private void LoadGameMode(ShiftGameModeData data)
		{
			// With m_update_func null, the state machine idles while the fight scene loads.
			// state_battle is queued and entered through load_complete in the callback below.
			m_update_func = null;
			m_next_func = state_battle;
			m_loadend_func = null;

			BCEventDispatcherUnity.GetInstance().DumpCurrentRegisteredEvent();
			Jalrivia.Shared.Base.Singleton<Jalrivia.Shared.Managers.ViewManager>.Instance.ShowPanel(
					"pLoadingScreen", 
					true,
					(GameObject panelObject) => 
					{
				        Jalrivia.GameSystem.UI.LoadingScreenController controller = panelObject.GetComponent<Jalrivia.GameSystem.UI.LoadingScreenController>();
				        if (controller != null)
				        {
				            controller.SetParameters(BindingService.Instance.Context.Fighters[0].Fighter, 
				                                     BindingService.Instance.Context.Fighters[1].Fighter, false, null);
				        }
				    }
			);

			BindingService.Instance.LoadFightScene(
					false,
				    false,
				    () => {
				
				        BattleCoreMain instance = BindingService.Instance.BattleCoreMain;
				
				        if (instance != null)
				        {
							EngineEvent.SetGameEnv(-1, data.battle_time);

				            // Fighter slot 1 receives the CPU difficulty and action set.
				            BindingService.Instance.Context.Fighters[1].InGameDifficulty = data.cpu_management_group_id;
				               BindingService.Instance.Context.Fighters[1].InGameCPUType = data.cpu_action_set_id;

							EngineEvent.SetGameEnv(-1, data.battle_time);

				            instance.SetGameMode(data.gamemode);
				            instance.SetCardGuideEnable( data.cardguide_enable );

							instance.SetDamageDisplayEnable(0, data.damagedisplay_enable_1p);
							instance.SetDamageDisplayEnable(1, data.damagedisplay_enable_2p);
							instance.SetCustmizeItem(0, data.item_p1);
							instance.SetCustmizeItem(1, data.item_p2);

							// Sets or clears the flag on every load, so the value from an earlier
							// battle does not carry over.
							if (data.presen_lock) {
								EngineEvent.SetDebugFlag (DebugFlag.PRESEN_MODE);
							} else{
								EngineEvent.UnsetDebugFlag (DebugFlag.PRESEN_MODE);
							}
				        }

				        // This switches m_update_func to state_battle; the two lines after it only
				        // reset fields that load_complete already cleared.
				        load_complete();
				        m_next_func = null;
				        m_loadend_func = null;
				    }
			);
		}

		//状態 初期化
		private void state_init()
		{
            // state_init never switches state by itself. It moves on only when a LoadScene call
            // reaches load_complete and hands over to state_topmenu; otherwise it runs again on
            // the next Update, including during a rematch.
            if (BluetoothInterface.IsRematch() || 
                (Jalrivia.GameSystem.UI.BluetoothController.Instance!=null && Jalrivia.GameSystem.UI.BluetoothController.Instance.IsRematchEndClicked))
            {
                if (Jalrivia.GameSystem.UI.BluetoothController.Instance != null) {
                    Jalrivia.GameSystem.UI.BluetoothController.Instance.IsRematchEndClicked = false;
                    ShiftToRematch();
                }
            }
			else
			{
				if (syanai_test) {
					LoadScene("BattleTestSelect_Test", state_topmenu);
				}
				else {
					LoadScene("BattleTestSelect", state_topmenu);
				}
			}
			// Turned on every time state_init runs.
			if (came != null) {
				came.SetActive (true);
			}

		}
		//状態 トップメニュー
		private void state_topmenu()
		{
		}

		//状態 Btメニュー 遷移
		private void state_transition_bluetooth()
		{
			// Clearing the name makes LoadScene load this scene again even when it is the current
			// one.
			m_current_scene = null;	//強制リロード
			LoadScene("BattleTestBluetooth", state_bluetooth);

		}
		//状態 テストプレイシーン 遷移
		private void state_transition_testplayscene()
		{
			// m_current_scene is not cleared here, so this does nothing while
			// "BattleTestSelect_Test" is current.
			LoadScene("BattleTestSelect_Test", state_home);
		}
		//状態 Home 遷移
		private void state_transition_home()
		{
			if (syanai_test == false) {
				LoadScene("BattleTestSelect", state_home);
			}
			else {
				LoadScene("BattleTestSelect_Test", state_home);
			}
		}
		//状態 Rematch 遷移
		private void state_transition_rematch()
		{
			// Builds the battle context from the stored data and loads at once, without the
			// one-frame wait that ShiftToGameMode uses.
			ShiftGameModeData data = GetShiftGameModeData();
			BattleTestScript.GenerateBattleContext(
					data,
				    false,
				   -1,
				    BattleCoreMain.GenerateFighterInfo(data.chara_p1, 400, data.rarity_p1, data.var_p1, "Player 1"),
				    BattleCoreMain.GenerateFighterInfo(data.chara_p2, 400, data.rarity_p2, data.var_p2, "Player 2")
			);
			LoadGameMode(data);
		}

		private void state_home()
		{
		}

		private void state_bluetooth()
		{
		}
		//状態 バトル
		private void state_battle()
		{
			// Waits each frame for RequestBattleEnd, then returns to state_init.
			if (m_is_battle_end_request)
			{
				if (m_current_scene != null && m_current_scene != string.Empty) {
					if (m_current_scene != "BattleTestSelect" && m_current_scene != "BattleTestBluetooth" && IsActiveScene(m_current_scene)) {
						SceneManager.UnloadSceneAsync(m_current_scene);
					}
					Resources.UnloadUnusedAssets();
					// Any other loaded scene but the Bluetooth menu's, which a rematch shows
					// again, is unloaded and the name is set, so the later
					// LoadScene("BattleTestSelect") from state_init takes the no-reload path
					// when syanai_test is false.
					m_current_scene = "BattleTestSelect";
				}

				//両方でFinish処理の情報を扱うので、Uiを破壊してはいけない
				Jalrivia.Shared.Base.Singleton<Jalrivia.Shared.Managers.ViewManager>.Instance.
					ShowPanel("pBattleTestUI",true ,  null );

				m_update_func = state_init;
				m_is_battle_end_request = false;
			}
		}


		//状態 シーンロード中
		private void state_load_wait()
		{
			// Polls the job every frame until the additive load finishes.
			if (m_scene_job.isDone) load_complete();
		}

		//シーンロード完了
		private void load_complete()
		{
			// The callback runs before the switch. If no next state was queued, m_update_func
			// becomes null and the state machine stops.
			if (m_loadend_func != null) m_loadend_func();
			
			m_update_func = m_next_func;
			m_next_func = null;
			m_loadend_func = null;
		}

		public void camera_switch(bool cam_switch){
			if (came != null) {
				came.SetActive (cam_switch);
			}
		}
		#endregion
	}
}
