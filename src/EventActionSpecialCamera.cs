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

//PlayerIntroと同じでカメラの必殺演出を担う
public class EventActionSpecialCamera : EventActionBase
{
    [SerializeField] protected AnimationClip CameraAnimation;
    [SerializeField] protected bool UseOppositePosition;
    [SerializeField] protected bool IgnoreGameSpeed;
    [SerializeField] protected bool UsebetweenCharctor;

	public override void ExecuteAction(int request_player_no, System.IntPtr data, uint data_size)
	{
        Camera mainCinematic = ZalviDor.Common.CameraService.Instance.GetCamera(ZalviDor.Common.CameraService.eCameraType.InGameCinematic);

        if (mainCinematic == null)
        {
            Debug.Log("PlayerSpecial: Cinematic Camera Not found");
            return;
        }
        CameraAnimationPlayerSpecial animator = mainCinematic.GetComponentInParent<CameraAnimationPlayerSpecial>();
        animator.SetAnimationClip(CameraAnimation);
        animator.SetIgnoreGameSpeed(IgnoreGameSpeed);

        if (UseOppositePosition)
        {
            int opponent_player_no = (request_player_no == (int)enPlayerNo.PLAYER_NO_1P) ? (int)enPlayerNo.PLAYER_NO_2P : (int)enPlayerNo.PLAYER_NO_1P;
           
			animator.Play(request_player_no, opponent_player_no);
        }
        else if (UsebetweenCharctor)
        {
            int opponent_player_no = (request_player_no == (int)enPlayerNo.PLAYER_NO_1P) ? (int)enPlayerNo.PLAYER_NO_2P : (int)enPlayerNo.PLAYER_NO_1P;

            animator.PlayBetween(request_player_no, opponent_player_no);
        }
        else
        {
            animator.Play(request_player_no, request_player_no);
        }
	}
}
