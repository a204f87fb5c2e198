/*
 * Runs a two-step intro camera animation for a battle. Play turns off the battle camera and sets
 * the PREPARE state. Update then calls StartCamera(0) every frame until the local player's
 * transform exists, which plays the first clip. A skip request from the "evt_intro_opponent" event
 * moves playback to the opponent's clip. The "evt_intro_end" event calls Stop, which gives control
 * back to the battle camera. Call SetAnimationClip before Play; a null clip shows the battle
 * camera for that side.
 */
using ZalviDor.BattleCore;
using ZalviDor.ElbeTo;
using ZalviDor.Common;
using System;
using UnityEngine;

public class CameraAnimationPlayerIntro : MonoBehaviour
{
	private Camera m_refMainCamera;

	private Animation m_refAnimationPlayer;

	private Camera m_refAnimationCamera;

	private AnimationClip m_clip1P;

	private AnimationClip m_clip2P;

	private bool m_bSkipRequest;

	private string m_strPlayngCamera;

	private BCEventDispatcherUnity.RegisterHandle m_hEventRegisterIntroOpponent;

	private BCEventDispatcherUnity.RegisterHandle m_hEventRegisterIntroEnd;

	private CameraAnimationPlayerIntro.enState m_state;

	/// <summary>
	/// Fetches the battle camera lazily and caches it. Because Unity's null check also catches
	/// destroyed objects, the camera is fetched again if the cached one is gone.
	/// </summary>
	private Camera MainCamera
	{
		get
		{
			if (m_refMainCamera == null)
			{
				m_refMainCamera = CameraService.Instance.GetCamera(CameraService.eCameraType.Battle);
			}
			return m_refMainCamera;
		}
	}

	private void Start()
	{
		m_refMainCamera = null;
		// GetComponentInChildren also searches this object itself, so the Animation and the
		// cinematic Camera can sit on the root or on any child.
		m_refAnimationPlayer = base.gameObject.GetComponentInChildren<Animation>();
		m_refAnimationCamera = base.gameObject.GetComponentInChildren<Camera>();
		m_state = CameraAnimationPlayerIntro.enState.STATE_NONE;
		m_bSkipRequest = false;
		// The event handles stored here are released in OnDestroy.
		SetupDelegate();
	}

	private void Update()
	{
		switch (m_state)
		{
		case CameraAnimationPlayerIntro.enState.STATE_PREPARE:
			// A false result means the player transform is not ready yet, so the state stays
			// PREPARE and the call is retried next frame.
			if (StartCamera(0))
			{
				m_state = CameraAnimationPlayerIntro.enState.STATE_PLAY_1P;
			}
			break;
		case CameraAnimationPlayerIntro.enState.STATE_PLAY_1P:
			if (m_bSkipRequest)
			{
				// The state moves to PLAY_2P whatever StartCamera returns.
				StartCamera(1);
				m_state = CameraAnimationPlayerIntro.enState.STATE_PLAY_2P;
			}
			break;
		case CameraAnimationPlayerIntro.enState.STATE_PLAY_2P:
			break;
		}
		// The skip flag is cleared every frame. A request counts only if Update sees it while in
		// PLAY_1P; a request that arrives in any other state is dropped.
		m_bSkipRequest = false;
	}

	/// <summary>
	/// playerno 0 means the local player and 1 means the opponent. Returns false only when that
	/// player's transform array is null.
	/// </summary>
	private bool StartCamera(int playerno)
	{
		Debug.Log("StartCamera " + playerno);
		int my_player_no = BattleCoreMain.instance.my_player_no;
		if (playerno == 1)
		{
			// Picks the other side. For example, with my_player_no 1 and playerno 1 this gives 0.
			my_player_no = ((BattleCoreMain.instance.my_player_no != 0) ? 0 : 1);
		}
		int boneNo = BCInterfaceUnity.GetBoneNo("BASE");
		ZalviDor.BattleCore.Transform[] playerTransform = BattleCoreMain.instance.getPlayerTransform(my_player_no);
		if (playerTransform == null)
		{
			return false;
		}
		// Negates the bone's x, drops its height and keeps its z. For example, a bone at (3, 1,
		// -2) puts the rig at (-3, 0, -2).
		Vector3 position = new Vector3((0f - playerTransform[boneNo].pos.x) * 1f, 0f, playerTransform[boneNo].pos.z * 1f);
		base.gameObject.transform.position = position;
		Vector3 eulerAngles = new Vector3(0f, 0f, 0f);
		base.gameObject.transform.eulerAngles = eulerAngles;
		Vector3 localScale = new Vector3(1f, 1f, 1f);
		base.gameObject.transform.localScale = localScale;
		if (BattleCoreMain.instance.my_player_no == 1)
		{
			// Rotation and scale are reset first, so this 180° yaw is applied exactly once
			// whenever the local player is number 1.
			base.gameObject.transform.Rotate(0f, 180f, 0f);
		}
		if (playerno == 0)
		{
			if (m_clip1P != null)
			{
				m_refAnimationPlayer.AddClip(m_clip1P, m_clip1P.name);
				m_refAnimationPlayer.Play(m_clip1P.name);
				m_refAnimationCamera.enabled = true;
				m_strPlayngCamera = m_clip1P.name;
			}
			else
			{
				// With no clip, the battle camera is shown instead and m_strPlayngCamera keeps its
				// previous value for the log below.
				MainCamera.enabled = true;
				m_refAnimationCamera.enabled = false;
			}
		}
		else if (m_clip2P != null)
		{
			m_refAnimationPlayer.AddClip(m_clip2P, m_clip2P.name);
			m_refAnimationPlayer.Play(m_clip2P.name);
			m_refAnimationCamera.enabled = true;
			m_strPlayngCamera = m_clip2P.name;
		}
		else
		{
			MainCamera.enabled = true;
			m_refAnimationCamera.enabled = false;
		}
		Debug.Log("Introcamera playing:" + m_strPlayngCamera);
		return true;
	}

	public void SetupDelegate()
	{
		// The anonymous delegates ignore the player number and payload. Only the event name
		// decides the action.
		m_hEventRegisterIntroOpponent = BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate("evt_intro_opponent", delegate(int request_player_no, IntPtr data, uint data_size)
		{
			RequestSkip();
		});
		m_hEventRegisterIntroEnd = BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate("evt_intro_end", delegate(int request_player_no, IntPtr data, uint data_size)
		{
			Stop();
		});
	}

	private void OnDestroy()
	{
		m_hEventRegisterIntroOpponent.UnregisterEvent();
		m_hEventRegisterIntroEnd.UnregisterEvent();
	}

	public void Play()
	{
		// The battle camera is turned off right away. The cinematic camera is turned on only once
		// StartCamera finds a clip.
		MainCamera.enabled = false;
		m_state = CameraAnimationPlayerIntro.enState.STATE_PREPARE;
	}

	public void Stop()
	{
		m_refAnimationPlayer.Stop();
		// Checked here because Stop can run from the end event after the battle camera has been
		// destroyed.
		if (MainCamera != null)
		{
			MainCamera.enabled = true;
		}
		m_refAnimationCamera.enabled = false;
		// Any state, including a pending PREPARE, is cancelled.
		m_state = CameraAnimationPlayerIntro.enState.STATE_NONE;
	}

	public void RequestSkip()
	{
		m_bSkipRequest = true;
	}

	public void SetAnimationClip(AnimationClip animation_1p, AnimationClip animation_2p)
	{
		m_clip1P = animation_1p;
		m_clip2P = animation_2p;
	}

	private enum enState
	{
		STATE_NONE,
		STATE_PREPARE,
		STATE_PLAY_1P,
		STATE_PLAY_2P,
		STATE_DONE
	}
}
