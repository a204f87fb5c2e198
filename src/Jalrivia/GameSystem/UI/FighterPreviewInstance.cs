using Jalrivia.GameSystem.UI;
using ZalviDor.Common;
using System;
using UnityEngine;

namespace Jalrivia.GameSystem.UI
{
    /// <summary>
    /// Ties one preview's fighter context, preview component and anchor together. Set Anchor before
    /// FighterSet runs.
    /// </summary>
    public class FighterPreviewInstance
    {
        public FighterContext Context { get; set; }
        public FighterPreview Preview { get; set; }
        public ThirdDimensionUIAnchorPoint Anchor { get; set; }

        public Vector3 CameraOffset;
        public FighterPreview.eCameraMode CameraMode;
        public float DistanceFromCamera = 5f;
        public float CameraAngleOffForward = 90;

        /// <summary>
        /// Callback for when the in-game fighter model is loaded and ready to be loaded into the thirddimensionUI
        /// </summary>
        public Action<FighterPreviewInstance> InGameModelSet { get; set; }
        public Action<FighterPreviewInstance> PreviewDestroyed{get; set;}

        /// <summary>
        /// Fighter In-Game model is finished loading, and the fighter scroll view is done loading. 
        /// Assign the fighter to ppint in the fighter scroll view for the camera to point to it in 3DUI
        /// </summary>
        public void FighterSet(FighterContext fighter)
        {
            // Preview stays null until this runs, so SetCameraParameters and DestroyPreview depend
            // on it having been called.
            Preview = FighterPreview.FighterPreviewLoaded(fighter, Anchor);
            SetCameraParameters();
            D.Log("Fighter In-Game Model Set");
            if(InGameModelSet != null)
            {
                InGameModelSet(this);
            }
        }

        public void DestroyPreview()
        {
            // During teardown the service or its camera may already be gone, and then
            // unregistering is skipped.
            if(ThirdDimensionUIService.Instance != null && 
                ThirdDimensionUIService.Instance.ThirdDimensionCamera != null)
            {
                //Remove the fighter from the picture and clear it from being selected by the 3DUI camera
                ThirdDimensionUIService.Instance.UnRegisterObject(Preview);
            }

            // Cleared before PreviewDestroyed fires, so no further InGameModelSet calls reach
            // listeners after destruction.
            InGameModelSet = null;
            if(PreviewDestroyed != null)
            {
                PreviewDestroyed(this);
            }
        }

        //Set the requested waza for the fighter
        public void RequestWaza(CardInfo cardInfo)
        {
            Context.RequestedWaza = cardInfo;
        }

        /// <summary>
        /// Set camera data mapping how the camera looks at the 3DUI object
        /// </summary>
        public void SetCameraParameters()
        {
            // The anchor is reassigned first so the camera is placed against the current Anchor.
            ThirdDimensionUIService.Instance.AssignAnchorPoint(Preview, Anchor);
            Preview.SetCameraParameters(DistanceFromCamera, CameraAngleOffForward, CameraOffset, CameraMode);
        }
    }

}
