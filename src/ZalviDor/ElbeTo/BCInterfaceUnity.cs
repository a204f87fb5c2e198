/*
 * Bridges the native battle engine and Unity: the engine calls the overridden hooks each frame,
 * and this class answers with input, event dispatch and loaded resources. CreateInstance makes the
 * single instance and registers handlers for the engine's named system events through the event
 * dispatcher; DeleteInstance tears it down. The FileManager coroutine serves resource requests and
 * is stepped once per ExecAfterProc call. It maps each requested name to an asset bundle, a scene
 * or a Resources path, and replies with raw bytes or with a four-byte handle from ResourceBridge.
 * Later events look those handles up to instantiate character, item and voice objects, and
 * ReleaseResource drops them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using ZalviDor.BattleCore;
using ZalviDor.Common;
using Jalrivia.Shared.AssetBundleAPI;
using Jalrivia.Shared.Extensions;
using AssetBundles;

namespace ZalviDor.ElbeTo
{
	//==========================================================
	//!< エンジンから呼び出される関数の定義クラス
	//==========================================================
	public class BCInterfaceUnity : BattleCoreExtInterfaceCSharp
	{
		//==========================================================
		//!< メンバ変数
		//==========================================================
		private static BCInterfaceUnity	s_instance = null;
		/// <summary>
		/// Optional battle state; when it is set, ExecBeforeProc passes the current input to its
		/// fighters every frame, and when null that step is skipped.
		/// </summary>
		public BattleContext BattleContext;

		/// <summary>
		/// ファイタのアクション情報のイベント
		/// </summary>
		public static event Action<FighterActionNotification> FighterActionOccured;

		//!< 必要な情報のやり取りに使用するブリッジマネージャ
		private ResourceBridge				m_resource_bridge = new ResourceBridge();

		//!< 入力マネージャ
		private InputManager				m_inputmanager;
		//!< デバッグ使用の入力マネージャ
		private DebugInputManager			m_debuginput;
		//!< ファイル管理
		private IEnumerator					m_filemanager;
		//!< 終了フラグ
		private bool						m_stop_filemanager;

		//!< キャラのアセット群保持
		private GameObject[]				m_chara_model = new GameObject[2];

		//!< itemのアセット群保持
		private GameObject[][]				m_item_model = new GameObject[2][]{ new GameObject[17], new GameObject[17]};

		//!< イベントマネージャハンドル
		private BCEventDispatcherUnity.RegisterHandle m_hEventRegister;

		//!< システム関連イベント(gamesys_???)
		private static SystemEventData[]	s_system_event;
		/// <summary>
		/// Cached handlers for events whose bodies touch no instance members, so the same delegate
		/// objects are reused by every instance that registers; the handlers that use this are
		/// built anew on each registration.
		/// </summary>
		private static EventDelegateFunction s_gamesys_uninstance_voice_EventDelegateFunction;
		private static EventDelegateFunction s_gamesys_ko_EventDelegateFunction;
		private static EventDelegateFunction s_gamesys_timeup_EventDelegateFunction;
		private static EventDelegateFunction s_gamesys_use_card_EventDelegateFunction;
		private static EventDelegateFunction s_battle_player_end_mothead_EventDelegateFunction;
		private static EventDelegateFunction s_battle_player_start_mothead_EventDelegateFunction;
		private static EventDelegateFunction s_gamesys_battle_next_round_EventDelegateFunction;

		//!< 拡張子テーブル
		private static readonly Dictionary<uint, string>	s_extdata = new Dictionary<uint, string>() {
			{ResourceType.RESOURCE_TYPE_CHARAMOTHEAD,			"mhd"},
			{ResourceType.DR_RESOURCE_TYPE_OMO,					"omo"},
			{ResourceType.DR_RESOURCE_TYPE_VBN,					"vbn"},
			{ResourceType.DR_RESOURCE_TYPE_NHB,					"nhb"},
			{ResourceType.DR_RESOURCE_TYPE_SB,					"sb" },
			{ResourceType.RESOURCE_TYPE_SWINGBONEIGNORE,		"sbi"},
			{ResourceType.RESOURCE_TYPE_HUMAN_HIT_DATA,			"hhd"},
			{ResourceType.RESOURCE_TYPE_PLAYERATTACK,			"atd"},
			{ResourceType.RESOURCE_TYPE_CPU_AI_ACTION,			"act"},
			{ResourceType.RESOURCE_TYPE_CPU_AI_COMMAND,			"com"},
			{ResourceType.RESOURCE_TYPE_CPU_AI_ACTION_CONDITION,"acc"},
			{ResourceType.RESOURCE_TYPE_CPU_AI_CONDITION,		"aic"},
			{ResourceType.RESOURCE_TYPE_CPU_AI_MANAGEMENT,		"mgr"},
			{ResourceType.RESOURCE_TYPE_CPU_AI_AI,				"aia"},
			{ResourceType.RESOURCE_TYPE_PLAYERATTACKHIT,		"ath"},
			{ResourceType.RESOURCE_TYPE_PLAYERYARARE,			"yrd"},
			{ResourceType.RESOURCE_TYPE_BINARY_CAMERA_PARAM,	"prm"},
			{ResourceType.RESOURCE_TYPE_BINARY_EVENT_LIST,		"esq"},
			{ResourceType.RESOURCE_TYPE_BUFF_TABLE,				"dat"},
			{ResourceType.RESOURCE_TYPE_CID_DATA,				"cid"},
			{ResourceType.DR_RESOURCE_TYPE_RESOURCE_LIST,		"drl" },
			{ResourceType.DR_RESOURCE_TYPE_RESOURCE_PACK,		"drp" },
		};

		// Joint Object NO   に対応づけてメッシュ生成する
		private static readonly string[]	s_objname2index = new string[] {
			"BASE" ,		// 0
			"CENTER_RT",    // 1
			"THROW_NULL",   // 2
			"Hip",          // 3
			"Spine1",       // 4
			"Spine2",       // 5
			"Neck",         // 6
			"Head",         // 7
			"R_Shoulder",   // 8
			"R_Arm",        // 9
			"R_ForeArm",    // 10
			"R_Hand",       // 11
			"L_Shoulder",   // 12
			"L_Arm",        // 13
			"L_ForeArm",    // 14
			"L_Hand",       // 15
			"R_UpLeg",      // 16
			"R_Leg",        // 17
			"R_Foot",       // 18
			"L_UpLeg",      // 19
			"L_Leg",        // 20
			"L_Foot",       // 21
			"R_Toe1",       // 22
			"L_Toe1",       // 23
			"weapon01",     // 24
			"weapon02",     // 25
			"weapon03",     // 26
			"weapon04",     // 27
			"weapon05",     // 28
			"weapon06",     // 29
			"weapon07",     // 30
			"weapon08",     // 31
			"weapon09",     // 32
			"EXTRA01",      // 33
			"EXTRA02",      // 34
			"EXTRA03",      // 35
			"EXTRA04",      // 36
			"EXTRA05",      // 37
			"EXTRA06",      // 38
			"EXTRA07",      // 39
			"EXTRA08",      // 40
			"EXTRA09"       // 41
		};

		#region DEBUG-
		/// <summary>
		/// Calls to this method are compiled out unless one of these three symbols is defined, and
		/// the body is empty either way.
		/// </summary>
		[System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
		[System.Diagnostics.Conditional("BATTLECORE_DEBUG")]
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void DrawDebugText()
		{

		}
		#endregion-

		public class DebugInputManager
		{
			public uint GetKeyLevel()
			{
				return 0;
			}
		}

		//デバッグ用フレーム送りパッド
		public class DebugControllerInput
		{
			/// <summary>
			/// Always 0, so the player 2 fallback in GetPlayerInput never adds any input.
			/// </summary>
			public static uint GetKeyLevel()
			{ 
				return 0;
			}
		}

		//===========================================================
		//!< public 関数
		//===========================================================
		/// <summary>
		/// BCInterfaceUnity生成
		/// </summary>
		private BCInterfaceUnity(GameObject linePrefab, GameObject spherePrefab, GameObject cylinderPrefab, GameObject boxPrefab)
		{
			// The debug draw and text managers are process-wide singletons, and DeleteInstance
			// removes them again.
			DebugDrawManager.CreateInstance(linePrefab, spherePrefab, cylinderPrefab, boxPrefab);

			DebugTextManager.CreateInstance();

			m_inputmanager = new InputManager();
			m_debuginput = new DebugInputManager();
			// Calling the iterator method only builds the coroutine; none of its body runs until
			// the first MoveNext from ExecAfterProc or StopFileManager.
			m_filemanager = FileManager();

			this.Load_Start = false;
			this.Load_Complete = false;
			this.Battle_Start = false;
		}

		//!< BCInterfaceUnityインスタンスの生成
		public static void CreateInstance(GameObject linePrefab, GameObject spherePrefab, GameObject cylinderPrefab, GameObject boxPrefab)
		{
			// A second call is ignored along with its prefab arguments, so the first set of
			// prefabs stays in use until DeleteInstance.
			if(s_instance == null)
			{
				s_instance = new BCInterfaceUnity(linePrefab, spherePrefab, cylinderPrefab, boxPrefab);
				// Event registration happens only after construction so that the handlers can
				// capture the finished instance.
				s_instance.registerSystemEvent();
			}
		}

		//!< BCInterfaceUnityインスタンスの取得
		public static BCInterfaceUnity GetInstance()
		{
			return s_instance;
		}

		//!< BCInterfaceUnityインスタンスの破棄
		public static void DeleteInstance()
		{
			if(s_instance != null)
			{
				// The file manager is stopped first so that pending engine requests are answered
				// before the event handlers and models they might rely on go away.
				s_instance.StopFileManager();
				s_instance.unregisterSystemEvent();

				//!< モデルがメモリに残らないように
				for(int i = 0; i < s_instance.m_chara_model.Length; ++i)
				{
					// Destroys each player's character instance so that no model outlives the
					// bridge.
					s_instance.eraseCharaModel(i);
				}
				for(int i = 0; i < s_instance.m_item_model.Length; ++i)
				{
					for(int j = 0; j < s_instance.m_item_model[i].Length; ++j)
					{
						// Runs once for each of the 17 item slots of both players.
						s_instance.eraseItemModel(i, j);
					}
				}

				s_instance.Dispose();
			}

			// Cleared even when no instance existed, so a later CreateInstance always builds a
			// fresh one.
			s_instance = null;

			// The debug managers are deleted unconditionally, matching their creation in the
			// constructor.
			DebugDrawManager.DeleteInstance();
			DebugTextManager.DeleteInstance();
		}

		/// <summary>
		/// ファイル名からディレクトリ文字を取り除く
		/// </summary>
		private static string TrimPath(string path)
		{
			// Collapses "." and ".." segments; for example "Common/../x/./y" splits into Common,
			// .., x, ., y and joins back as "x/y", while a leading ".." with nothing to pop is
			// kept, so "../a" stays "../a".
			var orgdir = path.Split('/');
			var retdir = new List<string>();

			foreach(var target in orgdir)
			{
				if(target == "..")
				{
					//前の階層に上がる
					if(retdir.Count > 0)
					{
						retdir.RemoveAt(retdir.Count - 1);
					}
					else
					{
						retdir.Add(target);
					}
				}
				else
				if(target == ".")
				{
					//なにもしない
				}
				else
				{
					retdir.Add(target);
				}
			}

			return string.Join("/", retdir.ToArray());
		}

		private IEnumerator FileManager()
		{
			// One engine request is handled per pass of this loop; waits are spread across frames
			// by yielding, and each frame resumes at the yield it stopped on.
			for(;;)
			{
				int type;
				IntPtr nameptr;

				// エンジンからリクエストを受信
				int priority;
				// A negative request number means no request is queued; otherwise type, name
				// pointer and priority describe the request, and priority is read but not used
				// here.
				int req_no = BattleCoreExtInterfaceDLLFuncs.GetLoadResourceRequest(out type, out nameptr, out priority);
				if (req_no < 0)
				{
					// The coroutine ends only once the queue is empty after a stop, so every
					// request queued before the stop still gets an answer.
					if (m_stop_filemanager)
						yield break;

					yield return null;
					continue;
				}

				if (m_stop_filemanager)
				{
					// After a stop each queued request is refused with the error flag set and no
					// data; continue goes straight to the next request without yielding, so the
					// queue drains within one step.
					BattleCoreExtInterfaceDLLFuncs.SetLoadResourceResult(req_no, true, null, 0);
					continue;
				}

				// Assetbundle Service を待つ
				while ( AssetBundleService.Instance == null || AssetBundleService.Instance.IsInitialized() == false )
				{
					if ( m_stop_filemanager)
					{
						BattleCoreExtInterfaceDLLFuncs.SetLoadResourceResult(req_no, true, null, 0);
						yield break;
					}

					yield return null;
				}

				// The name is copied out of native memory only after the wait, so the engine's
				// string must stay valid until the reply.
				string name = Marshal.PtrToStringAnsi(nameptr);

				//バトルステージはsceneとしてLoadする
				if (type == ResourceType.RESOURCE_TYPE_STAGE)
				{
					bool load_complete = false;
					// Stages load as scenes from a bundle under "bnsi/stage/" plus the stage name,
					// and the callback only raises a local flag that the loop below polls each
					// frame.
					AssetBundleService.Instance.LoadLevel( "bnsi/stage/" + name, name, true,
						delegate {
							load_complete = true;
						});

					while (load_complete != true)
						yield return null;

					if (m_stop_filemanager)
					{
						// 読み込んだシーンをアンロード
						var op = SceneManager.UnloadSceneAsync(name);
						while (!op.isDone)
							yield return null;

						BattleCoreExtInterfaceDLLFuncs.SetLoadResourceResult(req_no, true, null, 0);
						continue;
					}

					// The scene name is kept under a bridge handle, so a later ReleaseResource on
					// that handle unloads the scene.
					int handle = this.m_resource_bridge.RegisterScene(name);
					var buf = new byte[4];
					for (int i = 0; i < buf.Length; ++i)
					{
						// Packs the handle little-endian; for example 0x01020304 becomes the bytes
						// 04 03 02 01.
						buf[i] = (byte)((handle >> (8 * i)) & 0xff);
					}

					BattleCoreExtInterfaceDLLFuncs.SetLoadResourceResult(req_no, false, buf, (uint)buf.Length);
					continue;
				}
				else
				{
					// Common以下にあるか
					bool is_error = true;
					// True for type 0x10000000 and for voice requests; those replies carry a
					// handle to a Unity object, while all other types reply with the bytes of a
					// text asset.
					bool is_manage_resource = false;
					//モデルやボイスだったらGameObjectとして扱う
					if(type == 0x10000000 || type == ResourceType.RESOURCE_TYPE_VOICE)
					{
						is_manage_resource = true;
					}

					string bundle_name = null;
					string res_name = null;
					Type res_type = null;

					//chrcmnで始まるファイルの特殊処理
					//（MOTHEADはエンジンでは判断できないので、ゲーム側の暫定処置）
					if (name.IndexOf("chrcmn") >= 0 && name.IndexOf("chrcmn000") < 0)
					{
						bundle_name = "bnsi/mothead";
						res_name = name.Substring(name.LastIndexOf("/") + 1) + ".drp";
						res_type = typeof(TextAsset);
					}
					//バトルで使用するモーションカメラやモーションデータ
					else if (name.IndexOf("chrcam") >= 0 ||
							 name.IndexOf("chrmot") >= 0)
					{
						// キャラクター番号の取得
						Regex reg = new Regex("[0-9]+");
						Match match = reg.Match(name);
						if ( match.Success == true )
						{
							bundle_name = "bnsi/character/chr" + match.Value;
							res_name = name.Substring(name.LastIndexOf("/") + 1) + ".drp";
							res_type = typeof(TextAsset);
						}
					}
					// モデルファイル
					else if (name.IndexOf("chrmdl") >= 0)
					{
						// キャラクター番号の取得
						Regex reg = new Regex("chrmdl((\\d+)(_\\d+)?)");
						Match match = reg.Match(name);
						if(match.Success == true)
						{
							bundle_name = "bnsi/character/chr" + match.Groups[2];
							res_name = "chrmdl" + match.Groups[1] + ".drp";
							res_type = typeof(TextAsset);
						}
					}
					//ゲーム固有のparamファイル取得
					else if (name == "packfile/common")
					{
						bundle_name = "bnsi/commondata";
						res_name = "common.drp";
						res_type = typeof(TextAsset);
					}
					//カスタマイズ端子・コネクタデータファイル取得
					else if (name == "packfile/customize_items_connect_data")
					{
						bundle_name = "bnsi/commondata";
						res_name = "customize_items_connect_data.drp";
						res_type = typeof(TextAsset);
					}
					else if (is_manage_resource)
					{
						if(type == 0x10000000)
						{
							//キャラクターのモデル
							Regex reg = new Regex("Char_(([0-9]+)(_[0-9]+)?)");
							Match match = reg.Match(name);
							if(match.Success == true)
							{
								bundle_name = "bnsi/character/chr" + match.Groups[2];
								res_name = match.Value;
								res_type = typeof(GameObject);
							}
							else
							{
								//カスタマイズ端子・コネクタ
								reg = new Regex("item/(\\w+)");
								match = reg.Match(name);
								if(match.Success == true)
								{
									bundle_name = "bnsi/customizeitem";
									res_name = match.Groups[1].ToString();
									res_type = typeof(GameObject);
								}
							}
						}
						else
						if(type == ResourceType.RESOURCE_TYPE_VOICE)
						{
							//ボイス
							Regex reg = new Regex("Sound_Voice_([0-9]+)");
							Match match = reg.Match(name);
							if(match.Success == true)
							{
								bundle_name = "bnsi/character/chr" +  match.Groups[1];
								res_name = match.Value;
								res_type = typeof(GameObject);
							}
						}
					}

					// A non-null bundle name means one of the rules above matched; anything else
					// is looked up under Resources instead.
					if(bundle_name != null)
					{
						bool complete = false;

						// The callback decides the reply itself, checking the stop flag at the
						// moment the load finishes, and a null operation is answered as a failure.
						AssetBundleService.Instance.GetAsset<UnityEngine.Object>( bundle_name, res_name,
							delegate(AssetBundleLoadAssetOperation arg)
							{
								if(arg != null)
								{
									if (this.m_stop_filemanager)
									{
										BattleCoreExtInterfaceDLLFuncs.SetLoadResourceResult(req_no, true, null, 0);
									}
									else
									{
										if(is_manage_resource == false)
										{
											// Data resources are handed over as a byte copy, after
											// which the text asset is unloaded at once.
											var res = arg.GetAsset<TextAsset>();
											BattleCoreExtInterfaceDLLFuncs.SetLoadResourceResult(req_no, false, res.bytes, (uint)res.bytes.Length);
											Resources.UnloadAsset(res);
										}
										else
										{
											//エンジンに返すためメモリの深さを確保
											var handle_id = this.m_resource_bridge.RegisterObject(arg.GetAsset<GameObject>());
											var buf = new byte[4];
											for(int i = 0; i < buf.Length; ++i)
											{
												buf[i] = (byte)((handle_id >> (8 * i)) & 0xff);
											}

											BattleCoreExtInterfaceDLLFuncs.SetLoadResourceResult(req_no, false, buf, (uint)buf.Length);
										}

									}
								}
								else
								{
									BattleCoreExtInterfaceDLLFuncs.SetLoadResourceResult(req_no, true, null, 0);
								}

								complete = true;
							});

						// The engine gets exactly one reply per request; the coroutine waits here
						// for the callback before taking the next request.
						while(complete == false)
							yield return null;
					}
					else
					{
						// ResouceLoadする対象ファイル字向けを作成(Common以下を対象)
						var target_dir_array =new string[]{
							"Common/",
						};

						// リソースクライアント ファイルロード処理開始
						foreach(var target_dir in target_dir_array)
						{
							// Only "Common/" is searched, so any continue below leaves the loop
							// with is_error still true and ends in the error reply.
							var file_path = TrimPath(target_dir + name);

							ResourceRequest req;
							if(!is_manage_resource)
							{
								// Data requests are loaded as text assets; model and voice
								// requests load whatever asset exists at the path.
								req = Resources.LoadAsync(file_path, typeof(TextAsset));
							}
							else
							{
								req = Resources.LoadAsync(file_path);
							}

							while(req.isDone != true)
								yield return null;

							// ロードできなければあきらめる
							if( req.asset == null &&
								!m_stop_filemanager)
							{
								// The second attempt adds the extension registered for the request
								// type; for example an "act" path is retried as
								// "Common/<name>.act".
								string extension;

								// 拡張子テーブルにない場合は、ファイルなしで返す
								if(s_extdata.TryGetValue((uint)type, out extension) == false)
									continue;

								//まずは通るはずのファイルでロードを試す
								file_path = TrimPath(target_dir + name + "." + extension);
								if(!is_manage_resource)
								{
									req = Resources.LoadAsync(file_path, typeof(TextAsset));
								}
								else
								{
									req = Resources.LoadAsync(file_path);
								}
								while(req.isDone != true)
									yield return null;

								//テストの拡張子が見つからなかったらオムニバスのDRP形式
								if(req.asset == null)
								{
									//あきらめる
									if(type != ResourceType.DR_RESOURCE_TYPE_RESOURCE_LIST)
										continue;

									// Only resource-list requests get a third attempt with the
									// ".drp" extension; every other type gives up after the
									// second.
									file_path = TrimPath(target_dir + name + ".drp");
									if(!is_manage_resource)
									{
										req = Resources.LoadAsync(file_path, typeof(TextAsset));
									}
									else
									{
										req = Resources.LoadAsync(file_path);
									}
									while(req.isDone != true)
										yield return null;

									// ここでこけるならないということなので、次ループでアボート
									if( req.asset == null)
										continue;
								}
							}

							// A load that completes after a stop is discarded, is_error stays set,
							// and the request is refused below.
							if(!m_stop_filemanager)
							{
								if(is_manage_resource)
								{
									var handle_id = this.m_resource_bridge.RegisterObject(req.asset);
									var buf = new byte[4];
									for(int i = 0; i < buf.Length; ++i)
									{
										buf[i] = (byte)((handle_id >> (8 * i)) & 0xff);
									}
									BattleCoreExtInterfaceDLLFuncs.SetLoadResourceResult(req_no, false, buf, (uint)buf.Length);
								}
								else
								{
									TextAsset res = (TextAsset)req.asset;
									BattleCoreExtInterfaceDLLFuncs.SetLoadResourceResult(req_no, false, res.bytes, (uint)res.bytes.Length);
									Resources.UnloadAsset(res);
								}
									
								// Reaching this line means a reply with data has been sent, so the
								// error reply is skipped.
								is_error = false;
							}

							// Ends the search once the first directory produced an answer.
							break;
						}

						//エラーはロードに失敗したということなので　ゲーム内に対象がない
						if(is_error)
						{
							string extension;
							// For a type missing from the extension table the extension stays null
							// and the log shows an empty extension.
							s_extdata.TryGetValue((uint)type, out extension);
							Debug.Log("Load Error : " + name + " (" + extension + ")");

							BattleCoreExtInterfaceDLLFuncs.SetLoadResourceResult(req_no, true, null, 0);
						}
					}
				}
			}
		}



		/// <summary>
		/// リソースを扱う関数
		/// </summary>
		/// <param name="handle"></param>
		protected override void ReleaseResource(int handle)
		{
			// The same call frees both kinds of handle: an object handle just drops the reference,
			// while a scene handle also starts an asynchronous unload of that scene.
			m_resource_bridge.UnregisterObject(handle);
		}

		/// <summary>
		/// 文字出力
		/// </summary>
		/// <param name="str"></param>
		protected override void OutputTTY(string str)
		{
			
		}

		/// <summary>
		/// 線の描画
		/// </summary>
		/// <param name="p0"></param>
		/// <param name="p1"></param>
		/// <param name="color"></param>
		protected override void DrawDebugLine(ref ZalviDor.BattleCore.Vector p0, ref ZalviDor.BattleCore.Vector p1, DebugColor color)
		{

		}

		/// <summary>
		/// 球の描画
		/// </summary>
		/// <param name="center"></param>
		/// <param name="size"></param>
		/// <param name="color"></param>
		protected override void DrawDebugSphere(ref ZalviDor.BattleCore.Vector center, ref ZalviDor.BattleCore.Vector scale, DebugColor color)
		{

		}

		/// <summary>
		/// 円柱の描画
		/// </summary>
		/// <param name="center"></param>
		/// <param name="size"></param>
		/// <param name="color"></param>
		protected override void DrawDebugCylinder(ref ZalviDor.BattleCore.Vector center, ref ZalviDor.BattleCore.Vector scale, DebugColor color)
		{
			
		}

		/// <summary>
		/// 箱の描画
		/// </summary>
		/// <param name="transform"></param>
		/// <param name="center"></param>
		/// <param name="size"></param>
		protected override void DrawDebugBox(ref ZalviDor.BattleCore.Transform transform, DebugColor color)
		{

		}

		/// <summary>
		/// Runs before each engine step: input is polled first, so the pointer and the fighters
		/// both see the state for this frame.
		/// </summary>
		protected override void ExecBeforeProc()
		{
			m_inputmanager.update();
			BattleCoreMain.instance.SetPointer(m_inputmanager.GetTouchPosition(), m_inputmanager.GetTouched());

			if (this.BattleContext != null)
			{
				this.BattleContext.UpdateFighters(this.m_inputmanager);
			}
		}

		protected override uint GetPlayerInput(int player_no)
		{
			// Player 1 uses only the input manager; player 2 falls back to the debug controller
			// when it has no keys; any other player number gets 0.
			if(player_no == 0)
				return m_inputmanager.GetKeyLevel(player_no);
			else
			if(player_no == 1)
			{
				uint inp = m_inputmanager.GetKeyLevel(player_no);
				if(inp == 0)
				{
					inp = DebugControllerInput.GetKeyLevel();
				}
				return inp;
			}
			else
				return 0;
		}

		protected override uint GetDebugInput(int index)
		{
			// The index is ignored and the single debug source is read.
			return m_debuginput.GetKeyLevel();
		}

		protected override void ExecAfterProc()
		{
			// Advances the resource coroutine by one step per engine frame; after a stop, the
			// asset bundle service may be running the same iterator as well.
			m_filemanager.MoveNext();
		}

		protected override void DisplayDebugStringOneTime(float time, DebugColor color, string str)
		{
		}

		protected override void DisplayDebugString(float x, float y, DebugColor color, string str)
		{
		}

		protected override void RequestEvent(string id, int request_player_no, IntPtr data, uint data_size, uint type, uint priority)
		{
			// Events are dropped silently when no dispatcher exists; the raw type value is cast to
			// the dispatcher's event enum without any check.
			var dispatcher = BCEventDispatcherUnity.GetInstance();
			if (dispatcher != null)
			{
				dispatcher.DispatchEvent(
					id,
					request_player_no,
					data,
					data_size,
					(BCEventDispatcherUnity.enEventType)type,
					priority);
			}
		}


		//==========================================================
		//!< private 関数
		//==========================================================

		public void InitializeInput()
		{

		}

		/// <summary>
		/// Tells the engine to stop issuing requests, sets the flag, and then answers the queued
		/// requests in this call. A request still waiting on an asynchronous load is finished over
		/// later frames by the asset bundle service, which runs those loads. Later calls do nothing.
		/// </summary>
		public void StopFileManager()
		{
			// The flag makes this run once; the engine is told to stop before the flag is set, and
			// one step then lets the coroutine refuse what is already queued.
			if(m_stop_filemanager == false)
			{
				//BattleCore側の実行を止める
				BattleCoreExtInterfaceDLLFuncs.StopLoadResourceRequest();
				//ファイルマネージャ側の終了フラグを立て
				this.m_stop_filemanager = true;
				//ファイルマネージャに通知
				if(m_filemanager.MoveNext() && AssetBundleService.Instance != null)
				{
					// A true MoveNext means the coroutine is still waiting on something, such as a
					// bundle load; the service then drives the rest, and the remaining requests
					// are answered over later frames.
					AssetBundleService.Instance.StartCoroutine(m_filemanager);
				}
			}
		}

		public static int GetBoneNo(string bone_name)
		{
			// Linear search of the bone-name table; for example "Head" gives 7, and an unknown
			// name gives 0, the same as "BASE".
			for (int i = 0; i < s_objname2index.Length; i ++)
			{
				if(s_objname2index[i] == bone_name)
				{
					return (i);
				}
			}
			return (0);
		}

		//==========================================================
		//!< モデル生成・破棄
		//==========================================================
		private void createCharaModel(int player_no, UnityEngine.Object obj)
		{
			//!< 既にあるものは消す
			eraseCharaModel(player_no);

			// The old model is removed first, so a null object leaves the player with no model.
			if(obj == null)
				return;

			//!< ゲームオブジェクトにしてから配置
			var instance = (GameObject)GameObject.Instantiate(obj);

			m_chara_model[player_no] = instance;

			instance.transform.position = Vector3.zero;
			instance.transform.rotation = UnityEngine.Quaternion.identity;
			instance.transform.localScale = Vector3.one;

			// The prefab must carry a ModelTest component, which receives the player number and
			// then registers its LOD delegate.
			instance.GetComponent<ModelTest>().player_no = player_no;


			var smr_array = instance.GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach (var smr in smr_array)
			{
				smr.updateWhenOffscreen = true;		// LODのFullでもアニメーションが止まらないように
			}

			instance.GetComponent<ModelTest>().RegisterLODDelegate();
		}

		private void eraseCharaModel(int player_no)
		{
			// Out-of-range player numbers are ignored, which lets DeleteInstance sweep every slot
			// without checks.
			if(0 <= player_no && player_no < m_chara_model.Length)
			{
				if(m_chara_model[player_no] != null)
				{
					GameObject.Destroy(m_chara_model[player_no]);
					m_chara_model[player_no] = null;
				}
			}
		}

		public GameObject getCharaModel(int player_no)
		{
			// No range check is made here, unlike the erase method, so the player number must be 0
			// or 1.
			return m_chara_model[player_no];
		}

		public void setCharaModelEnable(int player_no, bool enable)
		{
			if (m_chara_model[player_no] != null)
			{
				bool originallyActive = m_chara_model[player_no].activeSelf;
				m_chara_model[player_no].SetActiveSafe(enable);

				// The model matrix is refreshed only on a change from inactive to active, so a
				// model that comes back after being hidden starts from its current pose.
				if (enable && !originallyActive)
				{
					ModelTest modelTestInstance = m_chara_model[player_no].GetComponent<ModelTest>();
					if (modelTestInstance != null)
					{
						modelTestInstance.UpdateModelMatrix();
					}
				}
			}
		}

		/// <summary>
		/// One item per player is kept in slot 0 of that player's row, and any item already there
		/// is destroyed first.
		/// </summary>
		private void createItemModel(int player_no, string parental_bone_name, ZalviDor.BattleCore.Vector trans_offset, ZalviDor.BattleCore.Vector rot_offset, ZalviDor.BattleCore.Vector scale, UnityEngine.Object obj)
		{
			//!< 既にあるものは消す
			eraseItemModel(player_no, 0);

			if(obj == null)
				return;

			//!< ゲームオブジェクトにしてから配置
			var instance = (GameObject)GameObject.Instantiate(obj);
			m_item_model[player_no][0] = instance;

			var chara_obj = m_chara_model[player_no];
			if(chara_obj != null)
			{
				UnityEngine.Transform[] test = chara_obj.GetComponentsInChildren<UnityEngine.Transform>();
				if(test != null)
				{
					// The search does not stop at the first match, so when several transforms
					// share the bone name the item ends up under the last one found.
					for(int i = 0; i < test.Length; ++i)
					{
						if(test[i].name.Equals(parental_bone_name))
						{
							instance.transform.SetParent(test[i].transform, false);
						}
					}
				}
			}

			// These offsets are local to the parent bone; when no character or bone is found the
			// item stays at the scene root and the same values act as world values.
			instance.transform.localPosition = new Vector3(trans_offset.x, trans_offset.y, trans_offset.z) ;
			// The engine's four-component vector is used directly as quaternion x, y, z, w,
			// without any conversion from angles.
			instance.transform.localRotation = new UnityEngine.Quaternion(rot_offset.x, rot_offset.y, rot_offset.z, rot_offset.w);
			instance.transform.localScale = new Vector3(scale.x, scale.y, scale.z);
		}

		private void eraseItemModel(int player_no, int item_index)
		{
			// Destroys the item held in slot 0 of the player's row, if any; an out-of-range player
			// number does nothing.
			if(0 <= player_no && player_no < m_item_model.Length)
			{
				if(m_item_model[player_no][0] != null)
				{
					GameObject.Destroy(m_item_model[player_no][0]);
					m_item_model[player_no][0] = null;
				}
			}
		}

		/// <summary>
		/// GamePad情報を受け入れる
		/// </summary>
		public void setButtonLevel(ZalviDor.BattleCore.CharacterInput.KeyValueEnum button)
		{
			m_inputmanager.SetButtonLevel(button);
		}


		//!< イベントの登録
		private void registerSystemEvent()
		{
			// The static array doubles as the registered flag, so only one set of handlers is ever
			// registered; when no dispatcher exists nothing is stored and a later call can try
			// again.
			if(s_system_event != null)
			{
				return;
			}

			var dispatcher = BCEventDispatcherUnity.GetInstance();
			if(dispatcher == null)
			{
				return;
			}

			s_system_event = new SystemEventData[]{
				new SystemEventData("gamesys_instance_chara", delegate(int request_player_no, IntPtr data, uint data_size){
							// The payload is the 32-bit handle the file manager returned for the
							// model; an unknown or released handle yields null and no model is
							// built.
							int handle_id = Marshal.ReadInt32(data);
							var res = this.m_resource_bridge.GetObject(handle_id);
							Debug.Log(string.Format("インスタンス化 {0}P : {1}", request_player_no+1, handle_id));
							if(res != null)
							{
								createCharaModel(request_player_no, res);
							}
						}),
				new SystemEventData("gamesys_uninstance_chara", delegate(int request_player_no, IntPtr data, uint data_size){
							eraseCharaModel(request_player_no);
						}),
				new SystemEventData("gamesys_instance_item", delegate(int request_player_no, IntPtr data, uint data_size){
							// The payload is copied from native memory using the struct layout
							// declared at the end of this class.
							ItemInstanciateEventData param = (ItemInstanciateEventData)Marshal.PtrToStructure(data, typeof(ItemInstanciateEventData));
							var res = this.m_resource_bridge.GetObject(param.handle_id);
							Debug.Log(string.Format("ITEMインスタンス化 {0}P : {1}", request_player_no+1, param.handle_id));
							if(res != null)
							{
								createItemModel(request_player_no, param.parental_bone_name, param.trans_offset, param.rot_offset, param.scale, res);
							}
						}),
				new SystemEventData("gamesys_uninstance_item", delegate(int request_player_no, IntPtr data, uint data_size){
							eraseItemModel(request_player_no, 0);
						}),
				new SystemEventData("gamesys_instance_voice", delegate(int request_player_no, IntPtr data, uint data_size){
							// Voice objects are placed under the battle main object, one slot per
							// player, and player numbers outside the table are ignored.
							var container = BattleCoreMain.instance;
							if (container != null &&
								0 <= request_player_no &&
								request_player_no < container.VoiceTable.Length)
							{
								int handle_id = Marshal.ReadInt32(data);
								var res = this.m_resource_bridge.GetObject(handle_id);
								if (res != null)
								{
									container.VoiceTable[request_player_no] =GameObject.Instantiate(res, container.gameObject.transform) as GameObject;
								}
							}
						}),
				new SystemEventData("gamesys_uninstance_voice", s_gamesys_uninstance_voice_EventDelegateFunction ?? (s_gamesys_uninstance_voice_EventDelegateFunction = delegate(int request_player_no, IntPtr data, uint data_size){
							var container = BattleCoreMain.instance;

							if (container != null &&
								0 <= request_player_no &&
								request_player_no < container.VoiceTable.Length &&
								container.VoiceTable[request_player_no] != null)
							{
								GameObject.Destroy(container.VoiceTable[request_player_no]);
								container.VoiceTable[request_player_no] = null;
							}
						})),
				new SystemEventData("gamesys_load_character_start", delegate(int request_player_no, IntPtr data, uint data_size){
							// These three flags record loading and battle progress for other code
							// to poll, and resetLoadFlag clears all three.
							Load_Start = true;
						}),
				new SystemEventData("gamesys_load_character_finish", delegate(int request_player_no, IntPtr data, uint data_size){
							Load_Complete = true;
						}),
				new SystemEventData("gamesys_battle_start", delegate(int request_player_no, IntPtr data, uint data_size){
							Battle_Start = true;
						}),
				new SystemEventData("gamesys_ko", s_gamesys_ko_EventDelegateFunction ?? (s_gamesys_ko_EventDelegateFunction = delegate(int request_player_no, IntPtr data, uint data_size){
							BattleCoreMain.instance.SetResult(request_player_no);
						})),
				new SystemEventData("gamesys_timeup", s_gamesys_timeup_EventDelegateFunction ?? (s_gamesys_timeup_EventDelegateFunction = delegate(int request_player_no, IntPtr data, uint data_size){
							// Time-up passes the fixed value 3 to SetResult in place of a player
							// number.
							BattleCoreMain.instance.SetResult(3);
						})),
				new SystemEventData("gamesys_win", delegate(int request_player_no, IntPtr data, uint data_size){
							// A win clears the battle flag and stops the cinematic camera if an
							// object with that name and component is present.
							Battle_Start = false;

							GameObject cam_obj = GameObject.Find("Cinematic Camera");

							if (cam_obj != null)
							{
								CameraAnimationPlayerSpecial cin_cam = cam_obj.GetComponent<CameraAnimationPlayerSpecial>();

								if (cin_cam != null)
									cin_cam.Stop();
							}

						}),
				new SystemEventData("gamesys_use_card", s_gamesys_use_card_EventDelegateFunction ?? (s_gamesys_use_card_EventDelegateFunction = delegate(int request_player_no, IntPtr data, uint data_size){
							// The payload is a single 32-bit card number.
							int card_no = Marshal.ReadInt32(data);
							BattleCoreMain.instance.OnCardUsed(request_player_no, card_no);
						})),
				new SystemEventData("battle_player_end_mothead", s_battle_player_end_mothead_EventDelegateFunction ?? (s_battle_player_end_mothead_EventDelegateFunction = delegate(int request_player_no, IntPtr data, uint data_size){
						if (BCInterfaceUnity.FighterActionOccured != null)
						{
							// The payload holds a pointer to an ANSI action name, read through one
							// level of indirection, and it is read only when someone is
							// subscribed.
							var name = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(data));
							var result = new FighterActionNotification
							{
								ActionName = name,
								IsStart = false,
								FighterIndex = request_player_no
							};

							BCInterfaceUnity.FighterActionOccured.Invoke(result);
						}
					})),
				new SystemEventData("battle_player_start_mothead", s_battle_player_start_mothead_EventDelegateFunction ?? (s_battle_player_start_mothead_EventDelegateFunction = delegate (int request_player_no, IntPtr data, uint data_size) {
						if (BCInterfaceUnity.FighterActionOccured != null)
						{
							var name = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(data));
							var result = new FighterActionNotification
							{
								ActionName = name,
								IsStart = true,
								FighterIndex = request_player_no
							};

							BCInterfaceUnity.FighterActionOccured.Invoke(result);
						}
					})),
				new SystemEventData("gamesys_battle_next_round", s_gamesys_battle_next_round_EventDelegateFunction ?? (s_gamesys_battle_next_round_EventDelegateFunction = delegate(int request_player_no, IntPtr data, uint data_size){
							BattleCoreMain.instance.goto_next_round();
						})),
			};
			// Each entry is converted to the dispatcher's name and delegate pair; the returned
			// handle is needed to unregister.
			m_hEventRegister = dispatcher.RegisterEventCallDelegate(new List<EventDelegateAssignData>(
						Array.ConvertAll(s_system_event, new Converter<SystemEventData, EventDelegateAssignData>((x)=>new EventDelegateAssignData(x.name, x.func)))));
		}

		//!< イベントの登録解除
		private void unregisterSystemEvent()
		{
			if(s_system_event != null)
			{
				// Clearing the static array lets the next instance register its own handlers.
				m_hEventRegister.UnregisterEvent();
				s_system_event = null;
			}
		}

		public void resetLoadFlag()
		{
			this.Load_Start = false;
			this.Load_Complete = false;
			this.Battle_Start = false;
		}

		public bool Load_Start
		{
			get; private set;
		}

		public bool Load_Complete
		{
			get; private set;
		}

		public bool Battle_Start
		{
			get; private set;
		}

		//!< リソースブリッジ
		class ResourceBridge
		{
			/// <summary>
			/// Static, so every bridge shares one counter and handles keep advancing across
			/// instances.
			/// </summary>
			private static int			m_next_handle;
			private	Dictionary<int, UnityEngine.Object>	m_handle2obj = new Dictionary<int, UnityEngine.Object>();
			private Dictionary<int, string>				m_handle2scene = new Dictionary<int, string>();

			public ResourceBridge()
			{
			}

			public int RegisterObject(UnityEngine.Object obj)
			{
				int handle;

				// Takes the counter value and wraps to 0 after int.MaxValue, skipping any handle
				// already held as an object or a scene; for example a counter at int.MaxValue
				// gives that handle and the next call starts at 0.
				do
				{
					handle = m_next_handle;
					if (m_next_handle == int.MaxValue)
					{
						m_next_handle = 0;
					}
					else
					{
						++m_next_handle;
					}
				} while (m_handle2obj.ContainsKey(handle) || m_handle2scene.ContainsKey(handle));

				m_handle2obj.Add(handle, obj);
				return handle;
			}

			public void UnregisterObject(int handle)
			{
				// Object handles are checked before scene handles, and an unknown handle is
				// ignored.
				if (m_handle2obj.ContainsKey(handle))
				{
					m_handle2obj.Remove(handle);
				}
				else if (m_handle2scene.ContainsKey(handle))
				{
					SceneManager.UnloadSceneAsync(m_handle2scene[handle]);
					m_handle2scene.Remove(handle);
				}
			}

			public UnityEngine.Object GetObject(int handle)
			{
				// Scene handles are not found here, so for them this returns null.
				if (m_handle2obj.ContainsKey(handle))
				{
					return m_handle2obj[handle];
				}
				return null;
			}

			public int RegisterScene(string scene_name)
			{
				int handle;

				// Uses the same allocation as RegisterObject, so scene and object handles never
				// share a value within one bridge.
				do
				{
					handle = m_next_handle;
					if (m_next_handle == int.MaxValue)
					{
						m_next_handle = 0;
					}
					else
					{
						++m_next_handle;
					}
				} while (m_handle2obj.ContainsKey(handle) || m_handle2scene.ContainsKey(handle));

				m_handle2scene.Add(handle, scene_name);
				return handle;
			}
		}

		private struct SystemEventData
		{
			public string name;
			public EventDelegateFunction func;

			public SystemEventData(string n, EventDelegateFunction f)
			{
				this.name = n;
				this.func = f;
			}
		}

		/// <summary>
		/// The field order and sizes must match the data the engine sends with the item-instance
		/// event, since it is copied field by field from native memory.
		/// </summary>
		private struct ItemInstanciateEventData
		{
			public Vector trans_offset;			//!< 移動値
			public Vector rot_offset;			//!< 回転値
			public Vector scale;				//!< スケール値
			public int handle_id;				//!< 必要リソースID
			/// <summary>
			/// The bone name is held inline as a fixed buffer of 10 characters rather than as a
			/// pointer.
			/// </summary>
			[MarshalAsAttribute(UnmanagedType.ByValTStr, SizeConst = 10)]
			public string parental_bone_name;				//!< 親線名
		}
	}
}
