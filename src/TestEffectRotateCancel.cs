using UnityEngine;
//! For Test
public class TestEffectRotateCancel : MonoBehaviour {

	[SerializeField]
	private bool StickToGround;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	/// <summary>
	/// Runs after Update, so the world rotation is reset every frame and y is pinned to 0.04 if
	/// chosen.
	/// </summary>
	void LateUpdate()
	{
		transform.rotation =  Quaternion.identity;

		if(StickToGround)
		{
			Vector3 pos = transform.position;
			pos.y = 0.04f;
			transform.position = pos;
		}
	}
}
