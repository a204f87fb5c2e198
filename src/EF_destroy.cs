/*
 * Manages a pooled particle effect. Awake finds the particle system and, for fading effects, the
 * renderers and a per-second alpha step. Start pre-simulates the system and plays it. Each Update
 * copies the battle's pause state and game speed onto the particles and child animators. It also
 * returns the object to the pool when the duration ends or a delete is requested, and lowers alpha
 * through SetColor after FadeStartTime.
 */
using UnityEngine;
using ZalviDor.ElbeTo;
using ZalviDor.Common;

public class EF_destroy : MonoBehaviour {
	private ParticleSystem ps;
    private Animator[] arrayAnim;
    /// <summary>
    /// Seconds simulated at once in Start before playback, so the effect first appears partway
    /// through.
    /// </summary>
    public float start_skip;
	private float current_speed;
    /// <summary>
    /// Set in Start when the parent also carries EF_destroy, so the end of the duration does not
    /// return this child to the pool on its own.
    /// </summary>
    private bool dontdestroy = false;
    
    [SerializeField]
    private bool IgnoreGameSpeed = false;
    
    [SerializeField]
    private bool IsFadeOut = false;

    [SerializeField]
    private float FadeStartTime = 0;

    /// <summary>
    /// When true, reaching the particle duration does not release the object; in this class only a
    /// battle-wide effect delete or RequestDestroy does.
    /// </summary>
    [SerializeField]
    private bool ManualDestroy = false;

    private float currentAlpha = 1.0f;
    /// <summary>
    /// Alpha lost per second of real time. For a 2 s duration and FadeStartTime 0.5 it is 1/1.5 ≈
    /// 0.67, so alpha hits zero 1.5 s after the fade starts, because Update scales it by
    /// Time.deltaTime and not by game speed.
    /// </summary>
    private float deltaAlpha;
    private Renderer[] comRenderer;

    private EffectFloor m_effectFloor;
    private bool m_hasEffectFloor = false;

    private bool bDestroyRequest = false;

    void Start () {
		ps = this.GetComponent<ParticleSystem>();
		if( ps == null ) ps = GetComponentInChildren<ParticleSystem>();
		if( ps != null ) {
			ps.Simulate( start_skip );
			ps.Play();
			current_speed = ps.main.simulationSpeed;
		}

        arrayAnim = GetComponentsInChildren<Animator>();
        if ( arrayAnim.Length > 0 ) {
            foreach (var item in arrayAnim) {
                item.speed = current_speed;
            }
        }
        if( gameObject.transform.parent != null && gameObject.transform.parent.gameObject != null
         && gameObject.transform.parent.gameObject.GetComponent<EF_destroy>() != null ) {
            dontdestroy = true;
        }

        if( IsFadeOut ) {
            SetColor( currentAlpha );
        }
	}

    void Awake() {
        ps = GetComponent<ParticleSystem>();
        if( ps == null ) ps = GetComponentInChildren<ParticleSystem>();

		m_effectFloor = GetComponent< EffectFloor >();
		m_hasEffectFloor = m_effectFloor != null;

        if ( IsFadeOut ) {
            if( ps == null ) {
                return;
            }
			ParticleSystem.MainModule main = ps.main;

            comRenderer = gameObject.GetComponentsInChildren<Renderer>();

            float duration = main.duration;

            if ( duration >= FadeStartTime ) {
                deltaAlpha = 1.0f / (duration - FadeStartTime);
                currentAlpha = 1.0f;
            }
            else {
                Debug.LogWarning("Particle duration is shorter than Fade start time");
            }
        } 
    }

	void Update () {
		if( ps != null ) {
            ParticleSystem.MainModule main = ps.main;

            // Reaching the duration releases the object unless ManualDestroy is set. The pause,
            // speed and fade handling below run only while the effect is still playing or is
            // manual.
            if ( ps.time >= main.duration && !ManualDestroy ) {
                if ( !dontdestroy ) {
                    BNObjectPoolController.Destroy(gameObject);
                }
            }
            else if( BattleCoreMain.instance != null ) {
                bool pre_pause = BattleCoreMain.instance.IsGamePaused();
                if( ps.isPaused != pre_pause ) {
	                if( pre_pause ) {
	                    ps.Pause();
	                    foreach( Animator anim in arrayAnim ) {
	                        anim.speed = 0.0f;
	                    }
                    }
	                else {
	                    ps.Play();
	                    foreach( Animator anim in arrayAnim ) {
	                        anim.speed = current_speed;
	                    }
	                }
	            }

                {
	                float game_speed = BattleCoreMain.instance.GetGameSpeed();
                    if (IgnoreGameSpeed) {
                        game_speed = 1.0f;
                    }
                    // IgnoreGameSpeed pins the target to 1, so the effect plays at normal rate
                    // even when the battle is slowed or sped up.
                    if ( current_speed != game_speed ) {
	                    main.simulationSpeed = game_speed;
            
	                    // Each child system has its own main module, so the speed is written to
	                    // every system found, this one included.
	                    ParticleSystem[] ps_childer = GetComponentsInChildren<ParticleSystem>();
	                    foreach( ParticleSystem cps in ps_childer ) {
                            ParticleSystem.MainModule main_child = cps.main;
							main_child.simulationSpeed = game_speed;
                        }
                        
	                    current_speed = game_speed;
	                    // While paused the animators stay at 0, and they get the new speed through
	                    // current_speed when the pause ends.
	                    if ( !pre_pause ) {
	                        foreach( Animator anim in arrayAnim ) {
	                            anim.speed = game_speed;
	                        }
	                    }
                    }
                
                    if( BattleCoreMain.instance.IsEffectDeleteRequested() || bDestroyRequest ) {
                        BNObjectPoolController.Destroy( gameObject );
                    }

                    if ( IsFadeOut && ps.time >= FadeStartTime ) {
                        float dt = Time.deltaTime;
                        currentAlpha -= ( deltaAlpha * dt );

                        if( currentAlpha < 0.0f ) {
                            currentAlpha = 0.0f;
                        }

                        SetColor( currentAlpha );
                    }
                }
            }
        }
	}

    /// <summary>
    /// マテリアルのアルファ値を下げて消す演出用
    /// </summary>
    private void SetColor( float alpha ) {
        // A fresh block is built on each call. A material that has _Color keeps its own RGB with
        // only the alpha replaced, and _FaderRGB is added only when an EffectFloor sits on this
        // object.
        MaterialPropertyBlock pb = new MaterialPropertyBlock();

		if( m_hasEffectFloor ) {
			pb.SetFloat("_FaderRGB", m_effectFloor.GetFaderRGB());
		}

		pb.SetFloat( "_Fader", alpha );
		pb.SetColor( "_Color", new Color(1.0f, 1.0f, 1.0f, alpha) );

        foreach( Renderer rend in comRenderer ) {
			if( rend.sharedMaterial.HasProperty( "_Color" ) ) {
				Color col = rend.sharedMaterial.GetColor( "_Color" );
				col.a = alpha;
				pb.SetColor( "_Color", col );
            }

            rend.SetPropertyBlock( pb );
        }
    }

    /// <summary>
    /// ディレクターからのリリースリクエスト
    /// </summary>
    public void RequestDestroy()
    {
        // Only sets a flag. Update releases the object later, on a frame where the particle system
        // exists and BattleCoreMain is present.
        bDestroyRequest = true;
    }

}
