/*
 * Supplies the stage's fader value to effects from the StageRenderControl on the STG_CENTER
 * object. GetFaderRGB retries the lookup if Start did not find it, and returns 1 until the
 * component exists.
 */
using UnityEngine;

namespace ZalviDor.ElbeTo {
	public class EffectFloor : MonoBehaviour {
		private static readonly string m_stageCenter = "STG_CENTER"; 
		private StageRenderControl m_stageRender;

		// Use this for initialization
		void Start () {
			var go = GameObject.Find ( m_stageCenter ) ;
			if(go){
				m_stageRender = go.GetComponent<StageRenderControl> ();
			}
		}

		public float GetFaderRGB(){
			if (m_stageRender == null) {
				var go = GameObject.Find ( m_stageCenter ) ;
				if( go ){
					m_stageRender = go.GetComponent<StageRenderControl> ();
				}

				if (m_stageRender == null) {
					return 1.0f; //スケール値にするので1で初期化
				}
			}
			return m_stageRender.faderValue;
		}
	}
}
