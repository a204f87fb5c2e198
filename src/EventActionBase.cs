using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

using ZalviDor.Common;

public class EventActionBase : ScriptableObject
{
    private const string AssetPath = "Assets/ElbeTo/EventAction/";

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

	public virtual void ExecuteAction(int request_player_no, System.IntPtr data, uint data_size) 
    {}

	public virtual void AbortAction() 
	{}

	public virtual void Preload() 
	{}

	public virtual void DestroyPool()
	{}
}
