/*
 * Holds sprite arrays assigned in the Inspector for card frames, backgrounds, stars and types.
 * init only logs.
 */
using UnityEngine;

public class CardGeneratorList_data : MonoBehaviour
{
	public Sprite[] sprite_rare_waku;

	public Sprite[] sprite_rare_bg;

	public Sprite[] sprite_rare_star;

	public Sprite[] sprite_zokusei;

	public Sprite[] sprite_wazaType;

	private void Start()
	{
	}

	public void init()
	{
		Debug.Log("init");
	}
}
