/*
 * Builds a short freeze-frame zoom camera. It copies the battle camera's local pose and moves
 * halfway toward a neck bone found by hierarchy path. On the second frame it hides the battle
 * camera and sets timeScale to 0. After frame 30 it restores both and destroys its root object. If
 * the bone is missing, it restores and destroys itself right away.
 */
using ZalviDor.Common;
using UnityEngine;

public class Camera_zoom : MonoBehaviour
{
	private Camera m_camera;

	private Camera my_camera;

	private float t_count;

	private void Start()
	{
		m_camera = CameraService.Instance.GetCamera(CameraService.eCameraType.Battle);
		my_camera = base.transform.root.gameObject.GetComponent<Camera>();
		my_camera.transform.localPosition = m_camera.transform.localPosition;
		my_camera.transform.localRotation = m_camera.transform.localRotation;
		GameObject gameObject = GameObject.Find("Char_001(Clone)/MODEL_00/BODY_SCALE__group/BASE/Spine1/Spine2/Neck");
		if (gameObject != null)
		{
			// Averages the copied local position with the bone's world position.
			my_camera.transform.localPosition = new Vector3((my_camera.transform.localPosition.x + gameObject.transform.position.x) / 2f, (my_camera.transform.localPosition.y + gameObject.transform.position.y) / 2f, (my_camera.transform.localPosition.z + gameObject.transform.position.z) / 2f);
		}
		else
		{
			Debug.Log("なんでーーーーーーーーーーーーーーー");
			Time.timeScale = 1f;
			m_camera.enabled = true;
			Object.Destroy(base.transform.root.gameObject);
			Object.Destroy(this);
		}
	}

	private void Update()
	{
		// Counts Update calls, not seconds, so it keeps advancing while timeScale is 0. The freeze
		// spans frames 2 through 31.
		t_count += 1f;
		if (t_count == 2f)
		{
			m_camera.enabled = false;
			Time.timeScale = 0f;
		}
		if (t_count > 30f)
		{
			Time.timeScale = 1f;
			m_camera.enabled = true;
			Object.Destroy(base.transform.root.gameObject);
			Object.Destroy(this);
		}
	}
}
