/*
 * Plays one cinematic camera clip anchored at a chosen player's base bone, or midway between both
 * players. Play or PlayBetween sets PREPARE. Update retries StartCamera until the transform is
 * available, sets every animation state to the game speed and enters PLAY. While the clip plays,
 * its speed follows the game speed: 1 when game speed is ignored, 0 while the game is paused. The
 * switch back to the battle camera and STATE_DONE comes when the clip stops playing or when
 * "evt_cam_stopcamera_gameengine" fires. Set the clip before Play, since StartCamera and Update
 * read m_clip.name.
 */
using ZalviDor.BattleCore;
using ZalviDor.ElbeTo;
using ZalviDor.Common;
using System;
using System.Collections;
using UnityEngine;

public class CameraAnimationPlayerSpecial : MonoBehaviour
{
	private Camera m_refMainCamera;

	private Animation m_refAnimationPlayer;

	private Camera m_refAnimationCamera;

	/// <summary>
	/// Cameras found under the battle camera and under the cinematic camera. Both arrays are
	/// refreshed on every StartCamera.
	/// </summary>
	private Camera[] m_refMainEffectCamera;

	private Camera[] m_refAnimationEffectCamera;

	private AnimationClip m_clip;

	private int m_requestPlayerNo;

	private int m_basePlayerNo;

	private bool m_ignoreGameSpeed;

	/// <summary>
	/// Set by PlayBetween and cleared by StartCamera once it has been applied, so a later plain
	/// Play anchors on a single player.
	/// </summary>
	private bool m_between;

	/// <summary>
	/// The speed last written to the playing state. Comparing against it keeps the state from being
	/// rewritten every frame. It starts at 1.
	/// </summary>
	private float m_speed;

	private BCEventDispatcherUnity.RegisterHandle m_handleEvent;

	private CameraAnimationPlayerSpecial.enState m_state;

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
		m_refAnimationPlayer = base.gameObject.GetComponentInChildren<Animation>();
		m_refAnimationCamera = base.gameObject.GetComponentInChildren<Camera>();
		m_state = CameraAnimationPlayerSpecial.enState.STATE_NONE;
		m_speed = 1f;
		SetupDelegate();
	}

	private void Update()
	{
		CameraAnimationPlayerSpecial.enState state = m_state;
		if (state != CameraAnimationPlayerSpecial.enState.STATE_PREPARE)
		{
			if (state != CameraAnimationPlayerSpecial.enState.STATE_PLAY)
			{
				// NONE and DONE do nothing.
				return;
			}
			if (m_refAnimationPlayer.IsPlaying(m_clip.name))
			{
				float gameSpeed = BattleCoreMain.instance.GetGameSpeed();
				if (m_ignoreGameSpeed)
				{
					// When game speed is ignored, the clip runs at 1. The PREPARE step sets the
					// game speed at first, so the first PLAY frame corrects it to 1 if the two
					// differ.
					gameSpeed = 1f;
				}
				if (BattleCoreMain.instance.IsGamePaused())
				{
					// Pause wins over everything. For example, at game speed 0.5 a pause sets the
					// state speed to 0, and unpausing puts it back to 0.5.
					gameSpeed = 0f;
				}
				if (m_speed != gameSpeed)
				{
					IEnumerator enumerator = m_refAnimationPlayer.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							AnimationState animationState = (AnimationState)enumerator.Current;
							if (m_refAnimationPlayer.IsPlaying(animationState.name))
							{
								animationState.speed = gameSpeed;
								// Only the first playing state is changed.
								break;
							}
						}
					}
					finally
					{
						IDisposable disposable;
						if ((disposable = (enumerator as IDisposable)) != null)
						{
							disposable.Dispose();
						}
					}
					m_speed = gameSpeed;
				}
			}
			else
			{
				// IsPlaying turns false when the clip ends or is stopped, so playback hands the
				// view back on its own.
				SwitchToGameCamera();
				m_state = CameraAnimationPlayerSpecial.enState.STATE_DONE;
			}
		}
		else if (StartCamera())
		{
			IEnumerator enumerator = m_refAnimationPlayer.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					AnimationState animationState = (AnimationState)enumerator.Current;
					animationState.speed = BattleCoreMain.instance.GetGameSpeed();
				}
			}
			finally
			{
				IDisposable disposable;
				if ((disposable = (enumerator as IDisposable)) != null)
				{
					disposable.Dispose();
				}
			}
			m_speed = BattleCoreMain.instance.GetGameSpeed();
			m_state = CameraAnimationPlayerSpecial.enState.STATE_PLAY;
		}
	}

	private bool StartCamera()
	{
		// Dereferences MainCamera and m_refAnimationCamera before the null check on the transform,
		// so both must already exist.
		m_refMainEffectCamera = MainCamera.gameObject.GetComponentsInChildren<Camera>();
		m_refAnimationEffectCamera = m_refAnimationCamera.gameObject.GetComponentsInChildren<Camera>();
		int boneNo = BCInterfaceUnity.GetBoneNo("BASE");
		ZalviDor.BattleCore.Transform[] playerTransform = BattleCoreMain.instance.getPlayerTransform(m_basePlayerNo);
		// Returning false keeps PREPARE. m_between is left untouched so the midpoint is still
		// applied on the retry.
		if (playerTransform == null)
		{
			return false;
		}
		Vector3 position = new Vector3((0f - playerTransform[boneNo].pos.x) * 1f, 0f, playerTransform[boneNo].pos.z * 1f);
		base.gameObject.transform.position = position;
		Vector3 eulerAngles = new Vector3(0f, 0f, 0f);
		base.gameObject.transform.eulerAngles = eulerAngles;
		if (m_between)
		{
			ZalviDor.BattleCore.Transform[] otherPlayerTransform = BattleCoreMain.instance.getPlayerTransform((m_basePlayerNo != 0) ? 0 : 1);
			Vector3 otherPosition = new Vector3((0f - otherPlayerTransform[boneNo].pos.x) * 1f, 0f, otherPlayerTransform[boneNo].pos.z * 1f);
			// The midpoint of both players' mapped positions. For example, bones at x 4, z 1 and x
			// -2, z 3 map to (-4, 0, 1) and (2, 0, 3), which averages to (-1, 0, 2).
			base.gameObject.transform.position = new Vector3((base.gameObject.transform.position.x + otherPosition.x) / 2f, (base.gameObject.transform.position.y + otherPosition.y) / 2f, (base.gameObject.transform.position.z + otherPosition.z) / 2f);
			m_between = false;
		}
		Vector3 localScale = new Vector3(1f, 1f, 1f);
		if (m_basePlayerNo != BattleCoreMain.instance.my_player_no)
		{
			// Mirrors the rig on x when it is anchored to the player who is not local, so the clip
			// faces the other way.
			localScale.x = -1f;
		}
		base.gameObject.transform.localScale = localScale;
		if (BattleCoreMain.instance.my_player_no == 1)
		{
			// Applied after the scale, only for local player 1. It views the scene from that
			// player's side, the same as the other camera players do.
			base.gameObject.transform.Rotate(0f, 180f, 0f);
		}
		m_refAnimationPlayer.AddClip(m_clip, m_clip.name);
		m_refAnimationPlayer.Play(m_clip.name);
		SwitchToCinematicCamera();
		return true;
	}

	public void SetupDelegate()
	{
		m_handleEvent = BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate("evt_cam_stopcamera_gameengine", delegate(int request_player_no, IntPtr data, uint data_size)
		{
			SwitchToGameCamera();
			// Forces DONE from any state. The animation itself is not stopped here; only Stop
			// calls m_refAnimationPlayer.Stop.
			m_state = CameraAnimationPlayerSpecial.enState.STATE_DONE;
		});
	}

	private void OnDestroy()
	{
		m_handleEvent.UnregisterEvent();
	}

	private void SwitchToGameCamera()
	{
		MainCamera.enabled = true;
		m_refAnimationCamera.enabled = false;
	}

	private void SwitchToCinematicCamera()
	{
		MainCamera.enabled = false;
		m_refAnimationCamera.enabled = true;
	}

	public void PlayBetween(int requestPlayerNo, int basePlayerNo)
	{
		m_between = true;
		// m_between must be set before Play, which only moves to PREPARE.
		Play(requestPlayerNo, basePlayerNo);
	}

	public void Play(int requestPlayerNo, int basePlayerNo)
	{
		m_requestPlayerNo = requestPlayerNo;
		m_basePlayerNo = basePlayerNo;
		m_state = CameraAnimationPlayerSpecial.enState.STATE_PREPARE;
	}

	public void Stop()
	{
		m_refAnimationPlayer.Stop();
		SwitchToGameCamera();
		m_state = CameraAnimationPlayerSpecial.enState.STATE_NONE;
	}

	public void SetAnimationClip(AnimationClip animation)
	{
		m_clip = animation;
	}

	public void SetIgnoreGameSpeed(bool ignore)
	{
		m_ignoreGameSpeed = ignore;
	}

	private enum enState
	{
		STATE_NONE,
		STATE_PREPARE,
		STATE_PLAY,
		STATE_DONE
	}
}
