/*
 * Runs a two-player battle engine inside a Unity scene and turns its output into UI, lighting,
 * sound and battle results. Each frame, Update calls whichever state method is stored in a
 * delegate. Most states first call updateBattleCore, which ticks the engine in steps of at most
 * 1/60 s and gathers damage, transforms and visibility. They then watch load and battle flags on
 * the BCInterfaceUnity instance to move to the next state. Named engine events registered in
 * SetupDelegates drive damage popups, UI visibility, character and stage lighting, BGM and
 * rage-art stage darkening. Character setup fills one argument record per player from either raw
 * IDs or a BattleContext before SetPlayerCharacter, and ShiftToIdle parks the machine in a state
 * that only keeps ticking the engine.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.UI;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.DataAccess.DAL;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Extensions;

using ZalviDor.BattleCore;
using static ZalviDor.BattleCore.EngineEvent;
using ZalviDor.Common;

namespace ZalviDor.ElbeTo
{
    /// <summary>
    /// Acts as a singleton through the static instance property: a later copy destroys its own
    /// GameObject in Awake and rewinds the surviving instance to state_init instead of building a
    /// second engine.
    /// </summary>
    public class BattleCoreMain : MonoBehaviour
    {
        /* Editor Variable */
        public GameObject debugLinePrefab;
        /// <summary>
        /// Debug prefabs are handed to BCInterfaceUnity.CreateInstance in Start, so they must be
        /// assigned before the first frame.
        /// </summary>
        public GameObject debugSpherePrefab;
        public GameObject debugCylinderPrefab;
        public GameObject debugBoxPrefab;
        /// <summary>
        /// Returns the backing two-element array itself, so a caller can replace its entries
        /// directly.
        /// </summary>
        public GameObject[] VoiceTable { get { return voiceTable_; } }

        /* Debug variable ------------*/
        public int chara_1p = 0;
        /// <summary>
        /// Both character fields are overwritten with the engine's character IDs in
        /// state_wait_opponent. The paraboloid lighting event reads them as zero-padded three-digit
        /// strings.
        /// </summary>
        public int chara_2p = 0;
        /// <summary>
        /// Set by SetStage. Its first character is skipped both when a numeric stage ID is parsed
        /// for the engine and when the BGM name is built.
        /// </summary>
        public string stage_name;
        /* --------------------------- */

        /* Touch Emulator */
        public bool touch_monitor = false;

        /// <summary>
        /// Initialised in Awake and advanced in every updateBattleCore call. The lighting events
        /// apply character, win, stage and paraboloid parameters through it.
        /// </summary>
        public LightLocatorTable LightLocatorSetting;

        /// <summary>
        /// The public event forwards to a private multicast field. That field is raised only from
        /// the evt_damage handler, with the damaged player number and a positive, non-tap damage
        /// value.
        /// </summary>
        public event System.Action<int, int> DamageRegistered
        {
            add { m_damage_registered += value; }
            remove { m_damage_registered -= value; }
        }
        private event System.Action<int, int> m_damage_registered;

        /// <summary>
        /// Invoked once per load, at the frame on which state_load_wait first sees Load_Complete,
        /// just before the state moves on.
        /// </summary>
        public System.Action OnLoadComplete { get; set; }
        public VoiceTableList VoiceList;

        /// <summary>
        /// Static, so these tables outlive any single BattleCoreMain instance and are shared across
        /// scene reloads.
        /// </summary>
        public static Dictionary<string, Sprite> s_card_data;
        public static Dictionary<int, Sprite> s_chara_data;
        /// <summary>
        /// Maps a character's in-game ID to a 2x9 table: row 0 holds card in-game IDs and row 1
        /// holds card categories. A new entry starts as IDs 1 to 9 with categories -1, and
        /// SetCharaID or BuildDeck add it the first time they meet that ID.
        /// </summary>
        public static Dictionary<int, int[,]> s_deck_data = new Dictionary<int, int[,]>();

        private GameObject[] voiceTable_ = new GameObject[2];

        /// <summary>
        /// Monitor size comes from RootScene when that object exists, otherwise from Screen at
        /// Awake time.
        /// </summary>
        private int m_monitor_width;
        private int m_monitor_height;
        /// <summary>
        /// These fields start at zero, so the first Update always pushes the current resolution to
        /// the engine. Later frames push it only when the screen size changes.
        /// </summary>
        private int m_screen_width;
        private int m_screen_height;

        /// <summary>
        /// Per-player wrappers indexed by engine player number. They are created in Awake so early
        /// queries have objects, then recreated when loading starts in state_wait_opponent or the
        /// technique viewer.
        /// </summary>
        private BattleCorePlayerInterface[] m_player = new BattleCorePlayerInterface[2];
        /// <summary>
        /// The inner arrays are filled by reference in each updateBattleCore. Until the first
        /// update they are null, and getPlayerTransform then returns null.
        /// </summary>
        private BattleCore.Transform[][] m_transform = new BattleCore.Transform[2][];
        /// <summary>
        /// Indexed by UI slot, where 0 is the local player and 1 the rival, not by engine player
        /// number. It stays true after the rage icon is cleared at zero life, so the rage effect
        /// fires once per round.
        /// </summary>
        private bool[] m_raged = new bool[2];
        /// <summary>
        /// 99 means no result yet. state_battle reacts only to values of 3 or less: 2 selects the
        /// double-KO image, 3 the time-up image, and any other value up to 3 the KO image.
        /// </summary>
        private int m_result = 99;

        private float game_speed = 1;

        private delegate void UpdateFuncType();
        /// <summary>
        /// Current state. It is null until Initialize runs or a duplicate Awake rewinds the
        /// instance, and Update does nothing further while it is null.
        /// </summary>
        private UpdateFuncType m_update_func;

        /// <summary>
        /// Cached copy of the mode last sent to the engine through SetGameMode, so the two stay in
        /// step.
        /// </summary>
        private GameMode m_game_mode;

        /// <summary>
        /// m_ui_visible is stored even while no UI controller exists. initializeForBattle later
        /// forces it to false when the controller is created.
        /// </summary>
        private bool m_ui_visible;
        private BattleUIController m_ui_controller;
        private bool m_spattack_enabled;
        private bool m_cardguide_enable;

        /// <summary>
        /// Every handle from SetupDelegates is kept here so OnDestroy can unregister each callback
        /// before the engine is deleted.
        /// </summary>
        private List<BCEventDispatcherUnity.RegisterHandle> m_hEventRegisters = new List<BCEventDispatcherUnity.RegisterHandle>();
        /// <summary>
        /// One list per player. Each list is cleared at the start of every updateBattleCore and
        /// then gathers the damage values from all engine sub-steps of that frame.
        /// </summary>
        private List<int>[] m_damage_array = new List<int>[2];
        /// <summary>
        /// Indexed by the player number carried in evt_damage. A false entry suppresses that
        /// player's damage popup and the DamageRegistered event.
        /// </summary>
        private bool[] m_damagedisplay_enable = new bool[2] { true, true };
        /// <summary>
        /// Combo counts per engine player number, refreshed in state_battle. evt_damage passes the
        /// entry of the other player, at index 1 - request_player_no.
        /// </summary>
        private int[] m_combo_count = new int[2];
        /// <summary>
        /// Per engine player number. OnCardUsed clamps the local player's value to 1 to 9 to pick a
        /// numbered rush sound.
        /// </summary>
        private int[] m_wazarush_count = new int[2];
        /// <summary>
        /// Last touch state sent to the pointer, so TouchDown and TouchUp fire only when the state
        /// changes.
        /// </summary>
        private bool m_touched;

        /// <summary>
        /// Per engine player number. The stage is lightened again only after both players' rage
        /// arts have ended.
        /// </summary>
        private bool[] m_in_ragearts = new bool[2];
        public static BattleCoreMain instance { get; private set; }

        /// <summary>
        /// Stays 0 until state_wait_opponent reads the engine's value.
        /// </summary>
        public int my_player_no { get; private set; }
        public int rival_player_no
        {
            // Maps 0 to 1 and every other value to 0.
            get { return my_player_no != 0 ? 0 : 1; }
        }

        /// <summary>
        /// Two 17-slot arrays. SetCustmizeItem replaces a whole array by reference rather than
        /// copying its contents.
        /// </summary>
        private uint[][] m_equip_items = new uint[][] { new uint[17], new uint[17] };
        private bool is_game_pause = false;
        /// <summary>
        /// Raised by goto_next_round and state_ko, and cleared when state_wait starts the next
        /// round. Other code polls it through IsEffectDeleteRequested.
        /// </summary>
        private bool m_request_effect_delete = false;

        /// <summary>
        /// Per-player setup records filled by SetCharaID or SetCharaInfo and passed by reference to
        /// SetPlayerCharacter. The UI setup and the life ratio in state_battle read them later.
        /// </summary>
        SetPlayerCharacterArg[] m_playerArg = new SetPlayerCharacterArg[2];

        /// <summary>
        /// Sets up the singleton, screen metrics, player wrappers, damage lists and lighting before
        /// Start creates the engine.
        /// </summary>
        void Awake()
        {
            UnityEngine.Debug.Log("Core Start" + gameObject.name);
            // The first instance keeps itself. A later copy destroys its own GameObject, and that
            // copy's OnDestroy then skips teardown because it is not the instance.
            if (!instance)
            {
                instance = this;
            }
            else
            {
                Destroy(this.gameObject);

                // Rewinding the surviving instance to state_init lets a reloaded scene go through
                // setup again with the engine it already owns.
                instance.m_update_func = instance.state_init;

                return;
            }
            // 60 fps matches the 1/60 s engine step in updateBattleCore, so a normal frame needs a
            // single tick.
            Application.targetFrameRate = 60;

            /* スクリーンサイズ設定 */
            GameObject root_scene = GameObject.Find("RootScene");
            // Inside RootScene, that scene reports the monitor size; running alone, the current
            // screen size is used.
            if (root_scene != null)
            {
                Vector2 monitor_size = root_scene.GetComponent<RootScene>().getMonitorSize();
                m_monitor_width = (int)monitor_size.x;
                m_monitor_height = (int)monitor_size.y;
            }
            else
            {
                m_monitor_width = Screen.width;
                m_monitor_height = Screen.height;
            }

            // Created here so getPlayerInterface and Check_player_dead have objects before loading
            // begins.
            m_player[0] = new BattleCorePlayerInterface(0);
            m_player[1] = new BattleCorePlayerInterface(1);

            for (int i = 0; i < m_damage_array.Length; ++i)
            {
                m_damage_array[i] = new List<int>();
            }

            LightLocatorSetting.Init();

            // CRIバージョン差対応
            CriWareComponentControl.SetupComponents();

            // Runs only without RootScene. It forces a 1280-wide fullscreen resolution and rounds
            // the height from the current aspect ratio: a 1920x1080 screen gives 1280 / 1.7778 +
            // 0.5, which truncates to 720.
            if (root_scene == null)
            {
                const float screenWidth = 1280;
                float aspect = (float)Screen.width / Screen.height;
                Screen.SetResolution((int)screenWidth, (int)(screenWidth / aspect + 0.5F), true);
            }
        }

        /// <summary>
        /// Creates the Unity-side interface with the debug prefabs, then the engine, then input and
        /// callbacks. SetupDelegates registers on the dispatcher only after the engine exists.
        /// </summary>
        private void Start()
        {
            BCInterfaceUnity.CreateInstance(debugLinePrefab, debugSpherePrefab, debugCylinderPrefab, debugBoxPrefab);

            Engine.Create();

            BCInterfaceUnity.GetInstance().SetFuncs(true);
            BCInterfaceUnity.GetInstance().InitializeInput();

            SetupDelegates();
            SoundCharacter.RegisterEventHandler();

            UnityEngine.SceneManagement.SceneManager.SetActiveScene(UnityEngine.SceneManagement.SceneManager.GetSceneByName("GameModeBattle"));
        }

        /// <summary>
        /// Runs the current state, then checks whether the engine's sequence has ended so the
        /// battle can be closed.
        /// </summary>
        private void Update()
        {
            // Screen.width and Screen.height are compared with the last pushed size, so a resize
            // is sent to the engine on the next frame.
            if (m_screen_width != Screen.width || m_screen_height != Screen.height)
            {
                Engine.SetResolution(Screen.width, Screen.height);
                m_screen_width = Screen.width;
                m_screen_height = Screen.height;
            }

            // A null state returns early, which also skips the Bluetooth update and the end check.
            if(m_update_func != null)
                m_update_func();
            else
                return;

            // The Bluetooth link is serviced only in COM battle mode.
            if (m_game_mode == GameMode.GAMEMODE_COM_BATTLE)
            {
                BluetoothInterface.Update();
            }

            // The end check is skipped in DUMMY mode, which ShiftToIdle sets, and in
            // state_battle_end. Because ShiftToIdle runs at the end of this block, the end is
            // handled only once.
            if ((m_game_mode != GameMode.GAMEMODE_DUMMY)
                && (m_update_func != state_battle_end)
                && Engine.IsSequenceEnd())
            {
                // 進行中の通信対戦ダイアログの破棄
                if (BluetoothWaitRematchDialog.Instance != null)
                {
                    BluetoothWaitRematchDialog.Instance.Cleanup();
                }


                // With RootScene present, that scene is asked to end the battle. Otherwise, if a
                // BindingService exists, the fight scene is unloaded directly.
                GameObject root_scene = GameObject.Find("RootScene");
                if (root_scene != null)
                {
                    RootScene scene = root_scene.GetComponent<RootScene>();
                    scene.RequestBattleEnd();
                }
                else if( BindingService.HasInstance )
                {
                    unloadFightScene();
                }

                ShiftToIdle();
            }
        }

        /// <summary>
        /// Only the registered instance tears down shared systems. Destroyed duplicates skip
        /// everything here.
        /// </summary>
        void OnDestroy()
        {
            if(instance == this)
            {
                UnityEngine.Debug.Log("Destroy");

                // The player wrappers are dropped first, then engine callbacks are unregistered,
                // sounds and BGM stopped and the file manager halted. Only after that are the
                // engine and the interface instance deleted.
                m_player[0] = m_player[1] = null;

                foreach (BCEventDispatcherUnity.RegisterHandle hHandle in m_hEventRegisters)
                {
                    hHandle.UnregisterEvent();
                }
                m_hEventRegisters.Clear();

                SoundCharacter.UnregisterEventHandler();

                if (BGMController.GetInstance() != null)
                {
                    BGMController.GetInstance().StopBGM();
                }

                BCInterfaceUnity bc_interface = BCInterfaceUnity.GetInstance();
                if (bc_interface != null)
                {
                    bc_interface.StopFileManager();
                }

                Engine.Delete();
                BCInterfaceUnity.DeleteInstance();

                // Clearing the static instance lets the next Awake register a new singleton.
                instance = null;
            }
        }

        /// <summary>
        /// The Conditional attributes limit this method to editor, development and BATTLECORE_DEBUG
        /// builds. It only fetches the interface and has an empty branch.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("BATTLECORE_DEBUG")]
        void OnGUI()
        {
            BCInterfaceUnity bc_interface = BCInterfaceUnity.GetInstance();
            if (bc_interface != null)
            {
            }
        }

        /// <summary>
        /// Each handler receives the requesting player number plus a raw pointer and byte size for
        /// an optional payload. Each registration handle is stored for OnDestroy.
        /// </summary>
        private void SetupDelegates()
        {
            // With RootScene present, the scene is asked to end the battle and the component
            // idles. If a BindingService exists, the state is then replaced with
            // state_unload_battlescene, which unloads the fight scene on the next frame; otherwise
            // ShiftToIdle is called.
            m_hEventRegisters.Add(BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate("evt_end_battle", (int request_player_no, IntPtr data, uint data_size) =>
            {
                GameObject root_scene = GameObject.Find("RootScene");
                if (root_scene != null)
                {
                    RootScene scene = root_scene.GetComponent<RootScene>();
                    if (scene != null)
                    {
                        scene.RequestBattleEnd();
                    }

                    ShiftToIdle();
                }
                if (BindingService.HasInstance)
                {
                    m_update_func = state_unload_battlescene;
                }
                else
                {
                    ShiftToIdle();
                }
            }));
            
            m_hEventRegisters.Add( BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate( "evt_intro_stopsound", ( int request_player_no, IntPtr data, uint data_size ) =>
                {
                    SoundCharacter.StopCharacterSoundAll();
                } ) );

            // Every object tagged ScreenEffect3D is passed to BNObjectPoolController.Destroy
            // rather than Object.Destroy.
            m_hEventRegisters.Add(BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate("evt_stop_screeneffect3d", (int request_player_no, IntPtr data, uint data_size) =>
            {
                 GameObject[] effectObjects = GameObject.FindGameObjectsWithTag( "ScreenEffect3D" );

                foreach (GameObject effectObject in effectObjects)
                {
                    BNObjectPoolController.Destroy(effectObject);
                }
            }));

            // Payload layout is int32 damage at offset 0, int32 critical flag at offset 4 and
            // int32 tap flag at offset 8. When the size is at least 28 bytes, a BattleCore.Vector
            // for the hit position follows at offset 16.
            m_hEventRegisters.Add( BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate( "evt_damage", ( int request_player_no, IntPtr data, uint data_size ) =>
                {
                    if(data != IntPtr.Zero && data_size >= 4)
                    {
                        // The popup needs a created battle view, and the damaged player's display
                        // flag must be enabled.
                        if(m_ui_controller != null && m_ui_controller.View.Battle != null && m_damagedisplay_enable[request_player_no])
                        {
                            int value = Marshal.ReadInt32(data, 0);
                            bool is_critical = (Marshal.ReadInt32(data, 4) != 0);
                            bool is_tap = (Marshal.ReadInt32 (data, 8) != 0);
                            Vector3 hitPosition = new Vector3();
                            if (data_size >= 28) {
                                var ptr = new IntPtr(data.ToInt64() + 16);
                                var v = (BattleCore.Vector)Marshal.PtrToStructure (ptr, typeof(BattleCore.Vector));
                                // The X axis is negated when engine coordinates become a Unity
                                // Vector3. Without the vector, the hit position stays at zero.
                                hitPosition = new Vector3 (-v.x, v.y, v.z);
                            }
                            // Zero or negative damage shows nothing. Tap damage gets a popup but
                            // is not reported through DamageRegistered.
                            if(value > 0) 
                            {
                                m_ui_controller.View.Battle.SetDamage (request_player_no, value, hitPosition, is_tap, m_combo_count[1-request_player_no], false);
                                if (!is_tap && m_damage_registered != null) {
                                    m_damage_registered(request_player_no, value);
                                }
                            }
                        }
                    }
                } ) );

            m_hEventRegisters.Add( BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate( "evt_ui_show", ( int request_player_no, IntPtr data, uint data_size ) =>
                {
                    SetUIVisible( true );
                } ) );

            m_hEventRegisters.Add( BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate( "evt_ui_hide", ( int request_player_no, IntPtr data, uint data_size ) =>
                {
                    SetUIVisible( false );
                } ) );
 
            // The payload is an int32 character ID, passed to the lighting table and the shadow
            // light as a decimal string. ApplyCharacterLight runs even when the payload is
            // missing.
            m_hEventRegisters.Add( BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate( "evt_light_character", ( int request_player_no, IntPtr data, uint data_size ) =>
                {
                    if( data != IntPtr.Zero && data_size >= Marshal.SizeOf( typeof( int) ) )
                    {
                        int chara_id = Marshal.ReadInt32( data );
                        LightLocatorSetting.ApplyCharacterLightLocatorParam(chara_id.ToString(), LightLocatorTableParam.enLightScene.Appear, stage_name);
                        // 影ライト切り替え
                        GameObject castShadowLight = GameObject.Find("Shadow Light");
                        if (castShadowLight)
                        {
                            CastShadow s = castShadowLight.GetComponent<CastShadow>();
                            if (s)
                            {
                                s.CharacterAppear(chara_id.ToString());
                            }
                        }
                    }
                    ApplyCharacterLight();
                } ) );

            // Same flow as the appear event, but it uses the Win light scene and the shadow
            // light's CharacterWin.
            m_hEventRegisters.Add( BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate( "evt_light_character_win", ( int request_player_no, IntPtr data, uint data_size ) =>
                {
                    if( data != IntPtr.Zero && data_size >= Marshal.SizeOf( typeof( int ) ) )
                    {
                        int chara_id = Marshal.ReadInt32( data );
                        LightLocatorSetting.ApplyCharacterLightLocatorParam( chara_id.ToString(), LightLocatorTableParam.enLightScene.Win, stage_name );
                        // 影ライト切り替え
                        GameObject castShadowLight = GameObject.Find("Shadow Light");
                        if (castShadowLight)
                        {
                            CastShadow s = castShadowLight.GetComponent<CastShadow>();
                            if (s)
                            {
                                s.CharacterWin(chara_id.ToString());
                            }
                        }
                    }
                    ApplyCharacterLight();
                } ) );

            // Re-applies the current light settings and restarts the cut sequence without changing
            // the character.
            m_hEventRegisters.Add(BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate("evt_light_character_restart", (int request_player_no, IntPtr data, uint data_size) =>
            {
                LightLocatorSetting.ReApply();
                LightLocatorSetting.RestartCutSequence();
            }));

            m_hEventRegisters.Add( BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate( "evt_light_stage_capt", ( int request_player_no, IntPtr data, uint data_size ) =>
                {
                    LightLocatorSetting.CaptureStageLightLocatorParam();
                } ) );

            // Applies stage lighting, pushes light parameters to both character models, starts the
            // shadow light's battle mode and stops the light locator from using the camera. The
            // paraboloid event switches that camera use back on.
            m_hEventRegisters.Add(BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate("evt_light_stage", (int request_player_no, IntPtr data, uint data_size) =>
                {
                    LightLocatorSetting.ApplyStageLightLocatorParam();
                    for( int plno = 0; plno < 2; ++plno )
                    {
                        GameObject ch_obj = BCInterfaceUnity.GetInstance().getCharaModel( plno );
                        SetLight script = ch_obj.GetComponent<SetLight>();
                        if (script)
                        {
                            script.ApplyLightParameter( plno );
                        }
                    }

                    {
                        GameObject castShadowLight = GameObject.Find("Shadow Light");
                        if ( castShadowLight )
                        {
                            CastShadow s = castShadowLight.GetComponent<CastShadow>();
                            if( s )
                            {
                                s.StartBattle();
                            }
                        }
                    }
                    GameObject locator = GameObject.Find("Light Locator");
                    if (locator != null)
                    {
                        LightLocator ll = locator.GetComponent<LightLocator>();
                        if (ll != null)
                        {
                            ll.SetUseCamera(false);
                        }
                    }
                } ) );

            // Player 0 uses chara_1p and any other number uses chara_2p, formatted with D3, so
            // character 7 becomes "007".
            m_hEventRegisters.Add( BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate( "evt_light_character_paraboloid", ( int request_player_no, IntPtr data, uint data_size ) =>
                {
                    string chara_no = "";
                    if( request_player_no == 0 )
                    {
                        chara_no = chara_1p.ToString( "D3" );
                    }
                    else
                    {
                        chara_no = chara_2p.ToString( "D3" );
                    }
                    LightLocatorSetting.ApplyCharacterParaboloidMap( chara_no, LightLocatorTableParam.enLightScene.Appear, stage_name );
                    ApplyCharacterLight();
                    GameObject locator = GameObject.Find("Light Locator");
                    if (locator != null)
                    {
                        LightLocator ll = locator.GetComponent<LightLocator>();
                        if (ll != null)
                        {
                            ll.SetUseCamera(true);
                        }
                    }
                } ) );

            // BGM is left alone during replay battles. The stage name without its first character
            // selects the track, so a stage named "X05" plays "05".
            m_hEventRegisters.Add( BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate( "gamesys_battle_bgm_start", ( int request_player_no, IntPtr data, uint data_size ) =>
                {
                    if(GetGameMode() == GameMode.GAMEMODE_REPLAY_BATTLE)
                    {
                        return;
                    }

                    if( BGMController.GetInstance() != null )
                    {
                        BGMController.GetInstance().PlayStageBGM(stage_name.Substring(1));
                    }
                } ) );

            m_hEventRegisters.Add( BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate( "gamesys_battle_bgm_end", ( int request_player_no, IntPtr data, uint data_size ) =>
                {
                    if(GetGameMode() == GameMode.GAMEMODE_REPLAY_BATTLE)
                    {
                        return;
                    }

                    if( BGMController.GetInstance() != null )
                    {
                        BGMController.GetInstance().StopBGM();
                    }
                } ) );

            // Marks the player as in rage arts, darkens the stage and starts the rage-art voice
            // cue.
            m_hEventRegisters.Add(BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate("evt_ragearts_start", (int request_player_no, IntPtr data, uint data_size) =>
            {
                m_in_ragearts[request_player_no] = true;

                StageRenderControl stage = UnityEngine.Object.FindObjectOfType<StageRenderControl>();
                if (stage != null)
                {
                    stage.Darken();
                }
                // 奥義キャラボイススタートを入れる
                SoundCharacter.PlayBattleSound( request_player_no, "ragearts_hb", true );
            }));

            // Marks the player as in rage arts again and switches the stage to its half state.
            m_hEventRegisters.Add(BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate("evt_ragearts_half", (int request_player_no, IntPtr data, uint data_size) =>
            {
                m_in_ragearts[request_player_no] = true;

                StageRenderControl stage = UnityEngine.Object.FindObjectOfType<StageRenderControl>();
                if (stage != null)
                {
                    stage.Half();
                }
            }));

            // Clears the player's flag and stops that player's voice. The stage is lightened only
            // if the other player is not still in rage arts.
            m_hEventRegisters.Add(BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate("evt_ragearts_end", (int request_player_no, IntPtr data, uint data_size) =>
            {
                m_in_ragearts[request_player_no] = false;
                // 奥義キャラボイス停止を入れる。
                SoundCharacter.StopCharacterSound( request_player_no );

                if (!m_in_ragearts[0] && !m_in_ragearts[1])
                {
                    StageRenderControl stage = UnityEngine.Object.FindObjectOfType<StageRenderControl>();
                    if (stage != null)
                    {
                        stage.Lighten();
                    }
                }
            }));

            // 奥義チェイン中の場合のKO音を鳴らす
            m_hEventRegisters.Add(BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate("gamesys_ko", (int request_player_no, IntPtr data, uint data_size) =>
            {
                // Player numbers of 2 or more are ignored because m_in_ragearts has two entries.
                // The rage-art KO voice plays only when that player is still marked as in rage
                // arts.
                if (request_player_no >= 2)
                    return;
                if ( m_in_ragearts[request_player_no] )
                {
                    SoundCharacter.PlayBattleSound( request_player_no, "ragearts_ko", false );
                }
            }));

        }

        /// <summary>
        /// Entry point for outside code. state_init then waits each frame until the battle scene is
        /// loaded.
        /// </summary>
        public void Initialize()
        {
            m_update_func = state_init;
        }

        /// <summary>
        /// Idles the component: DUMMY mode, character sounds released, event pool destroyed and
        /// state_nop.
        /// </summary>
        public void Shutdown()
        {
            ShiftToIdle();
        }

        public Vector2 getMonitorSize()
        {
            return new Vector2(m_monitor_width, m_monitor_height);
        }

        /// <summary>
        /// Returns null for an out-of-range player number, or before the first updateBattleCore has
        /// filled that player's transforms.
        /// </summary>
        public BattleCore.Transform[] getPlayerTransform(int player_no)
        {
            if(player_no < 0 || player_no >= m_transform.Length)
            {
                return null;
            }
            return m_transform[player_no];
        }

        /// <summary>
        /// Life at or below 0 counts as dead. player_no is used as an index without a range check.
        /// </summary>
        public bool Check_player_dead(int player_no)
        {
            if(m_player[player_no].getLife() <= 0.0f)
            {
                return true;
            }
            return false;
        }

        public BattleCorePlayerInterface getPlayerInterface(int player_no)
        {
            if(player_no < 0 || player_no >= m_player.Length)
            {
                return null;
            }
            return m_player[player_no];
        }

        /// <summary>
        /// Builds a player's setup from raw IDs rather than a BattleContext and hands it to
        /// SetPlayerCharacter.
        /// </summary>
        public void SetCharaID(int player_no, int chara_id, int chara_var, uint[] item_list, ZalviDor.BattleCore.Constants.PlayerCharacterAttribute attr, float life, int deck_id
            , int rarity, int cpu_management_group_id, int cpu_action_set_id)
        {
            // The first fighter whose in-game ID matches supplies the slot ID. It stays -1 when
            // there is no match or no data store, and then the card lookup below is skipped.
            int chara_slot_id = -1;
            GameDataStore gds = GameDataStore.Instance;
            if (gds != null)
            {
                foreach (var f in gds.FighterMap.Values)
                {
                    if (chara_id == f.InGameId)
                    {
                        chara_slot_id = f.Id;
                        break;
                    }
                }

                // A character with no stored deck gets the default 1..9 / -1 table, and then up to
                // 9 cards of that fighter are copied in CardMap enumeration order. Slots left
                // unfilled keep their default values.
                if (!s_deck_data.ContainsKey(chara_id))
                {
                    int slot = 0;

                    /* 追加 */
                    s_deck_data.Add(chara_id, new int[,]
                    {
                        { 1,2,3,4,5,6,7,8,9 }, { -1,-1,-1,-1,-1,-1,-1,-1,-1},
                    });

                    /* 設定ゲームIDと配置の合致するものだけを設定 */
                    foreach (var c in gds.CardMap)
                    {
                        if (chara_slot_id == c.Value.FighterId)
                        {
                            s_deck_data[chara_id][0, slot] = c.Value.InGameId;
                            s_deck_data[chara_id][1, slot] = (int)c.Value.Category;
                            slot += 1; if (slot >= 9) { break; }
                        }
                    }
                }
            }

            // For each of the 9 deck slots, every card of the fighter is checked, and a matching
            // in-game ID fills that slot. With duplicate IDs the last match wins, and unmatched
            // slots stay default.
            DeckCardInfo[] cards = new DeckCardInfo[9];
            if (chara_slot_id >= 0)
            {
                for (int i = 0; i < 9; ++i)
                {
                    foreach (var c in gds.CardMap)
                    {
                        if( chara_slot_id == c.Value.FighterId )
                        {
                            if( s_deck_data[chara_id][0,i] == c.Value.InGameId )
                            {
                                /* マッチ。 */
                                CardDefinition dic = c.Value;
                                cards[i].card_id = (uint)dic.InGameId;
                                cards[i].mothead_name = dic.ScriptName;
                                cards[i].cool_time       = (int)dic.CoolDownUnits;
                                cards[i].rarity          = dic.Rarity;
                                cards[i].waza_type = (int)dic.Category;
                            }
                        }
                    }
                }
            }

            m_playerArg[player_no].player_no = player_no;
            m_playerArg[player_no].chara_id = chara_id;
            m_playerArg[player_no].chara_var = chara_var;
            m_playerArg[player_no].chara_attr = attr;

            m_playerArg[player_no].cpu_management_group_id = cpu_management_group_id;
            m_playerArg[player_no].cpu_action_set_id = cpu_action_set_id;

            m_playerArg[player_no].buff_index = 0;
            // Rarity is clamped to 1..4, so 0 becomes 1 and 7 becomes 4. A clamped rarity of 1
            // allows 2 usable cards, and anything higher allows 3.
            rarity = Math.Max(1, Math.Min(4, rarity));
            m_playerArg[player_no].chara_rarity = rarity;
            m_playerArg[player_no].life = life;
            m_playerArg[player_no].life_max = life;
            m_playerArg[player_no].rage_bonus = 5;
            m_playerArg[player_no].level = 1;
            m_playerArg[player_no].usable_card_num = rarity < 2 ? 2 : 3;
            // Names are "Player 1" and "Player 2" for player numbers 0 and 1.
            m_playerArg[player_no].name = string.Format("Player {0}", player_no + 1);
            m_playerArg[player_no].card_info = cards;
            m_playerArg[player_no].settings = "[]";
            m_playerArg[player_no].hidden_settings = "[]";
            // Only the first entry of item_list is copied into the 17-slot equipment list.
            m_playerArg[player_no].equip_item_list = new uint[17];
            m_playerArg[player_no].equip_item_list[0] = item_list[0];

            SetPlayerCharacter(ref m_playerArg[player_no]);
        }

        /// <summary>
        /// Builds a player's setup from the BattleContext fighter and deck, then hands it to
        /// SetPlayerCharacter.
        /// </summary>
        public void SetCharaInfo(int player_no, BattleContext context)
        {
            FighterContext fctx = context.Fighters[player_no];
            FighterInfo finfo = fctx.Fighter;
            var chara_id = finfo.FighterDefinition.InGameId;

            DeckCardInfo[] cards = new DeckCardInfo[9];
            DeckInfo dinfo = context.Fighters[player_no].Deck;
            if (dinfo != null && dinfo.Cards != null)
            {
                // At most the first 9 deck cards are copied, in deck order. A shorter or missing
                // deck leaves the remaining slots at default values.
                int count = Math.Min(9, dinfo.Cards.Count);
                for (int i=0; i<count; ++i)
                {
                    cards[i].card_id = (uint)dinfo.Cards[i].CardDefinition.InGameId;
                    cards[i].mothead_name = dinfo.Cards[i].CardDefinition.ScriptName;
                    cards[i].cool_time       = dinfo.Cards[i].CardDefinition.CoolDownUnits;
                    cards[i].rarity          = dinfo.Cards[i].CardDefinition.Rarity;
                    cards[i].waza_type       = (int)dinfo.Cards[i].CardDefinition.Category;
                    cards[i].level           = dinfo.Cards[i].CardDefinition.Level;
                    cards[i].buff_index      = 0;

                }
            }

            m_playerArg[player_no].player_no = player_no;
            m_playerArg[player_no].chara_id = chara_id;
            m_playerArg[player_no].chara_var = finfo.FighterDefinition.CostumeId;
            // The element enum is shifted up by one into the attribute enum, so element value 0
            // becomes attribute value 1.
            m_playerArg[player_no].chara_attr = (ZalviDor.BattleCore.Constants.PlayerCharacterAttribute)((int)finfo.FighterDefinition.Element + 1);
            // Fighter rarity is offset by one, so a stored rarity of 0 becomes 1. That result then
            // gives 2 usable cards, and any higher rarity gives 3.
            m_playerArg[player_no].chara_rarity = 1 + finfo.FighterRarity;
            m_playerArg[player_no].buff_index = 0;
            m_playerArg[player_no].level = finfo.FighterLevel;
            m_playerArg[player_no].life = finfo.FighterHPCurrent;
            m_playerArg[player_no].life_max = finfo.FighterHPMax;
            m_playerArg[player_no].name = finfo.FighterDefinition.Name;
            m_playerArg[player_no].rage_bonus = 5;
            m_playerArg[player_no].usable_card_num = m_playerArg[player_no].chara_rarity < 2 ? 2 : 3;
            m_playerArg[player_no].card_info = cards;
            m_playerArg[player_no].settings = finfo.SerializeRegularMasteryNodes();
            m_playerArg[player_no].hidden_settings = finfo.SerializeHiddenMasteryNodes();

            m_playerArg[player_no].cpu_management_group_id = fctx.GetAIManagementId();
            m_playerArg[player_no].cpu_action_set_id = fctx.GetAIActionId();
            m_playerArg[player_no].equip_item_list = new uint[17];
            // Only the first accessory is passed on, and only when the list exists and is not
            // empty.
            if (finfo.AccessoryIDs != null && finfo.AccessoryIDs.Count > 0)
            {
                m_playerArg[player_no].equip_item_list[0] = finfo.AccessoryIDs[0];
            }

            SetPlayerCharacter(ref m_playerArg[player_no]);
        }

        public void SetStage(string stage, int buff_index)
        {
            this.stage_name = stage;
            int id;
            // The ID is parsed from the characters after the first, so "X12" sends stage 12. For
            // an empty or unparsable name the stored name still changes, but the engine is not
            // told.
            if (!string.IsNullOrEmpty(stage) && Int32.TryParse(stage.Substring(1), out id))
            {
                EngineEvent.SetStage(id, buff_index);
            }
        }

        /// <summary>
        /// Sends the mode to the engine and keeps a local copy that the states and Update branch
        /// on.
        /// </summary>
        public void SetGameMode(GameMode mode)
        {
            UnityEngine.Debug.Log("FFF_SetGameMode_" + mode);
            Engine.SetGameMode(mode);
            m_game_mode = mode;
        }

        public GameMode GetGameMode()
        {
            return m_game_mode;
        }

        /// <summary>
        /// Resets load flags, starts script loading and activates the battle scene if it is loaded.
        /// The state is then chosen by game mode.
        /// </summary>
        public void StartBattle()
        {
            BCInterfaceUnity.GetInstance().resetLoadFlag();
            StartLoadMothead();

            // SetGameModeより手前にもってきた
            UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName("GameModeBattle");
            if( scene.isLoaded ){
                UnityEngine.SceneManagement.SceneManager.SetActiveScene(scene);
            }

            switch (m_game_mode)
            {
            // The technique viewer and initialization modes get their own waiting states and skip
            // the battle UI setup.
            case GameMode.GAMEMODE_REPLAY_WAZA:
                m_update_func = state_wazaview_start_wait;
                break;
            case GameMode.GAMEMODE_INITIALIZE:
                m_update_func = state_wait_init;
                break;
            // Normal battles build the UI and then run state_wait_opponent once at once, so the
            // engine is also ticked in this frame.
            default:
                initializeForBattle();

                m_update_func = state_wait_opponent;
                state_wait_opponent();
                break;
            }

            /* 10705 大型セリフ撮影用の特別処理 */
            ThirdDimensionUIService uicontroller = ThirdDimensionUIService.Instance;
            // The 3D UI camera is active only in technique-viewer replay and is switched off in
            // every other mode.
            if ( uicontroller != null )
            {
                UnityEngine.Camera uicam = uicontroller.ThirdDimensionCamera;
                if ( uicam != null )
                {
                    GameObject cam = (GameObject)uicam.gameObject;
                    if ( m_game_mode == GameMode.GAMEMODE_REPLAY_WAZA )
                    {
                        cam.SetActiveSafe( true );
                    }
                    else
                    {
                        cam.SetActiveSafe( false );
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides the battle, deck and rival-deck UI parts together. The flag is stored
        /// even before a controller exists.
        /// </summary>
        public void SetUIVisible( bool visible )
        {
            m_ui_visible = visible;

            if(m_ui_controller != null)
            {
                m_ui_controller.EnableComponent(BattleUIView.BattleUIComponent.Battle, m_ui_visible);
                m_ui_controller.EnableComponent(BattleUIView.BattleUIComponent.Deck, m_ui_visible);
                m_ui_controller.EnableComponent(BattleUIView.BattleUIComponent.RivalDeck, m_ui_visible);
            }
        }

        /// <summary>
        /// Does nothing without a UI controller. The key is set only when showing, and hiding just
        /// disables the subtitle part.
        /// </summary>
        public void SetSubtitle(bool visible, string StringID = "")
        {
            if( m_ui_controller == null )
            {
                return;
            }

            if(visible)
            {
                m_ui_controller.View.Subtitle.SetKey(StringID);
            }

            m_ui_controller.EnableComponent(BattleUIView.BattleUIComponent.Subtitle, visible);
        }

        public void OnCardAppeared(int player_no, int index)
        {
            ZalviDor.Common.AudioService.Instance.PlaySystemSE("card_turn");
        }

        /// <summary>
        /// Index 99 plays the charge-complete sound; every other index plays the card-turn sound.
        /// </summary>
        public void OnCardOpened(int player_no, int index)
        {
            if( index == 99 )
            {
                ZalviDor.Common.AudioService.Instance.PlaySystemSE("card_chrg_comp");
            }
            else
            {
                ZalviDor.Common.AudioService.Instance.PlaySystemSE("card_turn");
            }
        }

        /// <summary>
        /// Index 99 reaches the battle view and plays the special-attack sound only for the local
        /// player. Other indexes place the card on whichever deck matches the player.
        /// </summary>
        public void OnCardUsed(int player_no, int index)
        {
            if( index == 99 )
            {
                if( player_no == my_player_no )
                {
                    m_ui_controller.View.Battle.UseCard(index);
                    ZalviDor.Common.AudioService.Instance.PlaySystemSE("sp_start");
                }
            }
            else
            {
                UI_WazaCardDeck deck = m_ui_controller.View.WazaCardDeck;
                UI_RivalWazaCardDeck rdeck = m_ui_controller.View.RivalWazaCardDeck;
                if( deck != null && player_no == my_player_no )
                {
                    deck.PutCard( index );
                    ZalviDor.Common.AudioService.Instance.PlaySystemSE( "card_start" );
                    // The rush count is clamped to at most 9 and formatted with D2: a count of 12
                    // plays "waza_rash09", 3 plays "waza_rash03", and 0 plays no rush sound.
                    int frame = m_wazarush_count[my_player_no];
                    if( frame > 9 )
                    {
                        frame = 9;
                    }
                    if( frame >= 1 )
                    {
                        ZalviDor.Common.AudioService.Instance.PlaySystemSE("waza_rash" + frame.ToString("D2"));
                    }
                }
                if( rdeck != null && player_no == rival_player_no )
                {
                    rdeck.PutCard( index );
                }
            }
        }

        public void OnCardHitted(int player_no, int count)
        {
        }

        /// <summary>
        /// Values of 3 or less are picked up by state_battle on its next run and trigger the KO
        /// sequence.
        /// </summary>
        public void SetResult(int result)
        {
            m_result = result;
        }

        /// <summary>
        /// The position is updated on every call while the pointer is active in the hierarchy.
        /// Touch events fire only on a change of state.
        /// </summary>
        public void SetPointer(Vector2 pos, bool touched)
        {
            UI_Pointer pointer = (m_ui_controller != null ? m_ui_controller.View.Pointer : null);
            if(pointer != null && pointer.gameObject.activeInHierarchy)
            {
                pointer.SetPosition(pos);
                if(m_touched != touched)
                {
                    m_touched = touched;
                    if(m_touched)
                    {
                        pointer.TouchDown();
                    }
                    else
                    {
                        pointer.TouchUp();
                    }
                }
            }
        }

        public void SetCardGuideEnable(bool enable)
        {
            m_cardguide_enable = enable;
        }

        public void SetDamageDisplayEnable(int player_no, bool enable)
        {
            m_damagedisplay_enable[player_no] = enable;
        }

        /// <summary>
        /// Player numbers outside 0..1 are ignored. The given array is stored by reference.
        /// </summary>
        public void SetCustmizeItem(int player_no, uint[] item_list)
        {
            if (player_no < 0 || 2 <= player_no)
            {
                return;
            }
            m_equip_items[player_no] = item_list;
        }

        /// <summary>
        /// Gets the "pBattleUI" panel, initialises it with the context (null without a
        /// BindingService) and shows it. The pointer is enabled, the battle parts stay hidden until
        /// evt_ui_show, and rage-art flags are reset.
        /// </summary>
        private void initializeForBattle()
        {
            BattleContext context = BindingService.HasInstance ? BindingService.Instance.Context : null;

            // UI初期化
            m_ui_controller = ViewManager.Instance.GetPanel("pBattleUI").GetComponent<BattleUIController>();
            m_ui_controller.InitializeComponents(context);
            ViewManager.Instance.ShowPanel("pBattleUI");


            m_ui_controller.EnableComponent(BattleUIView.BattleUIComponent.Pointer, true);
            SetUIVisible(false);

            m_in_ragearts[0] = false;
            m_in_ragearts[1] = false;

        }

        /// <summary>
        /// 3Dフィールドへのカメラを新規でバトルサービスへ登録する
        /// </summary>
        private void registerCamerasAfterLoad()
        {
            // Registers the battle and cinematic cameras found by object name once the battle
            // scene has loaded.
            registerCamera(CameraService.eCameraType.Battle, "Main Camera");
            registerCamera(CameraService.eCameraType.InGameCinematic, "Cinematic Camera");
        }

        /// <summary>
        /// 直接指定した3Dフィールドへのカメラを新規でバトルサービスへ登録する
        /// </summary>
        private void registerCamera(CameraService.eCameraType cameraType, string cameraName)
        {
            // Registers nothing if the service already holds a camera of this type. Otherwise the
            // first Camera under the named object is registered, if that object exists.
            UnityEngine.Camera camera = CameraService.Instance.GetCamera( cameraType );
            if (camera == null)
            {
                GameObject go = GameObject.Find(cameraName);
                if (go != null)
                {
                    CameraService.Instance.RegisterCamera(cameraType, go.GetComponentInChildren<UnityEngine.Camera>());
                }
            }
        }

        /// <summary>
        /// The first flag passed to UnloadFightScene is true only for Regular fights.
        /// </summary>
        private void unloadFightScene()
        {
            BindingService bindingService = BindingService.Instance;
            bindingService.UnloadFightScene(
                bindingService.Context.BattleType == BattleContext.FightType.Regular,
                true, null);
        }

        /// <summary>
        /// Pushes pause and time scale from the context, ticks the engine, then gathers per-player
        /// damage, transforms, model visibility, speed and pause state.
        /// </summary>
        private void updateBattleCore()
        {
            BattleContext context = BindingService.HasInstance ? BindingService.Instance.Context : null;
            float deltaTime = Time.deltaTime;

            if (context != null)
            {
                EngineEvent.SetPause(context.PauseInGame);
                GameInfoInterface.SetGameSpeed(context.InGameTimeScale);
            }

            bool isFirstTick = false;
            // Damage lists are reset once per frame, not per sub-step, so they hold every hit from
            // this frame.
            foreach(List<int> damages in m_damage_array)
            {
                damages.Clear();
            }

            // The frame time is split into 1/60 s steps with the remainder as a last shorter step:
            // 0.04 s gives steps of 0.016666668, 0.016666668 and about 0.0066667. A zero delta
            // runs no tick. The flag passed is false only on the first step of each frame.
            while(deltaTime > 0.0f)
            {
                if(deltaTime >= 0.016666668f)
                {
                    Engine.Tick(0.016666668f, isFirstTick);
                }
                else
                {
                    Engine.Tick(deltaTime, isFirstTick);
                }
                deltaTime -= 0.016666668f;
                isFirstTick = true;

                for(int i = 0; i < 2; ++i)
                {
                    int[] damages = m_player[i].getDamageArray();
                    if(damages.Length > 0)
                    {
                        m_damage_array[i].AddRange(damages);
                    }
                }
            }

            // Transforms are read once, after all sub-steps, so they show the engine state at the
            // end of the frame.
            m_player[0].getCharacterTransform(ref m_transform[0]);
            m_player[1].getCharacterTransform(ref m_transform[1]);

            BCInterfaceUnity bc_interface = BCInterfaceUnity.GetInstance();
            if (bc_interface != null)
            {
                for (int i = 0; i < 2; i++)
                {
                    bc_interface.setCharaModelEnable(i, m_player[i].getModelVisible());
                }
            }

            //シェーダーパラメータ用
            game_speed = GameInfoInterface.GetGameSpeed();
            // Speed and pause are cached here for GetGameSpeed and IsGamePaused. The light locator
            // below advances by the real frame time, not by engine steps.
            is_game_pause = (GameInfoInterface.IsGamePaused() != 0);

            // ライトロケータ計算処理
            LightLocatorSetting.UpdateLocator(Time.deltaTime);
        }

        /// <summary>
        /// Returns the engine game speed cached at the last updateBattleCore, initially 1.
        /// </summary>
        public float GetGameSpeed()
        {
            return game_speed;
        }

        /// <summary>
        /// Returns the pause state cached at the last updateBattleCore.
        /// </summary>
        public bool IsGamePaused()
        {
            return is_game_pause;
        }

        public bool IsEffectDeleteRequested()
        {
            return m_request_effect_delete;
        }

        /// <summary>
        /// Pushes light parameters to each character model that exists and has a SetLight
        /// component.
        /// </summary>
        private void ApplyCharacterLight()
        {
            for( int plno = 0; plno < 2; ++plno )
            {
                GameObject ch_obj = BCInterfaceUnity.GetInstance().getCharaModel( plno );
                if( ch_obj != null )
                {
                    SetLight script = ch_obj.GetComponent<SetLight>();
                    if (script)
                    {
                        script.ApplyLightParameter( plno );
                    }
                }
            }
        }

        /// <summary>
        /// DUMMY mode makes Update skip its end check. state_nop keeps the engine ticking while
        /// nothing else happens.
        /// </summary>
        private void ShiftToIdle()
        {
            SetGameMode(GameMode.GAMEMODE_DUMMY);
            SoundCharacter.ReleaseCharacterSound(0);
            SoundCharacter.ReleaseCharacterSound(1);

            GameObject depot = GameObject.Find("EventDepot");
            if( depot )
            {
                EventActionTableDepot df = depot.GetComponent<EventActionTableDepot>();
                df.DestroyPool();
            }

            m_update_func = state_nop;
        }

        /// <summary>
        /// Marks the fight inactive and writes each fighter's life, truncated to an int, into the
        /// context: 37.8 is stored as 37. At most min(fighter count, 2) entries are written.
        /// Results are then built from the engine play log, the battle duration is copied in, and
        /// the results are stored on the service.
        /// </summary>
        public void CalculateResults()
        {
            BindingService bindingService = BindingService.Instance;
            if( bindingService != null )
            {
                BattleContext battleContext = bindingService.Context;
                battleContext.FightActive = false;

                for( int i = 0; i < battleContext.Fighters.Count && i < m_player.Length; ++i )
                {
                    battleContext.SetPersistentHealth( i, ( int )m_player[i].getLife() );
                }

                GamePlayLog playlog;
                GameInfoInterface.GetGamePlayLog( out playlog );
                BattleResults results = new BattleResults( battleContext, playlog );
                results.CalculateResults();

                results.BattleDuration = battleContext.BattleDuration;
                bindingService.SetResults( results );
            }
        }

        /// <summary>
        /// Raises the effect-delete flag and returns to state_wait, which shows the next round's
        /// intro once Battle_Start is set.
        /// </summary>
        public void goto_next_round()
        {
            m_request_effect_delete = true;
            m_update_func = state_wait;
        }

        /* ---------- ステート ---------- */
        private void state_init()
        {
            // Nothing happens until the GameModeBattle scene is loaded. Without a BindingService
            // this state repeats every frame.
            if(UnityEngine.SceneManagement.SceneManager.GetSceneByName("GameModeBattle").isLoaded == false)
            {
                // バトルシーン読込/セットアップ完了まではフレームアップを抑制する
                return;
            }

            if (m_game_mode == GameMode.GAMEMODE_COM_BATTLE)
            {
                BluetoothInterface.SetDelegate_OnErrorDialogShown(BluetoothController.Instance.ShowBattleError);
            }

            if (BindingService.HasInstance)
            {
                BattleContext battleContext = BindingService.Instance.Context;
                BCInterfaceUnity.GetInstance().BattleContext = battleContext;
                // Regular fights use BATTLE mode unless COM battle was already chosen. Tutorials
                // use replay-battle mode. Initialization sets no characters, and any other fight
                // type is a technique viewer with player 0 only.
                if (battleContext.BattleType == BattleContext.FightType.Regular)
                {
                    if(m_game_mode != GameMode.GAMEMODE_COM_BATTLE)
                    {
                        SetGameMode(GameMode.GAMEMODE_BATTLE);
                    }

                    // Data Store version
                    SetCharaInfo(0, battleContext);
                    SetCharaInfo(1, battleContext);
                    SetStage(battleContext.StageName, 0);
                }
                else if (battleContext.BattleType == BattleContext.FightType.Tutorial)
                {
                    SetGameMode( GameMode.GAMEMODE_REPLAY_BATTLE );

                    SetCharaInfo(0, battleContext);
                    SetCharaInfo(1, battleContext);
                    SetStage(battleContext.StageName, 0);
                }
                else if (battleContext.BattleType == BattleContext.FightType.Initialization)
                {
                    SetGameMode(GameMode.GAMEMODE_INITIALIZE);
                }
                else
                {
                    SetGameMode(GameMode.GAMEMODE_REPLAY_WAZA);
                    SetCharaInfo(0, battleContext);
                }
                // Environment data goes to the engine before StartBattle, which replaces this
                // state.
                EngineEvent.SetGameEnv(battleContext.Origin, (int)battleContext.BattleDuration);

                StartBattle();
            }

        }

        /// <summary>
        /// Waits for Load_Start, then rebuilds the player wrappers and reads the local player
        /// number and character IDs from the engine. COM battles also copy rarity and maximum life
        /// from the engine. After preloading events and voices, the state moves to state_load_wait.
        /// </summary>
        private void state_wait_opponent()
        {
            updateBattleCore();

            if(BCInterfaceUnity.GetInstance().Load_Start)
            {
                m_player[0] = new BattleCorePlayerInterface(0);
                m_player[1] = new BattleCorePlayerInterface(1);

                my_player_no = Engine.GetMyPlayerNo();

                chara_1p = m_player[0].getCharacterID();
                chara_2p = m_player[1].getCharacterID();
                m_playerArg[0].chara_id = chara_1p;
                m_playerArg[1].chara_id = chara_2p;
                if (m_game_mode == GameMode.GAMEMODE_COM_BATTLE)
                {
                    m_playerArg[0].chara_rarity = m_player[0].getRarity();
                    m_playerArg[1].chara_rarity = m_player[1].getRarity();
                    m_playerArg[0].life_max = m_player[0].getLifeMax();
                    m_playerArg[1].life_max = m_player[1].getLifeMax();
                }

                GameObject depot = GameObject.Find("EventDepot");
                if( depot )
                {
                    EventActionTableDepot df = depot.GetComponent<EventActionTableDepot>();
                    df.Preload();
                }

                // キャラボイス再生のセットアップ
                SoundCharacter.LoadCharacterSound(chara_1p, 0);
                SoundCharacter.LoadCharacterSound(chara_2p, 1);
                SoundCharacter.SetVoiceTableList(VoiceList);
                

                m_update_func = state_load_wait;
            }
        }

        /// <summary>
        /// Builds a display-only FighterInfo by matching both in-game ID and costume. With no
        /// match, names are empty and the ID is 0. Rarity is stored one lower, so 3 becomes 2,
        /// which reverses the +1 in SetCharaInfo.
        /// </summary>
        public static Jalrivia.GameSystem.FighterInfo GenerateFighterInfo(int fighterId, int startingHealth, int rarity, int costumeId, string name)
        {
            GameDataStore dataStore = GameDataStore.Instance;
            FighterDefinition outFighter = dataStore.FighterMap.Values.FirstOrDefault(f => f.InGameId == fighterId && f.CostumeId == costumeId);
            Fighter_DAL data = new Fighter_DAL()
            {
                name = outFighter == null ? string.Empty : outFighter.Name,
                displayNameShort = outFighter == null ? string.Empty : outFighter.DisplayNameShort,
                displayNameLong = outFighter == null ? string.Empty : outFighter.DisplayNameLong,
                _id = (outFighter == null ? 0 : outFighter.Id),
                inGameId = fighterId,
                costumeId = costumeId,
                rarity = rarity - 1,
                startHealth = startingHealth,
                shortRangeTapCombo = new System.Collections.Generic.List<float>(),
                longRangeTapCombo = new System.Collections.Generic.List<float>()
            };
            FighterDefinition fighterDefn = new FighterDefinition(data);
            return new FighterInfo(fighterDefn, FighterInfo.AgentTypes.Display);
        }

        /// <summary>
        /// Builds a DeckInfo for a character from the card data, its stored deck table or
        /// placeholders.
        /// </summary>
        public static DeckInfo BuildDeck(int inGameId)
        {
            GameDataStore dataStore = GameDataStore.Instance;

            var outFighter = dataStore.FighterMap.Values.FirstOrDefault(f => f.InGameId == inGameId);
            var outGameId = (outFighter == null ? -1 : outFighter.Id);
            // The deck size comes from the MAX_NUM_CARDS_IN_DECK constant. A fighter that is not
            // found gives slot ID -1, so fightermap holds only cards with that FighterId.
            var CARD_LIMIT = (int)GameDataStore.Instance.ConstantsFloatMap["MAX_NUM_CARDS_IN_DECK"].Value;

            DeckInfo deckInfo = new DeckInfo();
            List<CardInfo> cards = new List<CardInfo>();

            List<CardDefinition> fightermap = dataStore.CardMap.Values.Where(v => v.FighterId == outGameId).ToList();

            // fightermapが無い場合はデフォルトのカード非表示、すり抜けが発生したため、内部特殊対応
            if (!s_deck_data.ContainsKey(inGameId)
                && fightermap.Count > 0)
            {
                // With no stored deck and at least one card, every rarity-0 card of the fighter is
                // added in map order, and no deck table is created.
                for (int i = 0; i < fightermap.Count; ++i)
                {
                    if (fightermap[i].Rarity == 0)
                    {
                        cards.Add(new CardInfo(fightermap[i]));
                    }
                }

            }
            else
            {
                // This branch runs when a deck table exists, or when the fighter has no cards. A
                // missing table is first created with default values.
                if (!s_deck_data.ContainsKey(inGameId))
                {
                    //追加
                    s_deck_data.Add(inGameId, new int[,]
                    { { 1,2,3,4,5,6,7,8,9 }, { -1,-1,-1,-1,-1,-1,-1,-1,-1 } });
                }

                int[,] temp = s_deck_data[inGameId];

                // Because the no-table case with cards was handled above, the table is always
                // stored here. For each of the first CARD_LIMIT slots, every card with a matching
                // ID is added, so unmatched slots add nothing and duplicate IDs add several cards.
                if (fightermap.Count > 0)
                {
                    for (int j = 0; j < CARD_LIMIT; ++j)
                    {
                        for (int i = 0; i < fightermap.Count; ++i)
                        {
                            CardDefinition dic = fightermap[i];
                            if (temp[0,j] == dic.InGameId)
                            {
                                /* マッチ。 */
                                cards.Add(new CardInfo(dic));
                            }
                        }
                    }
                }
                else
                {
                    // With no cards, placeholder cards are made from the table's IDs. The script
                    // name is "skill_" plus the ID, so default ID 4 gives "skill_4".
                    for (int i = 0; i < CARD_LIMIT; ++i)
                    {
                        Card_DAL tdr = new Card_DAL();
                        tdr.inGameId = temp[0,i];
                        tdr.imageName = "WIPIcon";
                        tdr.cardCategory = "Strike";
                        tdr.scriptName = "skill_" + tdr.inGameId;
                        CardDefinition dic = new CardDefinition(tdr);
                        cards.Add(new CardInfo(dic));
                    }
                }
            }

            deckInfo.AddCards(cards);
            return deckInfo;
        }

        /// <summary>
        /// Keeps ticking until loading completes, fires OnLoadComplete once and moves on.
        /// </summary>
        private void state_load_wait()
        {
            updateBattleCore();

            if(BCInterfaceUnity.GetInstance().Load_Complete == false)
            {
                return;
            }

            if (OnLoadComplete != null)
            {
                OnLoadComplete();
            }

            m_update_func = state_makuai_wait;
        }

        /// <summary>
        /// Runs for a single frame and then moves to state_wait.
        /// </summary>
        private void state_makuai_wait()
        {
            updateBattleCore();
            FinishMakuai();

            registerCamerasAfterLoad();

            // For any local player other than 0, the STG_CENTER object is rotated 180 degrees
            // about its own Y axis.
            if (my_player_no != 0)
            {
                GameObject stage_center = GameObject.Find("STG_CENTER");
                if(stage_center != null)
                {
                    stage_center.transform.Rotate(0.0f, 180.0f, 0.0f, Space.Self);
                }
            }

            BattleContext battleContext = BindingService.HasInstance ? BindingService.Instance.Context : null;
            // Each context fighter is given its character model and player wrapper, indexed by
            // engine player number.
            for( int plNo = 0; plNo < 2; ++plNo )
            {
                GameObject ch_obj = BCInterfaceUnity.GetInstance().getCharaModel( plNo );
                if( battleContext != null )
                {
                    battleContext.Fighters[plNo].InGameFighter = ch_obj;
                    battleContext.Fighters[plNo].SetInGameFighter(m_player[plNo]);
                }
            }
            ApplyCharacterLight();

            UI_Battle uiBattle = m_ui_controller.View.Battle;
            // UI slot 0 always shows the local player and slot 1 the rival. Pause is enabled
            // without a context or for Regular fights.
            uiBattle.SetPlayerInfo(0, ref m_playerArg[my_player_no]);
            uiBattle.SetPlayerInfo(1, ref m_playerArg[rival_player_no]);
            uiBattle.EnablePause(battleContext == null || battleContext.BattleType == BattleContext.FightType.Regular);

            m_ui_controller.View.Battle.SetTime(GameInfoInterface.GetBattleTime());
            // Rage flags and all 4 buff slots on each side are reset to empty before the round
            // starts.
            for(int i = 0; i < 2; ++i)
            {
                m_raged[i] = false;
                uiBattle.SetRage(i, m_raged[i]);

                var buff_info = new BattleCorePlayerInterface.BuffInfo();
                for (int j = 0; j < 4; ++j)
                {
                    uiBattle.SetBuffInfo(i, j, buff_info);
                }
            }

            m_spattack_enabled = false;
            m_ui_controller.View.Battle.SetSPAttackEnable(m_spattack_enabled);

            m_update_func = state_wait;
        }

        /// <summary>
        /// Waits for Battle_Start, then builds both card decks and shows the round intro image and
        /// voice.
        /// </summary>
        private void state_wait()
        {
            updateBattleCore();
            if(BCInterfaceUnity.GetInstance().Battle_Start == false)
            {
                return;
            }

            // サブタイトルを消す。
            m_ui_controller.EnableComponent(BattleUIView.BattleUIComponent.Subtitle, false);

            UI_WazaCardDeck deck = m_ui_controller.View.WazaCardDeck;
            deck.Create(0, m_playerArg[my_player_no].chara_id, m_player[my_player_no].getWazaCardNum(), m_cardguide_enable);

            UI_RivalWazaCardDeck rdeck = m_ui_controller.View.RivalWazaCardDeck;
            rdeck.Create(1, m_playerArg[rival_player_no].chara_id, m_player[rival_player_no].getWazaCardNum());

            BattleUIView.BattleUIComponent cid = BattleUIView.BattleUIComponent.FightImage;
            string se_cue = "syvo_round01";

            // COM battles show win counts and pick the image from the round number: 1 gives round
            // 2, 2 gives the final round, and any other value gives round 1.
            if(m_game_mode == GameMode.GAMEMODE_COM_BATTLE)
            {
                UI_Battle uib = m_ui_controller.View.Battle;
                uib.SetWinCount(0, m_player[my_player_no].getWinRoundCount());
                uib.SetWinCount(1, m_player[rival_player_no].getWinRoundCount());

                int round = GameInfoInterface.GetRoundNo();
                switch (round)
                {
                default: cid = BattleUIView.BattleUIComponent.FightRound1Image; se_cue = "syvo_round01"; break;
                case 1: cid = BattleUIView.BattleUIComponent.FightRound2Image; se_cue = "syvo_round02"; break;
                case 2: cid = BattleUIView.BattleUIComponent.FightFinalRoundImage; se_cue = "syvo_fnl_round"; break;
                }
            }
            else if (BindingService.HasInstance)
            {
                BattleContext battleContext = BindingService.Instance.Context;
                // Challenge fights with Origin 1 pick the image from the defender index 0..2.
                // Other indexes keep the plain fight image and the round-one cue.
                if(battleContext.Origin == 1 && battleContext.ChallengeInfo != null)
                {
                    switch (battleContext.ChallengeInfo.DefenderIndex)
                    {
                    case 0: cid = BattleUIView.BattleUIComponent.FightDojo1stImage; se_cue = "syvo_1st_btl"; break;
                    case 1: cid = BattleUIView.BattleUIComponent.FightDojo2ndImage; se_cue = "syvo_2nd_btl"; break;
                    case 2: cid = BattleUIView.BattleUIComponent.FightDojoFinalImage; se_cue = "syvo_fnl_btl"; break;
                    }
                }

                // The battle clock is reset here; state_battle adds to it each frame.
                battleContext.BattleDuration = 0.0f;
                battleContext.FightActive = true;
            }

            // The image is disabled before being enabled so its animation restarts even if it is
            // already visible.
            m_ui_controller.EnableComponent( cid, false );
            m_ui_controller.EnableComponent( cid, true );

            // SEを鳴らす
            if (se_cue != null)
            {
                ZalviDor.Common.AudioService.Instance.PlaySystemSE(se_cue);
            }

            // Invoke calls the method by its string name, so renaming PlaySystemSE_Fight would
            // break the delayed fight cue.
            Invoke("PlaySystemSE_Fight", 1.5f); //アニメ自体のウェイトは演出班側で
            
            // Clearing m_result to 99 keeps state_battle from acting on the previous round's
            // outcome.
            m_request_effect_delete = false;

            m_result = 99;
            m_update_func = state_battle;
        }

        private void state_battle()
        {
            updateBattleCore();

            // Loop index i is the UI slot. plNo maps slot 0 to the local player and slot 1 to the
            // rival.
            for(int i = 0; i < 2; ++i)
            {
                int plNo = my_player_no;
                if(i >= 1)
                {
                    plNo = rival_player_no;
                }

                float hp = m_player[plNo].getLife();
                if(hp < 0)
                {
                    hp = 0;
                }
                // Negative life is clamped to 0 before the ratio is taken: 450 of 1000 gives 0.45.
                float life_par = hp / m_playerArg[plNo].life_max;

                UI_Battle uib = m_ui_controller.View.Battle;
                uib.SetLife(i, life_par);

                // Rage is acted on only when it first appears in a round: the effect event, the
                // icon and the sound fire once, then m_raged blocks repeats.
                bool rage = m_player[plNo].isRage();
                if(rage == true && m_raged[i] == false)
                {
                    BCEventDispatcherUnity ed = BCEventDispatcherUnity.GetInstance();
                    if (ed != null)
                    {
                        ed.DispatchEvent("EV_EF_RAGE", plNo, IntPtr.Zero, 0, BCEventDispatcherUnity.enEventType.EventBattle, 0);
                    }
                    uib.SetRage(i, true);
                    m_raged[i] = true;
                    ZalviDor.Common.AudioService.Instance.PlaySystemSE("se_rage");
                }
                // At zero life the rage icon is hidden, but m_raged stays set, so rage cannot
                // trigger again this round.
                if(m_raged[i] == true && life_par <= 0.0f)
                {
                    uib.SetRage(i, false);
                }

                m_combo_count[plNo] = m_player[plNo].getChainNum();
                uib.SetComboCount(i, m_combo_count[plNo]);

                m_wazarush_count[plNo] = m_player[plNo].getWazaRushNum();
                uib.SetWazaRushCount(i, m_wazarush_count[plNo]);

                for (int ci = 0; ci < 4; ++ci)
                {
                    BattleCorePlayerInterface.BuffInfo info = m_player[plNo].getBuffInfo(ci);
                    uib.SetBuffInfo(i, ci, info);
                }
            }

            // The local deck gets full card details and a charge ratio from point over point_max.
            UI_WazaCardDeck deck = m_ui_controller.View.WazaCardDeck;
            if(deck != null)
            {
                int count = m_player[my_player_no].getWazaCardNum();
                for(int i = 0; i < count; ++i)
                {
                    BattleCorePlayerInterface.WazaCardInfo info = m_player[my_player_no].getWazaCardInfo(i);
                    if(info != null)
                    {
                        deck.SetCardInfo(i, (int)info.id, (float)info.point / info.point_max, info.waza_type, info.rarity, info.guide, (info.precede_frame > 0.0f));
                    }
                }
            }

            UI_RivalWazaCardDeck rdeck = m_ui_controller.View.RivalWazaCardDeck;
            if(rdeck != null)
            {
                int count = m_player[rival_player_no].getWazaCardNum();
                for(int i = 0; i < count; ++i)
                {
                    BattleCorePlayerInterface.WazaCardInfo info = m_player[rival_player_no].getWazaCardInfo(i);
                    if(info != null)
                    {
                        // Rival cards receive only the charge ratio, with ID 0 and type -1 in
                        // place of the real details.
                        rdeck.SetCardInfo(i, 0, (float)info.point / info.point_max, -1);
                    }
                }
            }

            // Special attack counts as ready when its maximum is at least 0 and the current points
            // have reached it. The UI is updated only when this changes.
            bool spattack_enabled = ( ( m_player[my_player_no].getSpecialAttackPointMax() >= 0 )
                && ( m_player[my_player_no].getSpecialAttackPoint() >= m_player[my_player_no].getSpecialAttackPointMax() ) );
            if(m_spattack_enabled != spattack_enabled)
            {
                m_spattack_enabled = spattack_enabled;
                m_ui_controller.View.Battle.SetSPAttackEnable(m_spattack_enabled);
            }

            // バトル時間計測
            if (BindingService.HasInstance)
            {
                // The battle duration accumulates real frame time, not engine time.
                BindingService.Instance.Context.BattleDuration += Time.deltaTime;
            }

            m_ui_controller.View.Battle.SetTime(GameInfoInterface.GetBattleTime());

            // Values above 3, including the 99 reset value, keep the round going.
            if (m_result > 3)
            {
                return;
            }

            BattleUIView.BattleUIComponent cid = BattleUIView.BattleUIComponent.KOImage;
            string se_cue = null;
            switch (m_result)
            {
            case 2:
                cid = BattleUIView.BattleUIComponent.DoubleKOImage; se_cue = "syvo_wko";
                break;
            case 3:
                cid = BattleUIView.BattleUIComponent.TimeUpImage; se_cue = "syvo_timeup";
                break;
            default:
                cid = BattleUIView.BattleUIComponent.KOImage; se_cue = "syvo_ko";
                break;
            }

            // The result image is restarted with a disable-then-enable pair, as for the round
            // intro.
            m_ui_controller.EnableComponent( cid, false );
            m_ui_controller.EnableComponent( cid, true );
            
            // SEを鳴らす
            if (se_cue != null)
            {
                ZalviDor.Common.AudioService.Instance.PlaySystemSE(se_cue);
            }
            
            // BattleContextにストカなどの勝敗を保存
            if (BindingService.HasInstance)
            {
                BindingService.Instance.Context.FightActive = false;
                // Results are calculated as soon as the KO is seen, before the win or lose screen.
                CalculateResults();
            }
            m_update_func = state_ko;
        }

        private void state_ko()
        {
            updateBattleCore();

            // Waits until the engine clears Battle_Start before showing win, lose or draw.
            if(BCInterfaceUnity.GetInstance().Battle_Start == true)
            {
                return;
            }

            m_ui_controller.EnableComponent( BattleUIView.BattleUIComponent.Rage, false );

            BattleUIView.BattleUIComponent cid = BattleUIView.BattleUIComponent.WinImage;
            // 10703 ここでSE名称変更 yourwin->ywin, yourlose->ylose 
            string SEName = null;

            // Winner 2 is a draw. A winner equal to the engine's local player number shows a win,
            // and any other value shows a loss.
            int winner = GameInfoInterface.GetWinnerPlayerNo();
            switch ( winner )
            {
            case 2:
                cid = BattleUIView.BattleUIComponent.DrawImage;
                SEName = "syvo_draw";
                break;
            default:
                if ( winner == BattleCore.Engine.GetMyPlayerNo() )
                {
                    cid = BattleUIView.BattleUIComponent.WinImage;
                    SEName = "syvo_ywin";
                }
                else
                {
                    cid = BattleUIView.BattleUIComponent.LoseImage;
                    SEName = "syvo_ylose";
                }
                break;
            }
            m_ui_controller.EnableComponent( cid, false );
            m_ui_controller.EnableComponent( cid, true );
            
            // SEを鳴らす
            if (SEName != null)
            {
                ZalviDor.Common.AudioService.Instance.PlaySystemSE(SEName);
            }
            
            // Raising the delete flag lets effect code clear up while state_result keeps ticking.
            m_request_effect_delete = true;
            m_update_func = state_result;
        }



        /// <summary>
        /// Only ticks. It is left through goto_next_round, an end event or Update's sequence-end
        /// check.
        /// </summary>
        private void state_result()
        {
            updateBattleCore();
        }

        /// <summary>
        /// Runs for one frame: unloads the fight scene, then idles.
        /// </summary>
        private void state_unload_battlescene()
        {
            unloadFightScene();
            ShiftToIdle();
        }

        /// <summary>
        /// Only ticks. Update skips its sequence-end check while this state is active.
        /// </summary>
        private void state_battle_end()
        {
            updateBattleCore();
        }

        /* ----- ワザビューア ステート ----- */
        private void state_wazaview_start_wait()
        {
            // Technique viewer: only player 0's wrapper is rebuilt and only its voice is loaded
            // once loading starts.
            updateBattleCore();

            if(BCInterfaceUnity.GetInstance().Load_Start)
            {
                m_update_func = state_wazaview_load_wait;

                m_player[0] = new BattleCorePlayerInterface(0);

                // キャラボイス再生のセットアップ
                SoundCharacter.LoadCharacterSound(m_player[0].getCharacterID(), 0);
                SoundCharacter.SetVoiceTableList(VoiceList);
            }
        }

        /// <summary>
        /// Needs a BindingService. Only fighter 0 gets a model and lighting. Resetting the load
        /// flags lets a later Load_Start be seen as a new request.
        /// </summary>
        private void state_wazaview_load_wait()
        {
            updateBattleCore();

            if(BCInterfaceUnity.GetInstance().Load_Complete == false)
            {
                return;
            }

            registerCamerasAfterLoad();

            BattleContext context = BindingService.Instance.Context;

            context.Fighters[0].InGameFighter = BCInterfaceUnity.GetInstance().getCharaModel(0);

            for( int plNo = 0; plNo < 1; ++plNo )
            {
                GameObject ch_obj = context.Fighters[plNo].InGameFighter;
                SetLight script = ch_obj.GetComponent<SetLight>();
                if (script)
                {
                    script.ApplyLightParameter( plNo );
                }
            }

            BCInterfaceUnity.GetInstance().resetLoadFlag();
            m_update_func = state_wazaview_main_pre;
        }

        // ワザビューアの場合、カメラLODを強制的に変更するリクエストをひとフレ遅らせで送る。
        private void state_wazaview_main_pre()
        {
            // Runs one frame after loading. It forces the top LOD on every LODGroup under fighter
            // 0's model.
            updateBattleCore();

            if (BindingService.Instance.Context != null && BindingService.Instance.Context.Fighters != null
                && BindingService.Instance.Context.Fighters.Count > 0)
            {
                LODGroup[] lodgroup = BindingService.Instance.Context.Fighters[0].InGameFighter.GetComponentsInChildren<LODGroup>();

                foreach (LODGroup lg in lodgroup)
                {
                    lg.ForceLOD(0);
                }
            }

            m_update_func = state_wazaview_main;
        }

        /// <summary>
        /// Does nothing without a BindingService. Each fighter's requested card is played once and
        /// then cleared, and display visibility is sent every frame before the engine ticks.
        /// </summary>
        private void state_wazaview_main()
        {
            if (!BindingService.HasInstance)
            {
                return;
            }

            BattleContext context = BindingService.Instance.Context;

            for (int i = 0; i < context.Fighters.Count; ++i)
            {
                FighterContext fctx = context.Fighters[i];
                CardInfo cinfo = fctx.RequestedWaza;
                if (cinfo != null)
                {
                    EngineEvent.PlayWaza(i, cinfo.CardDefinition.ScriptName);
                    fctx.RequestedWaza = null;
                }

                EngineEvent.ShowModelForViewer(i, fctx.DisplayFighter);
            }

            updateBattleCore();

            // A new Load_Start means a different character was requested, so the voice is reloaded
            // and the load wait starts again.
            if(BCInterfaceUnity.GetInstance().Load_Start)
            {
                SoundCharacter.ReleaseCharacterSound(0);
                SoundCharacter.LoadCharacterSound(m_player[0].getCharacterID(), 0);
                m_update_func = state_wazaview_load_wait;
            }
        }

        /* ---------- チュートリアル ステート ---------- */
        private void state_wait_init()
        {
            // Used in initialization mode. ShiftToIdle sets DUMMY before Update's own end check
            // runs, so that check skips this frame.
            updateBattleCore();

            if(Engine.IsSequenceEnd() == true)
            {
                ShiftToIdle();
            }
        }

        /* ---------- ステートを持たない ---------- */
        private void state_nop()
        {
            // Keeps the engine ticking while idle.
            updateBattleCore();
        }

        /// <summary>
        /// Called only through Invoke with its string name, 1.5 s after the round intro.
        /// </summary>
        private void PlaySystemSE_Fight()
        {
            ZalviDor.Common.AudioService.Instance.PlaySystemSE("syvo_fight");
        }

    }

}
