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

[System.Serializable]
class WinCameraAssign
{
    public int CharacterId;
    public AnimationClip CameraAnimation;
}

public class EventActionPlayerWin : EventActionBase
{
    [SerializeField] private List<WinCameraAssign> listWinCameraAssign;

	public override void ExecuteAction(int request_player_no, System.IntPtr data, uint data_size)
	{
        Camera mainCinematic = ZalviDor.Common.CameraService.Instance.GetCamera(ZalviDor.Common.CameraService.eCameraType.InGameCinematic);

        if (mainCinematic == null)
        {
            Debug.Log("PlayerIntro: Cinematic Camera Not found");
            return;
        }

        if (request_player_no == (int)enPlayerNo.PLAYER_NO_NONE)    //引き分け時は何もしない
        {
            return;
        }

        AnimationClip anim = null;

        //BattleCoreのキャラクター選択情報を抜く
		int chara = request_player_no == (int)enPlayerNo.PLAYER_NO_2P ? BattleCoreMain.instance.chara_2p : BattleCoreMain.instance.chara_1p;
                
        for (int i = 0; i < listWinCameraAssign.Count; i++)
        {
            if (chara == listWinCameraAssign[i].CharacterId)
            {
                anim = listWinCameraAssign[i].CameraAnimation;
                break;
            }
        }

        if(anim == null)
        {
            return;
        }

        CameraAnimationPlayerWin animator = mainCinematic.GetComponentInParent<CameraAnimationPlayerWin>();
        animator.SetAnimationClip(anim);
        animator.Play(request_player_no);
    }
}
