/*
 * Pressing S sets the _SphereMap texture to kankyouMap on the character materials under the
 * objects named LOD0, LOD1 and LOD2.
 */
using UnityEngine;

public class change_tex : MonoBehaviour 
{
	public Texture kankyouMap;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.S))
		{
			start_ChangeTex();
		}
	}
	
	
	void start_ChangeTex()
	{
		Debug.Log("環境MAPを更新");
		ChangeTex(GameObject.Find("LOD0"));
		ChangeTex(GameObject.Find("LOD1"));
		ChangeTex(GameObject.Find("LOD2"));
	}
	
	
	void ChangeTex( GameObject _ob )
	{
		// Iterating a Transform visits only its direct children, so deeper descendants are not
		// changed.
		foreach( Transform SubObj in _ob.transform )
		{
			if(    SubObj.gameObject.GetComponent<Renderer>()!=null   )
			{
				// Only materials using Unlit/CharacterShader2 that also have a _SphereMap property
				// get the texture, and others are just logged. Reading .material gives each
				// renderer its own material instance, so shared materials stay unchanged.
				if(SubObj.gameObject.GetComponent<Renderer>().material.shader.name == "Unlit/CharacterShader2")
				{
					Debug.Log("これか");
					
					//  Sphere Map を持っているかどうか切り分けてみる
					if(SubObj.gameObject.GetComponent<Renderer>().material.HasProperty("_SphereMap"))
					{
						Debug.Log("Sphere Map を持っている");
						SubObj.gameObject.GetComponent<Renderer>().material.SetTexture("_SphereMap", kankyouMap);	
					}
					else
					{
						Debug.Log("Sphere Mapをもっていない");
					}
					
					
				}
				else
				{
					Debug.Log(SubObj.gameObject.GetComponent<Renderer>().material.shader.name );
				}				
			}
			else
			{
				Debug.Log(SubObj.name + "はRendereを持っていない");
			}
		}
	}
}
