using System.Collections.Generic;
using UnityEngine;
using ZalviDor.ElbeTo;
using ZalviDor.BattleCore;
using ZalviDor.Message;
using Message = ZalviDor.Common.Message;
using PlayerInfo = ZalviDor.Common.PlayerInfo;

#if UNITY_EDITOR
using UnityEditor;
#endif

using ZalviDor.Common;

public class EventActionGenerateEffectDoT : EventActionGenerateEffect
{
    [SerializeField] private List<stEffectGeneratePositionSet> listEffectGeneratePositionSet;

    [System.Serializable]
    struct stEffectGeneratePositionSet
    {
        [SerializeField] public List<enGenerateBone> listPosition;
    }

	public override void ExecuteAction(int request_player_no, System.IntPtr data, uint data_size)
    {
        if (prefab == null)
        {
            return;
        }

        if(listEffectGeneratePositionSet == null)
        {
            return;
        }

        if(listEffectGeneratePositionSet.Count == 0)
        {
            return;
        }

        //どのリストを利用するかを決める
        stEffectGeneratePositionSet PositionSet;
        int CalucID = UnityEngine.Random.Range(0, listEffectGeneratePositionSet.Count);
        PositionSet = listEffectGeneratePositionSet[CalucID];

        //リストの中の個数分だけ判定作って飛ばす
        foreach (enGenerateBone generatebone in PositionSet.listPosition)
        {
            //そのキャラクターのGenerateBone部位の座標を取ってプレハブを生成
            ZalviDor.BattleCore.Transform[] character_transforms = BattleCoreMain.instance.getPlayerTransform(request_player_no);
            if (character_transforms == null)
            {
                return;
            }
            enGenerateBone caluc_GeneratePoint = generatebone;
            if (caluc_GeneratePoint == enGenerateBone.NONE)
            {
                caluc_GeneratePoint = enGenerateBone.BASE;
            }
            Vector3 generatePoint = new Vector3(-character_transforms[(int)caluc_GeneratePoint].pos.x, character_transforms[(int)caluc_GeneratePoint].pos.y, character_transforms[(int)caluc_GeneratePoint].pos.z);

            BNObjectPoolController.Instantiate(prefab, generatePoint, prefab.transform.rotation);
        }
    }
}
