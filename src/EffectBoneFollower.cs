/*
 * Makes an effect track a player's bone. Setup stores the player, bones and detach settings, and
 * can subscribe to a header-shift event that flags the effect for release. Each Update,
 * UpdatePosition snaps the object to the bone until DetachFrame is reached; after that the object
 * either stops or keeps drifting by its last per-frame step. When the flag is raised, the object
 * goes back to the pool and the event handle is dropped.
 */
using UnityEngine;
using ZalviDor.ElbeTo;
using ZalviDor.Common;

public class EffectBoneFollower : MonoBehaviour {
	private enGenerateBone FollowBone = enGenerateBone.NONE;
	private enGenerateBone FollowBoneMid = enGenerateBone.NONE;
	private float MidPointRate;
	private int PlayerNo;
	private int DetachFrame;
	private bool KeepDetachedSpeed;

	private float TotalTime = 0.0f;
	private bool Detached = false;
	/// <summary>
	/// Step taken on the last attached frame. After detaching with KeepDetachedSpeed it is added
	/// once per frame, not scaled by time.
	/// </summary>
	private Vector3 VecMoved;

	private BCEventDispatcherUnity.RegisterHandle hEventRegister = null;

	private bool bDestroy = false;  //カットインシーン扱いの時用

	public void Setup( int no , enGenerateBone bone , enGenerateBone boneMid , float midRate , int detach_frame , bool keepspeed, bool destroyOnHeaderChange ) {
	    PlayerNo = no;
		FollowBone = bone;
		FollowBoneMid = boneMid;
		MidPointRate = midRate;
		DetachFrame = detach_frame;
		KeepDetachedSpeed = keepspeed;
		TotalTime = 0.0f;
		Detached = false;

		bDestroy = false;

		if( destroyOnHeaderChange ) {
			hEventRegister = BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate(
				"evt_eff_header_shift",
				( request_player_no , data , data_size ) => {
					// Only the player this effect was set up for triggers release.
					if( PlayerNo == request_player_no ) {
						bDestroy = true;
					}
				} );
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Start () {
		VecMoved = new Vector3();
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	void Update () {
	    UpdatePosition();
        
		if( bDestroy ) {
			BNObjectPoolController.Destroy (gameObject);
			bDestroy = false;

			if( hEventRegister != null ) {
				hEventRegister.UnregisterEvent();
			}
			hEventRegister = null;
		}
	}

	void OnDestroy() {
		if( hEventRegister != null ) {
			hEventRegister.UnregisterEvent();
		}
		hEventRegister = null;
	}

	/// <summary>
	/// ボーン位置の追従
	/// </summary>
	private void UpdatePosition() {
        // 離れているとき
		if( Detached && KeepDetachedSpeed ) {
			// 入力された移動量分だけ移動し続ける
			gameObject.transform.position += VecMoved;
			return;
		}
		else if( Detached ) {
			return;
		}
            
        
	    // ターゲットがいない時
	    if( this.FollowBone == enGenerateBone.NONE )
	        FollowBone = enGenerateBone.BASE;

		// If the battle core has no transforms for this player, the object stays where it is for
		// this frame.
		ZalviDor.BattleCore.Transform[] transform = BattleCoreMain.instance.getPlayerTransform( PlayerNo );

	    if( transform == null )
	        return;

		//右手系に変換して代入
		enGenerateBone targetbone = FollowBone;
		bool adjusttoground = false;
		if( FollowBone == enGenerateBone.GROUND ) {
			targetbone = enGenerateBone.BASE;
			adjusttoground = true;
		}
		Vector3 followPos = new Vector3( -transform[ (int) targetbone ].pos.x , transform[ (int) targetbone ].pos.y , transform[ (int) targetbone ].pos.z );
		if( FollowBoneMid != enGenerateBone.NONE ) {
			Vector3 followMidPos = new Vector3( -transform[ (int) FollowBoneMid ].pos.x , transform[ (int) FollowBoneMid ].pos.y , transform[ (int) FollowBoneMid ].pos.z );
			// MidPointRate 0 stays on the main bone, 1 lands on the mid bone, and 0.5 sits halfway
			// between them.
			followPos = Vector3.Lerp( followPos , followMidPos , MidPointRate );
		}
		if( adjusttoground ) {
            // EFFECTの補正値。キャラのシェーダオフセット地と合わせる
            followPos.y = 0.04f;
		}
		// Measured before the move, so it holds this frame's step toward the bone.
		VecMoved.Set( followPos.x - gameObject.transform.position.x ,
		              followPos.y - gameObject.transform.position.y ,
		              followPos.z - gameObject.transform.position.z );
		gameObject.transform.position = followPos;

		TotalTime += Time.deltaTime;
		// Frames are counted at a fixed 60 per second from accumulated time, so DetachFrame 30
		// detaches after 0.5 s; a negative value never detaches.
		if( DetachFrame >= 0 ) {
			float frame = TotalTime / (1.0f/60.0f);
			if( frame >= DetachFrame ) {
				Detached = true;
			}
		}
	}
}
