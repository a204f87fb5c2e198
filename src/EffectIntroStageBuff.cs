/*
 * Keeps this object at the main camera's position and rotation every frame while fading the child
 * named yugami. Start records that child's bump amount and color, Update lowers both linearly to
 * zero over FadeoutDurationSecond, and OnDestroy writes the recorded values back.
 */
using UnityEngine;
using ZalviDor.ElbeTo;
using ZalviDor.Common;

public class EffectIntroStageBuff : MonoBehaviour {
	[SerializeField]
	private float FadeoutDurationSecond = 3.0f;

	private const string MAT_PROPERTY_BUMP = "_BumpAmt";
	private const string MAT_PROPERTY_COLOR = "_Color";

	Renderer m_comRenderer;
	float m_bump;
	float m_time;
	Color m_color;

	// Use this for initialization
	void Start()
	{
        m_time = 0.0f;

		// 演出用カメラで追従
		FollowCameraPosition();

		// リセット用パラメータを取っておく
		Transform tr = this.gameObject.transform.FindChild("yugami");
		if( tr == null ) {
            Debug.LogError("Yugami effect not found");
			return;
		}
		ParticleSystem ps = tr.gameObject.GetComponent< ParticleSystem >();
		m_comRenderer = ps.GetComponent< Renderer >();
		// If several materials have a property, the value from the last one is kept.
		foreach(Material mat in m_comRenderer.materials) {
			if(mat.HasProperty(MAT_PROPERTY_BUMP)) {
				//bump getter
				m_bump = mat.GetFloat(MAT_PROPERTY_BUMP);
			}
			if(mat.HasProperty(MAT_PROPERTY_COLOR)) {
				//color getter
				m_color = mat.GetColor(MAT_PROPERTY_COLOR);
			}
		}
	}

	void OnDestroy() {
		if( m_comRenderer == null ) {
			return;
		}

		// Restoring runs only on materials with the bump property, and those materials also get
		// the color back.
		foreach(Material mat in m_comRenderer.materials) {
			if(mat.HasProperty(MAT_PROPERTY_BUMP)) {
				//reset
				mat.SetFloat(MAT_PROPERTY_BUMP, m_bump);
				mat.SetColor(MAT_PROPERTY_COLOR, m_color);
			}
		}
	}

	// Update is called once per frame
	void Update() {
		// 演出用カメラで追従
		FollowCameraPosition();

		// フェードアウト
		m_time += Time.deltaTime;
		// Clamped so the fade ends exactly at zero and stays there.
		if( m_time > FadeoutDurationSecond ) {
			m_time = FadeoutDurationSecond;
		}

		float currentBump = 0;
		// With bump 10 and a 3 s duration, 1.5 s in gives 5 and 3 s gives 0. A zero duration sets
		// bump to 0 at once but leaves alpha unchanged.
		if( FadeoutDurationSecond > 0) {
			// 時間から計算
			currentBump =  m_bump - (m_bump / FadeoutDurationSecond) * m_time;
		}

		Color currentColor = m_color;
		if( FadeoutDurationSecond > 0) {
			// 時間から計算
			currentColor.a =  m_color.a - ( m_color.a / FadeoutDurationSecond) * m_time;
		}

		// パラメータセット
		foreach(Material mat in m_comRenderer.materials) {
			if(mat.HasProperty(MAT_PROPERTY_BUMP)) {
				mat.SetFloat(MAT_PROPERTY_BUMP, currentBump);
			}
			if(mat.HasProperty(MAT_PROPERTY_COLOR)) {
				mat.SetColor(MAT_PROPERTY_COLOR, currentColor);
			}
		}
	}


	/// <summary>
	/// カメラの座標に追従させる
	/// </summary>
	private void FollowCameraPosition() {
		// カメラがない場合
		if( Camera.main == null ) {
			return;
		}

		// カメラ位置取得
		Vector3 vCamPos = Camera.main.transform.position;
		Vector3 vCamFwd = Camera.main.transform.forward;

		// 座標セット
		this.gameObject.transform.position = vCamPos;
		this.gameObject.transform.localRotation = Camera.main.transform.localRotation;
	}
}
