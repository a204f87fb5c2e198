/*
 * Shows a button for two real-time seconds after the scene starts, unless an object named "Online"
 * exists, in which case the button is hidden at once. Pressing the button plays named motions
 * through EngineEvent.
 */
using UnityEngine;

public class Event_tuigeki : MonoBehaviour
{
	public GameObject obj_btn;

	private float end_time;

	private bool tuigeki;

	private void Start()
	{
		if (Random.Range(0, 0) == 0)
		{
			tuigeki = true;
		}
		if (GameObject.Find("Online") != null)
		{
			tuigeki = false;
		}
		if (tuigeki)
		{
			// Update hides the button once this moment passes. Without a deadline, end_time stays
			// 0, so Update would hide the button on its first frame anyway.
			end_time = Time.realtimeSinceStartup + 2f;
		}
		else if (obj_btn != null)
		{
			obj_btn.SetActive(false);
		}
	}

	private void Update()
	{
		if (Time.realtimeSinceStartup >= end_time && obj_btn != null)
		{
			obj_btn.SetActive(false);
		}
	}

	public void btn_ok()
	{
		if (obj_btn != null)
		{
			obj_btn.SetActive(false);
		}
		ZalviDor.BattleCore.EngineEvent.PlayMothead(0, "Tuigeki_attack");
		// The integer Random.Range excludes its upper bound, so this branch runs half the time.
		if (Random.Range(0, 2) == 0)
		{
			ZalviDor.BattleCore.EngineEvent.PlayMothead(1, "tui_sway");
		}
	}
}
