using UnityEngine;
using UnityEngine.UI;
using ZalviDor.BattleCore;

namespace ZalviDor.ElbeTo
{
	/// <summary>
	/// The curtain screen between rounds: the two fighters' names; In brings it on.
	/// </summary>
	public class UI_Makuai : MonoBehaviour
	{
		public Text[] Names = new Text[2];

		public void SetPlayerInfo(int side, ref EngineEvent.SetPlayerCharacterArg arg)
		{
			Names[side].text = arg.name;
		}

		public void In(bool animate)
		{
			gameObject.SetActive(true);
		}
	}
}
