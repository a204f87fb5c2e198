/*
 * Holds inspector references for the featured store panel: the page indicator image, the featured
 * item grid, the camera offset, distance and angle values, and the fighter preview instance
 * assigned to it.
 */
using Jalrivia.GameSystem;
using Jalrivia.Shared;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class StoreFeatureView : BaseMonoBehaviour
    {
        public Image pageIndicatorImage;
        public StoreFeatureItemGrid FeatureItemGrid;
        public Vector3 CameraOffset;
        public float CameraDistFromFighterPreview = 2.8f;
        public float CameraAngleOffForward = 70f;
               
        public FighterPreviewInstance FighterPreviewInstance { get; set; }

        public void UpdatePageIndicator()
        {
        } // end UpdatePageIndicator
    }
} // end namespace
