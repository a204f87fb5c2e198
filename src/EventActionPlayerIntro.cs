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
class PlayerIntroCameraAssign
{
    public int CharacterID;
    public AnimationClip CameraAnimation1P;
    public AnimationClip CameraAnimation2P;
}

public class EventActionPlayerIntro : EventActionBase
{
    //これとバトルメインの詳細データからリストをひっこぬく
    [SerializeField] private List<PlayerIntroCameraAssign> listPlayerIntroCameraAssign;

	public override void ExecuteAction(int request_player_no, System.IntPtr data, uint data_size)
	{
        Camera mainCinematic = ZalviDor.Common.CameraService.Instance.GetCamera(ZalviDor.Common.CameraService.eCameraType.InGameCinematic);

        if (mainCinematic == null)
        {
            Debug.Log("PlayerIntro: Cinematic Camera Not found");
            return;
        }

        AnimationClip Camera1P_animclip = null;
        AnimationClip Camera2P_animclip = null;
        //BattleCoreのキャラクター選択情報を抜く

        int chara_1p = BattleCoreMain.instance.chara_1p;
        int chara_2p = BattleCoreMain.instance.chara_2p;
        for (int i = 0; i < listPlayerIntroCameraAssign.Count; i++ )
        {
            if (listPlayerIntroCameraAssign[i].CharacterID == chara_1p && listPlayerIntroCameraAssign[i].CameraAnimation1P != null)
            {
                Camera1P_animclip = listPlayerIntroCameraAssign[i].CameraAnimation1P;
            }
            if (listPlayerIntroCameraAssign[i].CharacterID == chara_2p && listPlayerIntroCameraAssign[i].CameraAnimation2P != null)
            {
                Camera2P_animclip = listPlayerIntroCameraAssign[i].CameraAnimation2P;
            }
        }

        CameraAnimationPlayerIntro animator = mainCinematic.GetComponentInParent<CameraAnimationPlayerIntro>();
        animator.SetAnimationClip(Camera1P_animclip, Camera2P_animclip);
        animator.Play();
    }
}
