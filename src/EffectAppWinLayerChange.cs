/*
 * Registers dispatcher handlers in Awake and releases them in OnDestroy. The intro and win events
 * move this object onto the layer named by AppWinLayerName, and the intro end event puts it back
 * on the layer it had at Awake.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 勝利時表示にエフェクトを含んでいた場合に
/// ステージ内のレンダーテクスチャに混ざらないようレイヤーを切り替える
/// </summary>
public class EffectAppWinLayerChange : MonoBehaviour
{
    [SerializeField]
    private string AppWinLayerName;
    private int LayerOriginal;
    private int LayerAppWin;
    private BCEventDispatcherUnity.RegisterHandle hEventRegister = null;

    private void Awake()
    {
        // Captured before any event can fire, so SwitchToOriginalLayer restores the layer the
        // object had at Awake.
        LayerOriginal = gameObject.layer;
        LayerAppWin = LayerMask.NameToLayer( AppWinLayerName );
        List<EventDelegateAssignData> list_event = new List<EventDelegateAssignData>();
        list_event.Add( new EventDelegateAssignData( "evt_intro_self" , new EventDelegateFunction( SwitchToAppWinLayer ) ) );
        list_event.Add( new EventDelegateAssignData( "evt_intro_opponent" , new EventDelegateFunction( SwitchToAppWinLayer ) ) );
        list_event.Add( new EventDelegateAssignData( "evt_win" , new EventDelegateFunction( SwitchToAppWinLayer ) ) );
        list_event.Add( new EventDelegateAssignData( "evt_intro_end" , new EventDelegateFunction( SwitchToOriginalLayer ) ) );
        hEventRegister = BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate( list_event );
    }

    private void OnDestroy()
    {
        hEventRegister.UnregisterEvent();
    }

    private void SwitchToAppWinLayer( int request_player_no , System.IntPtr data , uint data_size )
    {
        // Only this object's layer changes; child objects keep their own layers.
        gameObject.layer = LayerAppWin;
    }

    private void SwitchToOriginalLayer( int request_player_no , System.IntPtr data , uint data_size )
    {
        gameObject.layer = LayerOriginal;
    }
}
