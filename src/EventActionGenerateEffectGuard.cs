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

//ガードエフェクト
public class EventActionGenerateEffectGuard : EventActionGenerateEffect
{
	[SerializeField] protected GameObject prefab_loop = null;


    [SerializeField] private bool Loop;  //ループならtrue 専用
    [SerializeField] private float EffectDistance = .2f; //発生位置のずらし量

	public override void ExecuteAction(int request_player_no, System.IntPtr data, uint data_size)
	{
		if( prefab == null )
		{
			return;
		}

        //ループ時はプレハブを変える
        GameObject instance;
        if (Loop)
        {
            instance = BNObjectPoolController.Instantiate(prefab_loop);
        }
        else
        {
            instance = BNObjectPoolController.Instantiate(prefab);
        }


        //そのキャラクターのGenerateBone部位の座標を取ってプレハブを生成
        ZalviDor.BattleCore.Transform[] character_transforms = BattleCoreMain.instance.getPlayerTransform(request_player_no);
        if (character_transforms == null)
        {
            return;
        }

        int BoneNo = BCInterfaceUnity.GetBoneNo("BASE");    //スクリプト上芯
        Vector3 generatePoint = new Vector3(-character_transforms[BoneNo].pos.x, character_transforms[BoneNo].pos.y, character_transforms[BoneNo].pos.z);

        //プレイヤーの向きに合わせて発生位置をずらす
        float Direction;
        if (request_player_no == BattleCoreMain.instance.my_player_no)
        {
            Direction = -EffectDistance;
        }
        else
        {
            Direction = EffectDistance;
        }
        generatePoint.x += Direction;

        //生成ポイントの座標だけChange
        instance.transform.position = generatePoint;

        //反転情報を作成
        Vector3 angle = new Vector3(instance.transform.localScale.x, instance.transform.localScale.y, instance.transform.localScale.z);
        if (request_player_no == BattleCoreMain.instance.my_player_no)
        {
            angle.x = -angle.x;
        }
        instance.transform.localScale = angle;

        //エフェクトPrefabのあとにコンポーネントを追加する
        {
            EffectGuardLoop loop = instance.AddComponent<EffectGuardLoop>();
            loop.Setup(request_player_no, Direction, Loop);
        }
    }
}
