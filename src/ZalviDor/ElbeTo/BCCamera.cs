/*
 * Copies the battle engine's camera onto this Unity camera each frame, converting position,
 * rotation and field of view. Start takes the view over with camera_switch(false) on RootScene,
 * and OnDestroy gives it back with true. The shake and zoom calls add offsets that Update applies
 * on top.
 */
using JrpgInputSystem;
using UnityEngine;
using ZalviDor.BattleCore;
using ZalviDor.ElbeTo;
using Quaternion = UnityEngine.Quaternion;

namespace ZalviDor.ElbeTo{
	public class BCCamera : MonoBehaviour {

		public RootScene obj_RootScene				= null;
		float yure = 0;
		float zoom_z = 0;
		AudioListener listener;
		float yure_time = 0;
		bool now_strike_chance = false;
		float m_current_fov = 0;

        BattleCoreMain	m_main_obj = null;

		// Use this for initialization
		void Start () {

			//	のカメラ切り替えます
			GameObject obj = GameObject.Find("RootScene");
			if ( obj != null ) {
				obj_RootScene = obj.GetComponent<RootScene>();
				if ( obj_RootScene != null ) { obj_RootScene.camera_switch ( false );    }
			}

			//	戦闘システムメインを取得
			GameObject main_object = GameObject.Find("BattleCoreMain");
			if ( main_object != null ) {
				m_main_obj = main_object.GetComponent<BattleCoreMain>();
			}
		}

		// Update is called once per frame
		void Update ()
		{
            // バトエンのカメラ情報
            Vector 		trans;
			BattleCore.Quaternion 	rotate;
			float 		fovy;

            // Negating x here and the quaternion's y and z below mirrors the engine's space across
            // the YZ plane. The quaternion (0,1,0,0) then turns it 180 degrees about Y.
            BattleCore.Engine.GetCameraInfo( out trans, out rotate, out fovy );
			Camera cam = GetComponent<Camera>();

			// Runs before the position is set, so shake and zoom changes apply in the same frame.
			yure_check ();
			//カメラの位置と方向を設定
			transform.position = new Vector3 ( -trans.x, trans.y + yure, trans.z - zoom_z );

			// 四元数を作り直す
			Quaternion rotation =  new Quaternion(  rotate.x, -rotate.y, -rotate.z, rotate.w );

			// キャラクターの正面が見えるように調整する
			rotation = new Quaternion(0, 1, 0, 0) * rotation;

			transform.rotation = rotation;
			//なぜか一部ブレるので調整する
			Vector3 euler = rotation.eulerAngles;
			euler.x = -euler.x;
			euler.z = -euler.z;
			transform.rotation = Quaternion.Euler(euler);
			

			if ( m_current_fov != fovy ) {
				// Treats the engine angle as horizontal and converts it to Unity's vertical one.
				// For example, 90 at 16:9 gives 1 / 1.778 = 0.5625, atan 29.4, doubled to about
				// 58.7.
				cam.fieldOfView = 2.0f * Mathf.Atan (Mathf.Tan (fovy / 2.0f * Mathf.Deg2Rad) / ((float)Screen.width / (float)Screen.height)) * Mathf.Rad2Deg;

				m_current_fov = fovy;
			}
		}

		void yure_check (){

			if ( yure_time > 0 ) {
				yure_time--;
				// Counted in frames: from 15, t runs 14 down to 0, so the offset stays within
				// ±0.01 and ends at 0.
				yure = Mathf.Sin(yure_time) * 0.01f;
			}

			if ( now_strike_chance == true ) {
				// Grows by 0.01 per frame up to 2, which takes 200 frames. stirike_zoom_end resets
				// it to 0 at once.
				zoom_z = zoom_z + 0.01f;
				if ( zoom_z > 2 ) { zoom_z = 2; }
			}
		}

		public void yure_start () {
			yure_time = 15.0f;
		}

		public void stirike_zoom_start () {
			now_strike_chance = true;
		}

		public void stirike_zoom_end () {
			now_strike_chance = false;	
			zoom_z = 0.0f;
		}

		void OnDestroy () {

			//	のカメラ切り替えます
			if ( obj_RootScene != null ) { obj_RootScene.camera_switch ( true );    }

            m_main_obj      = null;
		}
	}

}
