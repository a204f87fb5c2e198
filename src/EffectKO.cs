/*
 * Places the two parts of a KO effect. Start puts the ground part at the losing player's POSITION
 * bone on the floor. It also gives the main camera's ScreenEffects render texture to particle
 * renderers using the shader in m_shaderName and moves them to the full-screen effect layer. Start
 * and every Update then keep the center part in front of the main camera.
 */
using UnityEngine;
using ZalviDor.ElbeTo;
using ZalviDor.Common;

public class EffectKO : MonoBehaviour {
    [SerializeField]
    private float CameraEffectOffset = 1;

    private string strGroundEffectBone = "POSITION";
	private int GroundEffectBoneNo = 0;
	private int GroundEffectPlayerNo = 0;

	private GameObject objEffectCenter;
    private GameObject objEffectGround;

    // Main Camera
    private Camera m_mainCamera = null;
    private readonly string m_mainCameraName = "Main Camera";

    // Cinematic Camera
    private Camera m_cinematicCamera = null;
    private readonly string m_cinematicCameraName = "Cinematic Camera";

    private readonly string m_shaderName = "ElbeTo/Effect Water";
    private readonly string m_layerName = "EffectFullScreen";

    /// <summary>
    /// Takes effect only if called before Start, which reads the player number once to place the
    /// ground part.
    /// </summary>
    public void SetLosePlayer( int playerNo ) {
		GroundEffectPlayerNo = playerNo;
	}

    void Start () {
        objEffectCenter = gameObject.transform.FindChild("center_ef").gameObject;
        objEffectGround = gameObject.transform.FindChild("ground_ef").gameObject;
		GroundEffectBoneNo = BCInterfaceUnity.GetBoneNo( strGroundEffectBone );
        // Player numbers of 2 or above skip ground placement, leaving the ground part where the
        // prefab put it.
        if (objEffectGround != null && GroundEffectPlayerNo < 2 && BattleCoreMain.instance != null)
        {
			ZalviDor.BattleCore.Transform[] transform = BattleCoreMain.instance.getPlayerTransform( GroundEffectPlayerNo );
			// Returning here also skips the camera lookups, so this instance never moves its
			// center part.
			if( transform == null ) {
				return;
			}
			// Height is forced to 0 so the ground part sits on the floor while following the
			// bone's negated X and its Z.
			Vector3 vPlayerPos = new Vector3( -transform[ GroundEffectBoneNo ].pos.x , 0 , transform[ GroundEffectBoneNo ].pos.z );
            objEffectGround.transform.position = vPlayerPos;
        }

        // Main Camera
        var mainCamera = GameObject.Find(m_mainCameraName);
        if (mainCamera)
        {
            m_mainCamera = mainCamera.GetComponent<Camera>();
        }

        // Cinematic Camera
        var cinematicCamera = GameObject.Find(m_cinematicCameraName);
        if (cinematicCamera)
        {
            m_cinematicCamera = cinematicCamera.GetComponentInChildren<Camera>();
        }

        // 初期位置更新
        FollowCameraPosition();

		if( m_mainCamera == null ) {
			return;
		}

		// 画面効果適応
		ScreenEffects se = m_mainCamera.GetComponent<ScreenEffects>();
		if( se == null ) {
			return;
		}
		MaterialPropertyBlock pb = new MaterialPropertyBlock();
		pb.SetTexture( "_RenderTex" , se.renderTexture );
		pb.SetVector( "_RenderTex_TexelSize" , se.textureSize );
		// NameToLayer yields a layer index, which is assigned directly to each matching renderer's
		// object.
		int mask = LayerMask.NameToLayer( m_layerName );
		ParticleSystemRenderer[] rends = GetComponentsInChildren< ParticleSystemRenderer >();
		foreach( ParticleSystemRenderer rend in rends ) {
			foreach( Material material in rend.sharedMaterials ) {
				// The match is by exact shader name; other particle renderers keep their own
				// textures and layer.
				if( material && material.shader.name == m_shaderName ) {
					rend.SetPropertyBlock( pb );
                    GameObject obj = rend.gameObject;
                    if( obj ) {
                        obj.layer = mask;
                    }
				}
			}
		}
	}
	
	void Update () {
        FollowCameraPosition();
    }
    
    /// <summary>
	/// カメラに追従
	/// </summary>
	private void FollowCameraPosition() {
        if(m_mainCamera == null )
        {
            return;
        }

		// 中央エフェクト
		if( objEffectCenter != null )
        {
            // カメラからの向きとパースをここで計算して入れる
            Camera cam = m_mainCamera;
        
            Vector3 efPosition = cam.transform.position;
            Vector3 camFwd = cam.transform.forward;
            // Forward is a unit vector, so CameraEffectOffset is the distance in world units in
            // front of the camera.
            camFwd *= CameraEffectOffset;//効果全体割合が見にくい場合の調整

            Quaternion camRot = cam.transform.rotation;
            // The extra 270° turn about Y multiplies on the right, so it applies in the camera's
            // local frame.
            Quaternion offsetRot = Quaternion.Euler(0, 270, 0);

            objEffectCenter.transform.position = efPosition + camFwd;
            objEffectCenter.transform.rotation = camRot * offsetRot;
        }

	}
}
