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

public class EventActionGenerateEffectCharacter : EventActionGenerateEffect
{
    [SerializeField] private enGenerateBone GenerateBone;           //発生位置１
    [SerializeField] private enGenerateBone GenerateBoneMid = enGenerateBone.NONE;  //発生位置２
    [SerializeField] private float BoneMidPointRate = .5f;             //何%乗った場所で生成するか
    [SerializeField] private bool GenerateOnOpponent = false;           //相手の場所に出す

    [SerializeField] private bool FollowBone;   //1でも2でもいい
    [SerializeField] private int DetatchFrame = -1;    //-1なら自動 単位はフレーム
    [SerializeField] private bool DetachSpeedKeep = false;

    [SerializeField] private bool DestroyOnHeaderChange;         //KO吹っ飛びに入るタイミングで消滅
    
	public override void ExecuteAction(int request_player_no, System.IntPtr data, uint data_size)
	{
		if( prefab == null )
		{
			return;
		}

        if (GenerateOnOpponent)
        {
            request_player_no = (request_player_no == (int)enPlayerNo.PLAYER_NO_1P) ? (int)enPlayerNo.PLAYER_NO_2P : (int)enPlayerNo.PLAYER_NO_1P;
        }

        if (GenerateBone == enGenerateBone.NONE)
        {
            GenerateBone = enGenerateBone.BASE;
        }

        ZalviDor.BattleCore.Transform[] character_transforms = BattleCoreMain.instance.getPlayerTransform(request_player_no);
        if (character_transforms == null)
        {
            return;
        }

        bool LieOnGround = false;
        enGenerateBone caluc_GeneratePoint = GenerateBone;
        if (GenerateBone == enGenerateBone.GROUND)
        {
            //地べた発生の場合はボーンはBASEでやって結果のみ0上書き
            LieOnGround = true;
            caluc_GeneratePoint = enGenerateBone.BASE;
        }
        if (GenerateBoneMid == enGenerateBone.GROUND)
        {
            GenerateBoneMid = enGenerateBone.BASE;
        }


        //そのキャラクターのGenerateBone部位の座標を取ってプレハブを生成
        Vector3 generatePoint = new Vector3(-character_transforms[(int)caluc_GeneratePoint].pos.x, character_transforms[(int)caluc_GeneratePoint].pos.y, character_transforms[(int)caluc_GeneratePoint].pos.z);
        
        if(GenerateBoneMid != enGenerateBone.NONE)
        {
            //２つの座標の間のPointPositionの場所に発生させる場合（発射場所指定エフェクト用
            Vector3 boneMidPoint = new Vector3(-character_transforms[(int)GenerateBoneMid].pos.x, character_transforms[(int)GenerateBoneMid].pos.y, character_transforms[(int)GenerateBoneMid].pos.z);
            generatePoint = Vector3.Lerp(generatePoint, boneMidPoint, BoneMidPointRate);
        }

		if (LieOnGround)
		{
			//地べた発生設定
			generatePoint.y = 0.04f;
		}

        // Generate from BNObjectPoolController
        GameObject instance = BNObjectPoolController.Instantiate(prefab, generatePoint, prefab.transform.rotation);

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

		// キャラにくっつくやつ
		if (FollowBone) {
            EffectBoneFollower follower = instance.GetComponent<EffectBoneFollower>();
            if (follower == null)
            {
                follower = instance.AddComponent<EffectBoneFollower>();
            }

            follower.Setup(request_player_no, GenerateBone,GenerateBoneMid,BoneMidPointRate, DetatchFrame, DetachSpeedKeep, DestroyOnHeaderChange);
        }
	}

}
