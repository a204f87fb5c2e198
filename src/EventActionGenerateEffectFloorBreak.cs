using System.Collections.Generic;
using UnityEngine;
using ZalviDor.ElbeTo;
using ZalviDor.BattleCore;

#if UNITY_EDITOR
using UnityEditor;
#endif

using ZalviDor.Common;

//XMLのステージIDと見比べて選択する
public class EventActionGenerateEffectFloorBreak : EventActionGenerateEffect
{
    [SerializeField] private List<stStageFloorTable> FloorTable;
    [SerializeField] private GameObject DefaultEffectPrefab;
    [SerializeField] private string DefaultSoundCueID;
    private GameObject CurrentEffectPrefab;
    private string CurrentSoundCueID;

    [System.Serializable]
    private struct stStageFloorTable
    {
        public string StageID;
        public GameObject EffectPrefab;
        public string SoundCueID;
    }

    private BCEventDispatcherUnity.RegisterHandle hStageLoadEvent;

    void Awake()
    {
    }

    void OnDestroy()
    {
        if (hStageLoadEvent != null)
        {
            hStageLoadEvent.UnregisterEvent();
        }
    }
    //ステージロード時
    private void DelegateSelectPrefabFromStageID(int request_player_no, System.IntPtr data, uint data_size)
    {
        CurrentEffectPrefab = DefaultEffectPrefab;
        CurrentSoundCueID = DefaultSoundCueID;
        if (data != System.IntPtr.Zero && data_size >= System.Runtime.InteropServices.Marshal.SizeOf(typeof(int)))
        {
            int loadedStageID = System.Runtime.InteropServices.Marshal.ReadInt32(data);
            string stageIDstring = loadedStageID.ToString("D3");

            //Searching
            foreach (stStageFloorTable table in FloorTable)
            {
                if (table.StageID == stageIDstring)
                {
                    CurrentEffectPrefab = table.EffectPrefab;
                    CurrentSoundCueID = table.SoundCueID;
                    break;
                }
            }

        }

        if (CurrentEffectPrefab.GetComponent<BNPoolableObject>() != null)
        {
            //ステージによってエフェクトが違う都合上、この呼び出すべき時点でプリロードが必要になる
            BNObjectPoolController.Preload(CurrentEffectPrefab);
        }
    }

    public override void ExecuteAction(int request_player_no, System.IntPtr data, uint data_size)
    {
        if (CurrentEffectPrefab == null)
        {
            Debug.LogWarning("Stage FloorBreak Effect not assigned. Using default");
            CurrentEffectPrefab = DefaultEffectPrefab;
        }

        //そのキャラクターのGenerateBone部位の座標を取ってプレハブを生成
        ZalviDor.BattleCore.Transform[] character_transforms = BattleCoreMain.instance.getPlayerTransform(request_player_no);
        if (character_transforms == null)
        {
            return;
        }

        Vector3 generatePoint = new Vector3(-character_transforms[0].pos.x, character_transforms[0].pos.y, character_transforms[0].pos.z);

        generatePoint.y = 0.04f;	//地べた設定

        // Generate from BNObjectPoolController
        GameObject instance = BNObjectPoolController.Instantiate(CurrentEffectPrefab, generatePoint, CurrentEffectPrefab.transform.rotation);

        Vector3 angle = new Vector3(instance.transform.localScale.x, instance.transform.localScale.y, instance.transform.localScale.z);
        if (SideInverse)
        {
            if (request_player_no == BattleCoreMain.instance.my_player_no)
            {
                if (ZInverse)
                {
                    angle.z = -angle.z;
                }
                angle.x = -angle.x;
            }
        }
        else
        {
            if (request_player_no != BattleCoreMain.instance.my_player_no)
            {
                if (ZInverse)
                {
                    angle.z = -angle.z;
                }
                angle.x = -angle.x;
            }
        }
        instance.transform.localScale = angle;

        if (CurrentSoundCueID != string.Empty)
        {
            SoundCharacter.PlayBattleSound(request_player_no, CurrentSoundCueID);
        }
    }

    public override void Preload()
    {
        hStageLoadEvent = BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate("gamesys_setup_stage_effect", DelegateSelectPrefabFromStageID);

    }
}
