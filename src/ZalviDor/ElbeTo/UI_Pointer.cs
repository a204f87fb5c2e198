using UnityEngine;

namespace ZalviDor.ElbeTo
{
	/// <summary>
	/// Touch marker: follows the touch position (pixels, y from the top) and shows Touched while a
	/// finger is down.
	/// </summary>
	public class UI_Pointer : MonoBehaviour
	{
		public GameObject Touched;

		public void SetPosition(Vector2 pos)
		{
			transform.position = new Vector3(pos.x, Screen.height - pos.y, 0f);
		}

		public void TouchDown()
		{
			Touched.SetActive(true);
		}

		public void TouchUp()
		{
			Touched.SetActive(false);
		}
	}
}
