/*
 * Spawns the Effect prefab from the pool at this object's position every IntervalFrame frames.
 * Spawning begins once the self intro or battle start event fires and stops while the battle is
 * paused.
 */
using UnityEngine;
using ZalviDor.ElbeTo;
using ZalviDor.Common;

/// <summary>
/// 一定間隔でエフェクトを生成する
/// </summary>
public class EffectGeneratorInterval : MonoBehaviour
{
    [SerializeField]
    private int IntervalFrame = 30;
    [SerializeField]
    private GameObject Effect;

    private BCEventDispatcherUnity.RegisterHandle m_hAppearEvent = null;
    private BCEventDispatcherUnity.RegisterHandle m_hStartEvent = null;

    private bool m_bStart = false;

    private float m_time;
    
    void Start () {
        m_time = 0;
	    // The pool preload here pairs with DestroyPool in OnDestroy; both happen only for prefabs
	    // carrying BNPoolableObject.
	    if (Effect.GetComponent<BNPoolableObject>() != null)
	    {
	        BNObjectPoolController.Preload(Effect);
	    }


		m_hAppearEvent = BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate(
			"evt_intro_self",
			( request_player_no , data , data_size ) => {
				m_bStart = true;
			} );
		m_hStartEvent = BCEventDispatcherUnity.GetInstance().RegisterEventCallDelegate(
			"gamesys_battle_start",
			( request_player_no , data , data_size ) => {
				m_bStart = true;
			} );
	}


	void OnDestroy() {
	    if (Effect.GetComponent<BNPoolableObject>() != null)
	    {
	        BNObjectPoolController.DestroyPool(Effect);
	    }

		m_hAppearEvent.UnregisterEvent();
		m_hStartEvent.UnregisterEvent();
	}

    // Update is called once per frame
    void Update () {
	    if (!m_bStart)
	    {
	        return;
	    }

		if( BattleCoreMain.instance.IsGamePaused() ) {
			return;
		}

	    m_time += Time.deltaTime;

	    // Converts elapsed time to frames at the target frame rate; at 60, IntervalFrame 30 spawns
	    // every 0.5 s.
	    float frame = m_time/(1.0f/Application.targetFrameRate);

	    if (frame >= IntervalFrame)
	    {
	        GameObject obj = BNObjectPoolController.Instantiate(Effect, gameObject.transform.position, Quaternion.identity);
	        obj.SetActive(true);
	        // Subtracts one interval instead of zeroing, so leftover time carries over; at most
	        // one spawn happens per frame.
	        m_time -= IntervalFrame*(1.0f/Application.targetFrameRate);
	    }
	}
}
