/*
 * Keeps a guard loop effect alive until the guard-loop-end event arrives for its player. It then
 * returns the object to the pool on the next Update and unregisters the handler.
 */
using UnityEngine;
using ZalviDor.Common;

public class EffectGuardLoop : MonoBehaviour {
	int m_targetPlayerNo = 0;
	bool m_destroy = false;

	BCEventDispatcherUnity.RegisterHandle m_hGuardEndEvent = null;

    public void Setup(int player_no, float effect_distance, bool loop)
    {
		m_targetPlayerNo = player_no;
		m_destroy = false;

		m_hGuardEndEvent = BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate(
			"evt_guard_loop_end",
			( request_player_no , data , data_size ) => {
				if( request_player_no == m_targetPlayerNo ) {
					m_destroy = true;
				}
			} );
	}

    /// <summary>
    /// 初期化
    /// </summary>
    void Start()
	{
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	void Update() {
		if( m_destroy ) {
			BNObjectPoolController.Destroy( gameObject );
			// The flag is cleared and the handle nulled so release and unregistering happen once,
			// and OnDestroy skips a second unregister.
			m_destroy = false;

			if( m_hGuardEndEvent != null ) {
				m_hGuardEndEvent.UnregisterEvent();
			}
			m_hGuardEndEvent = null;
		}
	}


	void OnDestroy() {
		if( m_hGuardEndEvent != null ) {
			m_hGuardEndEvent.UnregisterEvent();
		}
		m_hGuardEndEvent = null;
	}
}
