/*
 * Background canvas that listens for the ShowBGTypeMsg message. It fades in the child item whose
 * list index equals the requested background type and fades out the rest. Initialize must run
 * first to set the camera and subscribe, and OnDestroy unsubscribes.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;

using Jalrivia.Shared.Extensions;

namespace Jalrivia.GameSystem.UI
{
    public class EffectCanvas : BaseMonoBehaviour
    {
        public enum eBackgroundType
        {
            None = -1,
            Arena = 0,
            GreyTones = 1,
            Dojo = 2,
            Loading = 3,

            NumBackgrounds
        }

        public Canvas Canvas;
        public List<EffectCanvasItem> CanvasItems;

        public void Initialize(Camera worldCamera)
        {
            Canvas = GetComponent<Canvas>();
            Canvas.worldCamera = worldCamera;

            Messenger.AddListener<eBackgroundType>("ShowBGTypeMsg", RequestShowBG);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Messenger.RemoveListener<eBackgroundType>("ShowBGTypeMsg", RequestShowBG);
        }

        void RequestShowBG(eBackgroundType bgType)
        {
            this.gameObject.SetActiveSafe(true);

            // Only indices below both NumBackgrounds and CanvasItems.Count are touched. None (-1)
            // matches no index, so every item fades out. For Dojo (2) with three items, items 0
            // and 1 hide and item 2 shows.
            for (int i = 0; i < (int)(eBackgroundType.NumBackgrounds); i++)
            {
                if (i < CanvasItems.Count)
                {
                    if (i == (int)bgType)
                    {
                        CanvasItems[i].ShowCanvas(true);
                    }
                    else
                    {
                        CanvasItems[i].ShowCanvas(false);
                    }
                }
            }
        }
    }
}
