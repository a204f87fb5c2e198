using UnityEngine;
using ZalviDor.ElbeTo;
using ZalviDor.BattleCore;
using ZalviDor.Message;
using Message = ZalviDor.Common.Message;
using PlayerInfo = ZalviDor.Common.PlayerInfo;

#if UNITY_EDITOR
using UnityEditor;
#endif

using ZalviDor.Common;

public class EventActionGenerateEffectKO : EventActionBase
{
	[SerializeField] protected GameObject prefab;

	public override void ExecuteAction(int request_player_no, System.IntPtr data, uint data_size)
	{
		// Generate from BNObjectPoolController
		GameObject instance = BNObjectPoolController.Instantiate(prefab);

        int loser_player = request_player_no;
        EffectKO KO_Camera = instance.GetComponent<EffectKO>();

        KO_Camera.SetLosePlayer(loser_player == (int)enPlayerNo.PLAYER_NO_1P ? (int)enPlayerNo.PLAYER_NO_2P : (int)enPlayerNo.PLAYER_NO_1P);
    }
		
	public override void Preload()
	{
		// Generate from BNObjectPoolController
		BNObjectPoolController.Preload(prefab);
	}
		
	public override void DestroyPool()
	{
        if (prefab != null && prefab.GetComponent<BNPoolableObject>() != null)
		{
			BNObjectPoolController.DestroyPool(prefab);
		}
	}
}
