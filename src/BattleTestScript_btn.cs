using UnityEngine;
using ZalviDor.ElbeTo;

public class BattleTestScript_btn : MonoBehaviour
{
	public int ver;
	public int player; // プレイヤー指定用
	public GameObject hontai; // btnが設置されていない場所にあるGameObject
		// Use this for initialization
		
		void Start ()
		{
		}
		
		// Update is called once per frame
		void Update ()
		{
		}
	/// <summary>
	/// Sends this button's player slot and ver to the BattleTestScript on hontai.
	/// </summary>
	public void Onclick_select_ver()
	{

		hontai.GetComponent<BattleTestScript>().set_cosID(player,ver);

	}
}
