/*
 * Plays a victory camera clip anchored at the winning player's base bone. Play stores the winner,
 * turns off the battle camera and sets PREPARE. Update retries StartCamera each frame until the
 * winner's transform exists, then moves to PLAY. The state stays there until Stop turns the battle
 * camera back on and turns off the cinematic camera. No events are registered, so only outside
 * calls drive it.
 */
using ZalviDor.BattleCore;
using ZalviDor.ElbeTo;
using ZalviDor.Common;
using UnityEngine;

public class CameraAnimationPlayerWin : MonoBehaviour
{
	private Camera m_refMainCamera;

	private Animation m_refAnimationPlayer;

	private Camera m_refAnimationCamera;

	private AnimationClip m_clip;

	private int m_win_player_no;

	private CameraAnimationPlayerWin.enState m_state;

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
		m_refAnimationPlayer = base.gameObject.GetComponentInChildren<Animation>();
		m_refAnimationCamera = base.gameObject.GetComponentInChildren<Camera>();
		m_state = CameraAnimationPlayerWin.enState.STATE_NONE;
		SetupDelegate();
	}

	private void Update()
	{
		switch (m_state)
		{
		case CameraAnimationPlayerWin.enState.STATE_PREPARE:
			// False means the winner's transform is not ready, so the state stays PREPARE and this
			// call repeats next frame.
			if (StartCamera())
			{
				m_state = CameraAnimationPlayerWin.enState.STATE_PLAY;
			}
			break;
		// PLAY waits here with no end check; only Stop leaves it.
		case CameraAnimationPlayerWin.enState.STATE_PLAY:
			break;
		}
	}

	private bool StartCamera()
	{
		int boneNo = BCInterfaceUnity.GetBoneNo("BASE");
		ZalviDor.BattleCore.Transform[] playerTransform = BattleCoreMain.instance.getPlayerTransform(m_win_player_no);
		if (playerTransform == null)
		{
			return false;
		}
		// Uses the same mapping as the other camera players: x is negated, height is dropped and z
		// is kept.
		Vector3 position = new Vector3((0f - playerTransform[boneNo].pos.x) * 1f, 0f, playerTransform[boneNo].pos.z * 1f);
		base.gameObject.transform.position = position;
		Vector3 eulerAngles = new Vector3(0f, 0f, 0f);
		base.gameObject.transform.eulerAngles = eulerAngles;
		Vector3 localScale = new Vector3(1f, 1f, 1f);
		base.gameObject.transform.localScale = localScale;
		// Unlike the special camera, the rig is not mirrored for the winner; only this yaw for
		// local player 1 is applied.
		if (BattleCoreMain.instance.my_player_no == 1)
		{
			base.gameObject.transform.Rotate(0f, 180f, 0f);
		}
		// m_clip must be set through SetAnimationClip before Play, or this dereference fails.
		m_refAnimationPlayer.AddClip(m_clip, m_clip.name);
		m_refAnimationPlayer.Play(m_clip.name);
		Debug.Log("Wincamera playing:" + m_clip.name);
		m_refAnimationCamera.enabled = true;
		return true;
	}

	public void SetupDelegate()
	{
	}

	private void OnDestroy()
	{
	}

	public void Play(int win_player_no)
	{
		m_win_player_no = win_player_no;
		// Between this call and a successful StartCamera, the battle camera is already off.
		MainCamera.enabled = false;
		m_state = CameraAnimationPlayerWin.enState.STATE_PREPARE;
	}

	public void Stop()
	{
		m_refAnimationPlayer.Stop();
		MainCamera.enabled = true;
		m_refAnimationCamera.enabled = false;
		m_state = CameraAnimationPlayerWin.enState.STATE_NONE;
	}

	public void SetAnimationClip(AnimationClip animation)
	{
		m_clip = animation;
	}

	private enum enState
	{
		STATE_NONE,
		STATE_PREPARE,
		STATE_PLAY,
		STATE_DONE
	}
}
