/*
 * While a camera animation runs, hides the walls on one side of the stage. At
 * "evt_cameraanim_start", the battle camera's x picks the side: a positive x flags the left list,
 * otherwise the right list is flagged. Each frame, Update then turns those walls off while the
 * camera's x is past ±17 and back on otherwise. "evt_cameraanim_end" reactivates the flagged lists
 * and clears both flags.
 */
using ZalviDor.BattleCore;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraWallShowControl : MonoBehaviour
{
	/// <summary>
	/// The comparisons are strict. For example, a camera at exactly x 17 keeps the left walls
	/// visible, while x 17.5 hides them.
	/// </summary>
	private const float WALL_LIMIT = 17f;

	[SerializeField]
	private List<GameObject> listHideWallLeft;

	[SerializeField]
	private List<GameObject> listHideWallRight;

	[SerializeField]
	private float HideThreshold = 2f;

	private BCEventDispatcherUnity.RegisterHandle m_handleEventRegister;

	private GameObject m_objMainCamera;

	private bool m_bHideLeft;

	private bool m_bHideRight;

	private void Awake()
	{
		m_bHideLeft = false;
		m_bHideRight = false;
		RegisterEventDelegates();
	}

	private void OnDestroy()
	{
		m_handleEventRegister.UnregisterEvent();
	}

	private void Update()
	{
		if (m_bHideLeft)
		{
			// Example: the animation starts at x 5, so the left side is flagged. At x 20 the walls
			// hide, and at x 10 they show again.
			if (m_objMainCamera.transform.position.x > WALL_LIMIT)
			{
				foreach (GameObject wall in listHideWallLeft)
				{
					// activeSelf is checked first so SetActive only runs when the state actually
					// changes.
					if (wall.activeSelf)
					{
						wall.SetActive(value: false);
					}
				}
			}
			else
			{
				foreach (GameObject wall in listHideWallLeft)
				{
					if (!wall.activeSelf)
					{
						wall.SetActive(value: true);
					}
				}
			}
		}
		// Both sides can be flagged if a second start event arrives after the camera has crossed x
		// 0.
		if (!m_bHideRight)
		{
			return;
		}
		if (m_objMainCamera.transform.position.x < -WALL_LIMIT)
		{
			foreach (GameObject wall in listHideWallRight)
			{
				if (wall.activeSelf)
				{
					wall.SetActive(value: false);
				}
			}
		}
		else
		{
			foreach (GameObject wall in listHideWallRight)
			{
				if (!wall.activeSelf)
				{
					wall.SetActive(value: true);
				}
			}
		}
	}

	private void RegisterEventDelegates()
	{
		List<EventDelegateAssignData> list = new List<EventDelegateAssignData>();
		list.Add(new EventDelegateAssignData("evt_cameraanim_start", DelegateCameraStart));
		list.Add(new EventDelegateAssignData("evt_cameraanim_end", DelegateCameraEnd));
		m_handleEventRegister = BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate(list);
	}

	private void DelegateCameraStart(int request_player_no, IntPtr data, uint data_size)
	{
		if (m_objMainCamera == null)
		{
			// Looked up by name once and cached. If nothing is found, no side is flagged, so
			// Update never touches the null reference.
			m_objMainCamera = GameObject.Find("Main Camera");
			if (m_objMainCamera == null)
			{
				return;
			}
		}
		if (m_objMainCamera.transform.position.x > 0f)
		{
			m_bHideLeft = true;
		}
		else
		{
			m_bHideRight = true;
		}
	}

	private void DelegateCameraEnd(int request_player_no, IntPtr data, uint data_size)
	{
		if (m_bHideLeft)
		{
			foreach (GameObject wall in listHideWallLeft)
			{
				// Walls are reactivated with no activeSelf check, in case the animation ended
				// while they were hidden.
				wall.SetActive(value: true);
			}
		}
		if (m_bHideRight)
		{
			foreach (GameObject wall in listHideWallRight)
			{
				wall.SetActive(value: true);
			}
		}
		m_bHideLeft = false;
		m_bHideRight = false;
	}
}
