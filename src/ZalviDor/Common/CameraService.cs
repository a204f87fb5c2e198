/*
 * Keeps a registry of cameras by type and switches groups of them on or off with bit masks, where
 * bit n stands for the eCameraType whose value is n. The out-game mask covers Reward, Map and
 * FighterPreview (bits 0 to 2, value 7), and the in-game mask covers InGameCinematic and Battle
 * (bits 3 and 4, value 24). The singleton comes from ServiceLocator, or, if that lookup throws, it
 * is created on a new GameObject and added to ServiceLocator.
 */
using System.Collections.Generic;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Support;
using UnityEngine;

namespace ZalviDor.Common
{
    public class CameraService : BaseMonoBehaviour
    {
        public enum eCameraType
        {
            None = -1,
            Reward = 0,
            Map,
            FighterPreview,
            InGameCinematic,
            Battle,

            NumCameraTypes
        }

        public static uint OutGameCameraMask = (1 << (int)eCameraType.Reward) | (1 << (int)eCameraType.Map) | (1 << (int)eCameraType.FighterPreview);
        public static uint InGameCameraMask = (1 << (int)eCameraType.InGameCinematic) | (1 << (int)eCameraType.Battle);

        private static CameraService instance;

        public Dictionary<eCameraType, Camera> RegisteredCameras = new Dictionary<eCameraType, Camera>();

        public static CameraService Instance
        {
            get
            {
                if (instance == null)
                {
                    try
                    {
                        instance = ServiceLocator.Get<CameraService>();
                    }
                    catch
                    {
                        instance = new GameObject().AddComponent<CameraService>();
                        ServiceLocator.Add<CameraService>(instance);
                        instance.gameObject.name = "CameraService";
                    }
                }
                return instance;
            }
        }

        public void EnableCamerasFromMask(uint mask, bool enable)
        {
            // Only bits 0 up to NumCameraTypes minus one, that is bits 0 to 4, are checked, so
            // higher mask bits have no effect. Types with no registered camera are skipped.
            for (int i = 0; i < (int)eCameraType.NumCameraTypes; i++)
            {
                if ((mask & (1 << i)) != 0)
                {
                    Camera camera = GetCamera((eCameraType)i);
                    if (camera != null)
                    {
                        Debug.Log(((eCameraType)i).ToString() + " enabled = " + enable);
                        camera.enabled = enable;
                    }
                }
            }
        }

        public Camera GetCamera(eCameraType cameraType)
        {
            Camera camera = null;
            RegisteredCameras.TryGetValue(cameraType, out camera);
            return camera;
        }

        public void RegisterCamera(eCameraType cameraType, Camera camera)
        {
            // Registering a type again replaces the earlier camera.
            RegisteredCameras[cameraType] = camera;
        }

        public void UnregisterCamera(eCameraType cameraType, Camera camera)
        {
            Camera thisCamera = GetCamera(cameraType);
            // A camera is removed only if it is still the one registered, so an older camera
            // cannot remove a newer registration of the same type.
            if (thisCamera == camera)
            {
                RegisteredCameras.Remove(cameraType);
            }
        }
    }
}
