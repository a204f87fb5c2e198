/*
 * Drives a short shadow effect through the root object's ModelTest player number. Until taiki is
 * set, each frame pushes the root back along z. Start_shadow sets the number to my_no, and Update
 * later shows shadow_mesh and swaps the number to taihi_no.
 */
using UnityEngine;
using ZalviDor.ElbeTo;

public class Effect_shadow : MonoBehaviour
{
	float f_time;
	bool now_effect;
	float effct_time = 2f;
	public int my_no;
	public int taihi_no;
	public bool taiki;
	float taiki_count;
	public GameObject shadow_mesh;

	void Awake()
	{
		my_no = 0;
		taihi_no = 2;
		shadow_mesh.SetActive (false);
	}

	// Update is called once per frame
	void Update ()
	{
		if(taiki == false)
		{
			// On the sixth Update taiki_count exceeds 5, so the root has moved -60 in local z
			// before taiki_shadow stops the movement.
			taiki_count++;
			gameObject.transform.root.gameObject.transform.localPosition = new Vector3(gameObject.transform.root.gameObject.transform.localPosition.x, gameObject.transform.root.gameObject.transform.localPosition.y, gameObject.transform.root.gameObject.transform.localPosition.z-10);

			if (taiki_count > 5)
			{
				taiki_shadow();
			}

			return;
		}

		if (now_effect == true)
		{
			if(f_time < effct_time)
			{
				f_time += 0.1f;
				// Runs once per effect, since it sets player_no to taihi_no. At 0.1 per frame,
				// f_time reaches 2 after about twenty Update calls.
				if(gameObject.transform.root.gameObject.GetComponent<ModelTest>().player_no != taihi_no  && f_time > 0.2f)
				{
					shadow_mesh.SetActive(true);
					gameObject.transform.root.gameObject.GetComponent<ModelTest>().player_no = taihi_no;
				}
			}else{
				Debug.Log ("eff end");
				f_time = 0;
				now_effect = false;
				shadow_mesh.SetActive(false);
			}
		}
	}

	public void Start_shadow()
	{
		Debug.Log ("Start_shadow " + my_no);
		now_effect = true;
		gameObject.transform.root.gameObject.GetComponent<ModelTest>().player_no = my_no;
	}
	public void taiki_shadow()
	{
		taiki = true;
		gameObject.transform.root.gameObject.GetComponent<ModelTest>().player_no = taihi_no;
		Debug.Log ("taiki shadow");
	}

	/// <summary>
	/// Only 1 and 2 change the pair; other values keep the current numbers.
	/// </summary>
	public void set_playerNo(int no)
	{
		if (no == 1)
		{
			my_no = 0;
			taihi_no = 2;
		}
		if (no == 2)
		{
			my_no = 1;
			taihi_no = 3;
		}
	}
}
