using System.Runtime.InteropServices;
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

public class EventActionGenerateEffect : EventActionBase
{
    [SerializeField] protected GameObject prefab;
    [SerializeField] protected bool SideInverse;
    [SerializeField] protected bool ZInverse;

	public override void ExecuteAction(int request_player_no, System.IntPtr data, uint data_size)
    {
        if (prefab == null)
        {
            return;
        }

		// Generate from BNObjectPoolController
		GameObject instance = BNObjectPoolController.Instantiate(prefab);
        
		// if object is instance of UI; it is cannot calc by 2 dimension like 3d, so need exception proc.
		RectTransform instance_r = instance.GetComponent<RectTransform>();
		if (instance_r != null)
		{
			GameObject canvas = GameObject.Find("Canvas");
			if (canvas != null) {
				instance.transform.SetParent(canvas.transform, false);
			} else {
				Object.Destroy(instance);
			}
		} 
		else
		{
			ZalviDor.BattleCore.Vector p;	//stVector
			p = new ZalviDor.BattleCore.Vector();
			if (data != System.IntPtr.Zero) {
				p = (ZalviDor.BattleCore.Vector)Marshal.PtrToStructure (data, typeof(ZalviDor.BattleCore.Vector));
			}
			instance.transform.position = new Vector3 (-p.x, p.y, p.z);

			bool local = BattleCoreMain.instance.my_player_no == 1;

			Vector3 angle = new Vector3(instance.transform.localScale.x, instance.transform.localScale.y, instance.transform.localScale.z);
			if (SideInverse)
			{
				if (request_player_no == BattleCoreMain.instance.my_player_no)
				{
					if (ZInverse)
					{
						angle.z = -angle.z;
					}
					angle.x = -angle.x;
				}
			}
			else
			{
				if (request_player_no != BattleCoreMain.instance.my_player_no)
				{
					if (ZInverse)
					{
						angle.z = -angle.z;
					}
					angle.x = -angle.x;
				}
			}

			if (local) {
				angle.x = -angle.x;
			}

			instance.transform.localScale = angle;
		}
    }
		
	public override void Preload()
	{
		// Generate from BNObjectPoolController
		if ( prefab != null )
		{
			BNObjectPoolController.Preload(prefab);
		}
	}
		
	public override void DestroyPool()
	{
        if (prefab != null && prefab.GetComponent<BNPoolableObject>() != null)
		{
			BNObjectPoolController.DestroyPool(prefab);
		}
	}
}
