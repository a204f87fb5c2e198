/*
 * Shows the inviting opponent's name in a Japanese prompt that asks whether to accept the battle.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleTestReceiveScreen : MonoBehaviour
{
	public Text textUI;
	
	public void Setup(string Name)
	{
		textUI.text = Name + "から対戦依頼が届きました。\n対戦しますか?";
	}
	
}
