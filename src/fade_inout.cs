/*
 * Fades a black Image. fade_in starts opaque and lowers alpha by 0.03 per frame, reaching 0 in
 * about 34 frames; fade_out starts transparent and adds 0.1, reaching 1 in 10 frames.
 */
using UnityEngine;
using UnityEngine.UI;

public class fade_inout : MonoBehaviour {

	bool start_in;
	bool start_out;
	
	float t_count = 1.0f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		if(start_in)
		{
			t_count -= 0.03f;
			if(t_count <= 0.0f)
			{
				t_count = 0.0f;
				start_in = false;
			}
			// Moving the image to sibling index 99 each frame keeps it drawn over siblings earlier
			// in the list.
			gameObject.transform.SetSiblingIndex(99);
			gameObject.GetComponent<Image>().color = new Color(0.0f,0.0f,0.0f,t_count);


		}
		
		if(start_out)
		{
			t_count += 0.1f;
			if(t_count >= 1.0f)
			{
				t_count = 1.0f;
				start_out = false;
			}
			gameObject.transform.SetSiblingIndex(99);
			gameObject.GetComponent<Image>().color = new Color(0.0f,0.0f,0.0f,t_count);
		}		
		
		
	}
	
	
	public void fade_in()
	{
		t_count = 1.0f;
		start_in = true;
	}

	public void fade_out()
	{
		t_count = 0.0f;
		start_out = true;
	}
}
