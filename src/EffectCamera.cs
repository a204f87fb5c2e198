/*
 * Each frame copies the battle camera's field of view from CameraService onto this object's
 * Camera, so effects drawn by it share the battle view's perspective.
 */
using UnityEngine;
using ZalviDor.Common;

public class EffectCamera : MonoBehaviour {
   
    Camera effectCamera;

    void Start () {
        effectCamera = GetComponent<Camera>();
    }
	
	/// <summary>
	/// 更新
	/// </summary>
	void Update () {
        // FOVをバトルカメラから同期して取る
        if( effectCamera != null )
        {
            Camera efc = CameraService.Instance.GetCamera( CameraService.eCameraType.Battle );
            if (efc != null)
            {
                effectCamera.fieldOfView = efc.fieldOfView;
            }
        }

    }
}
